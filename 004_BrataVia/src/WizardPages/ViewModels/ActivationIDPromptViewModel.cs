/*
 * Wizard page that asks for an activation ID and passes it through the license flow. OnNavigatedTo
 * keeps the navigation context, sets the Next state from the current ID and hooks the Next button,
 * and each edit of ActivationID recomputes that state. On Next, the ID is normalized, stored as
 * the flow's "activationID" property and the flow is advanced. The result is handled on the UI
 * thread.
 */
using System;
using Caliburn.Micro;
using IxdefenLicense.Flow;
using BrataVia.Library;
using BrataVia.ViewModels;
using Wizard;

namespace BrataVia.WizardPages.ViewModels
{
	internal class ActivationIDPromptViewModel : PropertyChangedBase, IPage
	{
		public ActivationIDPromptViewModel(FlowContext flowContext, WizardWindowViewModel wizardWindowViewModel)
		{
			_flowContext = flowContext;
			_wizardWindowViewModel = wizardWindowViewModel;
		}

		public void OnNavigatedTo(INavigationContext navigationContext)
		{
			_navigationContext = navigationContext;
			_navigationContext.Elements.Next.State = NavigationElementState.Enabled;
			_navigationContext.Elements.Finish.State = NavigationElementState.Hidden;

			UpdateNextButton();
			_navigationContext.Elements.Next.Invoked += (sender, e) =>
			{
				// Normalized before storing, so the flow receives dash-grouped text whatever the
				// user typed.
				ActivationID = CodeFormatter.Format(ActivationID);
				_wizardWindowViewModel.IsBusy = true;

				IsActivationIDInvalid = false;
				_flowContext.LicenseFlow.SetProperty("activationID", ActivationID);
				_flowContext.LicenseFlow.NextElementAsync().ContinueWith(t =>
				{
					OnUIThread(() =>
					{
						// A failed request ends on the error page.
						if (t.IsFaulted)
						{
							_wizardWindowViewModel.IsBusy = false;
							_navigationContext.NavigateToNewPage(new ErrorViewModel(string.Format(Properties.Resources.CouldntActivateHeader, _flowContext.ProductInfo.ProductName), t.Exception));
						}
						else if (t.Result == FlowElement.ActivationIDPrompt)
						{
							// The flow staying on the ID prompt means the ID was rejected: the
							// page stays, shows the invalid flag and lets the user go back or
							// cancel.
							IsActivationIDInvalid = true;
							_wizardWindowViewModel.IsBusy = false;
							_navigationContext.Elements.Back.State = NavigationElementState.Enabled;
							_navigationContext.Elements.Cancel.State = NavigationElementState.Enabled;
						}
						else if (t.Result == FlowElement.Progress)
						{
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

		private void UpdateNextButton()
		{
			// A null ID gives a null length and disables Next; 17 letters or digits format as
			// "abcde-fghij-klmno-pq", exactly 20 characters, and enable it.
			_navigationContext.Elements.Next.State = ActivationID?.Length >= 20
				? NavigationElementState.Enabled
				: NavigationElementState.Disabled;
		}

		public string Title => string.Format(Properties.Resources.ActivationIDHeader, _flowContext.ProductInfo.ProductName);

		public string ActivationID
		{
			get => _activationID;
			set
			{
				Set(ref _activationID, value);
				// UpdateNextButton uses _navigationContext, so this setter expects OnNavigatedTo
				// to have run first.
				UpdateNextButton();
			}
		}

		public bool IsActivationIDInvalid
		{
			get => _isActivationIDInvalid;
			private set => Set(ref _isActivationIDInvalid, value);
		}

		private INavigationContext _navigationContext;
		private FlowContext _flowContext;
		private readonly WizardWindowViewModel _wizardWindowViewModel;
		private string _activationID;
		private bool _isActivationIDInvalid;
	}
}
