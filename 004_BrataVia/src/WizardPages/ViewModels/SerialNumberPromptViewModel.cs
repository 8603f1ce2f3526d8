/*
 * Wizard page that asks for a serial number and checks it by advancing the license flow.
 * OnNavigatedTo keeps the navigation context, prefills the number from the flow's "serialNumber"
 * property and hooks the Next button. Pressing Next cancels the wizard's own move, normalizes and
 * stores the number, and advances the flow. On the UI thread the result then leads to the error
 * page, an invalid-number state on this page, or the progress page.
 */
using System;
using Caliburn.Micro;
using IxdefenLicense.Flow;
using BrataVia.Library;
using BrataVia.ViewModels;
using Wizard;

namespace BrataVia.WizardPages.ViewModels
{
	internal class SerialNumberPromptViewModel : PropertyChangedBase, IPage
	{
		public SerialNumberPromptViewModel(FlowContext flowContext, WizardWindowViewModel wizardWindowViewModel)
		{
			_flowContext = flowContext;
			_wizardWindowViewModel = wizardWindowViewModel;
		}

		public string Title => string.Format(Properties.Resources.SerialNumberHeader, _flowContext.ProductInfo.ProductName);

		public void OnNavigatedTo(INavigationContext navigationContext)
		{
			_navigationContext = navigationContext;
			// Next is enabled here, but UpdateNextButton immediately overrides it from the current
			// text.
			_navigationContext.Elements.Next.State = NavigationElementState.Enabled;
			_navigationContext.Elements.Finish.State = NavigationElementState.Hidden;

			SerialNumberText = (string) _flowContext.LicenseFlow.GetProperty("serialNumber");
			// Called directly because the setter updates Next only when the value changes, for
			// example when the flow property is null and the field is already null.
			UpdateNextButton();

			_navigationContext.Elements.Next.Invoking += (sender, e) =>
			{
				// block the wizard from moving to next page
				e.Cancel = true;

				// we're going to validate the serial number ourselves
				SerialNumberText = CodeFormatter.Format(SerialNumberText);
				// Busy is raised for the request and lowered in each handled branch below.
				_wizardWindowViewModel.IsBusy = true;

				IsSerialNumberInvalid = false;
				_flowContext.LicenseFlow.SetProperty("serialNumber", SerialNumberText);
				_flowContext.LicenseFlow.NextElementAsync().ContinueWith(t =>
				{
					OnUIThread(() =>
					{
						if (t.IsFaulted)
						{
							// the flow step failed, so show its error
							_wizardWindowViewModel.IsBusy = false;
							_navigationContext.NavigateToNewPage(new ErrorViewModel(string.Format(Properties.Resources.CouldntActivateHeader, _flowContext.ProductInfo.ProductName), t.Exception));
						}
						else if (t.Result == FlowElement.SerialNumberPrompt)
						{
							// the serial number was bogus, so let them try again
							IsSerialNumberInvalid = true;
							_wizardWindowViewModel.IsBusy = false;
							_navigationContext.Elements.Back.State = NavigationElementState.Enabled;
							_navigationContext.Elements.Cancel.State = NavigationElementState.Enabled;
						}
						else if (t.Result == FlowElement.Progress)
						{
							// the serial number is valid, move to the next page
							_wizardWindowViewModel.IsBusy = false;
							_navigationContext.NavigateToNewPage(new ActivateProgressViewModel(_flowContext, _wizardWindowViewModel));
						}
						else
						{
							throw new InvalidOperationException();
						}
					});
				});
			};
		}

		public string SerialLocationText =>
			string.Format(Properties.Resources.SerialNumberLocation, _flowContext.ProductInfo.ProductName);

		public string SerialLocation1Title =>
			string.Format(Properties.Resources.SerialNumberLocationDeviceTitle, _flowContext.ProductInfo.ProductName);
		
		public string SerialLocation1Text => Properties.Resources.SerialNumberLocationDeviceMessage;
		
		public string SerialLocation2Title =>
			string.Format(Properties.Resources.SerialNumberLocationOnlineTitle, _flowContext.ProductInfo.ProductName);
		
		public string SerialLocation2Text => Properties.Resources.SerialNumberLocationOnlineMessage;

		public bool IsSerialNumberInvalid
		{
			get => _isSerialNumberInvalid;
			private set => Set(ref _isSerialNumberInvalid, value);
		}

		public string SerialNumberText
		{
			get => _serialNumberText;
			set
			{
				// Set returns true only when the value actually changed, so assigning an equal
				// value leaves the Next state alone.
				if (Set(ref _serialNumberText, value))
				{
					UpdateNextButton();
				}
			}
		}

		private void UpdateNextButton()
		{
			// Measured on the text as it stands, dashes included: 17 letters or digits format to
			// "abcde-fghij-klmno-pq", exactly 20 characters.
			_navigationContext.Elements.Next.State = SerialNumberText?.Length >= 20
				? NavigationElementState.Enabled
				: NavigationElementState.Disabled;
		}

		/// <summary>
		/// Stored by OnNavigatedTo and used by UpdateNextButton and the Next handler, so the
		/// SerialNumberText setter expects navigation to have happened first.
		/// </summary>
		private INavigationContext _navigationContext;
		private readonly FlowContext _flowContext;
		private readonly WizardWindowViewModel _wizardWindowViewModel;
		private bool _isSerialNumberInvalid;
		private string _serialNumberText;
	}
}
