/*
 * Builds an activation link from the flow's serial number, its computer ID and the machine name,
 * and shows it as a QR code for a mobile device to scan. Generation runs on a pool thread while
 * the window is marked busy. The image is set on the UI thread and the busy flag is cleared in a
 * finally block; on success, Back, Next and Cancel are shown. A fault in the task sends the wizard
 * to an error page through an OnlyOnFaulted continuation, and Next leads to the activation ID
 * prompt.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using QRCoder;
using Wizard;

namespace BrataVia.WizardPages.ViewModels
{
    internal class MobileActivationViewModel : Caliburn.Micro.PropertyChangedBase, IPage
    {
        private readonly BrataVia.Library.FlowContext _flowContext;
        private readonly BrataVia.ViewModels.WizardWindowViewModel _wizardWindowViewModel;

        private ImageSource _qrCodeImage;

        public MobileActivationViewModel(
            BrataVia.Library.FlowContext flowContext,
            BrataVia.ViewModels.WizardWindowViewModel wizardWindowViewModel)
        {
            _flowContext = flowContext;
            _wizardWindowViewModel = wizardWindowViewModel;
        }

        public String Title
        {
            get { return "Activate using mobile device"; }
        }

        public void OnNavigatedTo(INavigationContext navigationContext)
        {
            navigationContext.Elements.Next.State = NavigationElementState.Visible;
            navigationContext.Elements.Finish.State = NavigationElementState.Hidden;

            // Next is wired and visible before generation starts, so it can be pressed before the
            // image appears.
            navigationContext.Elements.Next.Invoked += (sender, e) =>
            {
                navigationContext.NavigateToNewPage(
                    new ActivationIDPromptViewModel(_flowContext, _wizardWindowViewModel));
            };

            _wizardWindowViewModel.IsBusy = true;

            Task.Run(() =>
            {
                try
                {
                    // Both flow properties are read and cast to strings on the pool thread.
                    String serialNumber = (string)_flowContext.LicenseFlow.GetProperty("serialNumber");
                    String computerID = (string)_flowContext.LicenseFlow.GetProperty("computerID");
                    String computerName = Environment.MachineName;

                    String uri =
                        "https://go.vendor.example/software/activate" +
                        "?serialNumber=" + serialNumber +
                        "&computerID=" + computerID +
                        "&computerName=" + computerName;

                    // Error correction level Q lets the code be read with roughly a quarter of it
                    // damaged; GetGraphic(20) draws each module 20 pixels wide.
                    using (var qrGenerator = new QRCodeGenerator())
                    using (var qrCodeData = qrGenerator.CreateQrCode(uri, QRCodeGenerator.ECCLevel.Q)) 
                    using (var qrCode = new XamlQRCode(qrCodeData)) {
                        OnUIThread(() =>
                        {
                            this.QRCodeImage = qrCode.GetGraphic(20);
                        });
                    }
                }
                finally
                {
                    _wizardWindowViewModel.IsBusy = false;
                }

                // Runs only when generation succeeded; after an exception the error page below is
                // shown instead.
                OnUIThread(() =>
                {
                    navigationContext.Elements.Back.State = NavigationElementState.Visible;
                    navigationContext.Elements.Next.State = NavigationElementState.Visible;
                    navigationContext.Elements.Cancel.State = NavigationElementState.Visible;
                });
            }).ContinueWith(t => OnUIThread(() => navigationContext.NavigateToNewPage(new ErrorViewModel(
                string.Format(BrataVia.Properties.Resources.CouldntActivateHeader, _flowContext.ProductInfo.ProductName), t.Exception))),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Set raises a property change, so the bound image updates when the background work
        /// assigns it.
        /// </summary>
        public ImageSource QRCodeImage
        {
            get => _qrCodeImage;
            private set => Set(ref _qrCodeImage, value);
        }

        public String InstructionsText
        {
            get => BrataVia.Properties.Resources.MobileActivationInstructions;
        }
    }
}
