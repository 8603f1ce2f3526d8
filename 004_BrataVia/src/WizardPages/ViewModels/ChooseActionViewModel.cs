/*
 * Start page of the license wizard that offers actions for the current license. The constructor
 * reads the license state, expiration type and active features to fill the status text and each
 * offered button's title and detail; buttons not offered keep null text. Activate and reactivate
 * build a new flow context, restart its flow and navigate on the UI dispatcher once the first flow
 * element arrives. Deactivate goes straight to a confirmation page, while buy and upgrade open
 * product URLs and ignore any failure.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;
using IxdefenLicense;
using IxdefenLicense.Flow;
using BrataVia.Library;
using BrataVia.ViewModels;
using Wizard;
using Colors = System.Windows.Media.Colors;

namespace BrataVia.WizardPages.ViewModels
{
	internal class ChooseActionViewModel : IPage
	{
		public ChooseActionViewModel(ILicense license, ProductInformation productInfo,
			WizardWindowViewModel wizardWindowViewModel)
		{
			_license = license;
			_productInfo = productInfo;
			_wizardWindowViewModel = wizardWindowViewModel;

			Title = string.Format(Properties.Resources.LicenseWizardTitle, productInfo.ProductName);
			// States map to offers: BetaExpired gives only a status line; Expired and Invalid
			// offer activate and buy; a valid trial offers activate and buy with a days-left
			// status; any other valid license offers deactivate, upgrade and reactivate; an
			// unknown state throws.
			switch (license.State)
			{
				case IxdefenLicense.LicenseState.BetaExpired:
					StatusText = "The beta period has ended.";
					return;

				case IxdefenLicense.LicenseState.Expired:
					StatusText = string.Format("Your {0} license has expired.", productInfo.ProductName);
					ActivateButtonTitle = string.Format(Properties.Resources.ActivateButtonTitle, productInfo.ProductName);
					ActivateButtonDetail = string.Format(Properties.Resources.ActivateButtonDetail, productInfo.ProductName);
					BuyNewButtonTitle = string.Format(Properties.Resources.BuyButtonTitle, productInfo.ProductName);
					BuyNewButtonDetail = string.Format(Properties.Resources.BuyButtonDetail, productInfo.ProductName);
					return;

				case IxdefenLicense.LicenseState.Invalid:
					StatusText = string.Format("Your {0} license is invalid.", productInfo.ProductName);
					ActivateButtonTitle = string.Format(Properties.Resources.ActivateButtonTitle, productInfo.ProductName);
					ActivateButtonDetail = string.Format(Properties.Resources.ActivateButtonDetail, productInfo.ProductName);
					ReactivateButtonTitle = null;
					ReactivateButtonDetail = null;
					BuyNewButtonTitle = string.Format(Properties.Resources.BuyButtonTitle, productInfo.ProductName);
					BuyNewButtonDetail = string.Format(Properties.Resources.BuyButtonDetail, productInfo.ProductName);
					return;

				case IxdefenLicense.LicenseState.Valid:
					if (license.ExpirationType == IxdefenLicense.ExpirationType.Trial)
					{
						// GetExpirationHeaderText reads _license and _productInfo, which is why
						// they are assigned before this switch.
						StatusText = string.Format("Your {0} license will expire in {1}.", productInfo.ProductName, this.GetExpirationHeaderText());
						ActivateButtonTitle = string.Format(Properties.Resources.ActivateButtonTitle, productInfo.ProductName);
						ActivateButtonDetail = string.Format(Properties.Resources.ActivateButtonDetail, productInfo.ProductName);
						BuyNewButtonTitle = string.Format(Properties.Resources.BuyButtonTitle, productInfo.ProductName);
						BuyNewButtonDetail = string.Format(Properties.Resources.BuyButtonDetail, productInfo.ProductName);
						break;
					}

					// ActiveFeatures is read as StandardLicenseFeatures flags: with Plugin9 set
					// the status shows the expiration date when there is one and otherwise stays
					// null; without Plugin9 it is null as well.
					if (((StandardLicenseFeatures) license.ActiveFeatures).HasFlag(StandardLicenseFeatures.Plugin9))
					{
						if (license.ExpirationDate != null)
						{
							// The D format prints the long date pattern of the current culture.
							string expireDate = $"Your {productInfo.ProductName} license will expire on {license.ExpirationDate.Value:D}.";
							StatusText = expireDate;
						}
					}
					else
					{
						StatusText = null;
					}

					DeactivateButtonTitle = string.Format(Properties.Resources.DeactivateButtonTitle, productInfo.ProductName);
					DeactivateButtonDetail = string.Format(Properties.Resources.DeactivateButtonDetail, productInfo.ProductName);
					UpgradeButtonTitle = string.Format(Properties.Resources.UpgradeButtonTitle, productInfo.ProductName);
					UpgradeButtonDetail = string.Format(Properties.Resources.UpgradeButtonDetail, productInfo.ProductName);
					ReactivateButtonTitle = string.Format(Properties.Resources.ReactivateButtonTitle, productInfo.ProductName);
					ReactivateButtonDetail = string.Format(Properties.Resources.ReactivateButtonDetail, productInfo.ProductName);
					break;

				default:
					throw new InvalidOperationException();
			}
		}

		public string ActivateButtonTitle { get; }
		
		public string ActivateButtonDetail { get; }
		
		public string DeactivateButtonTitle { get; }
		
		public string DeactivateButtonDetail { get; }
		
		public string ReactivateButtonTitle { get; }
		public string ReactivateButtonDetail { get; }
		
		public string BuyNewButtonTitle { get; }
		
		public string BuyNewButtonDetail { get; }
		
		public string UpgradeButtonTitle { get; }
		public string UpgradeButtonDetail { get; }

		public string GetExpirationHeaderText()
		{
			// Requires an expiration date, since Value throws when there is none; the span is
			// measured from the current UTC time.
			var time = _license.ExpirationDate.Value - DateTime.UtcNow;
			// Adding .5 and then truncating rounds to the nearest day: 2.6 days gives 3, 1.2 gives
			// 1 and picks the singular text, and 0.4 gives 0 and the plural.
			var rounded = (int) (time.TotalDays + .5);
			var stringFormat = rounded == 1 ? Properties.Resources.TrialDaysLeftSingular : Properties.Resources.TrialDaysLeftPlural;

			return string.Format(stringFormat, _productInfo.ProductName, rounded);
		}

		public void OnNavigatedTo(INavigationContext navigationContext)
		{
			_navigationContext = navigationContext;
			// Next and Finish are hidden because this page acts only through its own action
			// buttons.
			_navigationContext.Elements.Next.State = NavigationElementState.Hidden;
			_navigationContext.Elements.Finish.State = NavigationElementState.Hidden;
		}

		public string Title { get; }

		public ImageSource PageIcon { get; }

		public bool IsEvaluating { get; }

		public void ReactivateLicense()
		{
			var context = FlowWizard.CreateFlowContext(FlowType.Reactivate, _license, _productInfo);
			// Reactivation seeds the flow with the license's current serial number before
			// restarting it, and only Progress is accepted as the first element.
			context.LicenseFlow.SetProperty("serialNumber", _license.SerialNumber);
			context.LicenseFlow.Restart();
			context.LicenseFlow.NextElementAsync().ContinueWith(t =>
			{
				var element = t.Result.Value;
				// The ContinueWith continuation is not bound to the UI thread, so navigation goes
				// through the application dispatcher.
				Application.Current.Dispatcher.Invoke(() =>
				{
					if (t.Result == FlowElement.Progress)
					{
						_wizardWindowViewModel.IsBusy = false;
						_navigationContext.NavigateToNewPage(new ActivateProgressViewModel(context, _wizardWindowViewModel));
					}
					else
					{
						throw new InvalidOperationException();
					}
				});
			});
		}

		public void ActivateLicense()
		{
			var context = FlowWizard.CreateFlowContext(FlowType.Activate, _license, _productInfo);
			// Activation sets no flow properties and expects the flow to open on the serial number
			// prompt; any other first element throws.
			context.LicenseFlow.Restart();
			context.LicenseFlow.NextElementAsync().ContinueWith(t =>
			{
				var newElement = t.Result.Value;
				Application.Current.Dispatcher.Invoke(() =>
				{
					if (newElement == FlowElement.SerialNumberPrompt)
					{
						_navigationContext.NavigateToNewPage(new SerialNumberPromptViewModel(context, _wizardWindowViewModel));
					}
					else
					{
						throw new InvalidOperationException();
					}
				});
			});
		}

		public void DeactivateLicense()
		{
			_navigationContext.NavigateToNewPage(new ConfirmDeactivateViewModel(_license, _productInfo, _wizardWindowViewModel));
		}

		public string StatusText { get; }

		public void BuyNewLicense()
		{
			try
			{
				// Any exception from opening the URL is swallowed, so a failure leaves the page
				// unchanged.
				Process.Start(_productInfo.SalesUrl);
			}
			catch
			{
			}
		}

		public void UpgradeLicense()
		{
			try
			{
#pragma warning disable 618
				// UpgradeUrl is a format string whose {0} receives the serial number, escaped for
				// use inside a URL.
				Process.Start(string.Format(_productInfo.UpgradeUrl, Uri.EscapeDataString(_license.SerialNumber)));
#pragma warning restore 618
			}
			catch
			{
			}
		}
		/// <summary>
		/// Set in OnNavigatedTo; the activate, reactivate and deactivate actions navigate through
		/// it.
		/// </summary>
		private INavigationContext _navigationContext;
		private readonly ILicense _license;
		private readonly ProductInformation _productInfo;
		private readonly WizardWindowViewModel _wizardWindowViewModel;
	}
}
