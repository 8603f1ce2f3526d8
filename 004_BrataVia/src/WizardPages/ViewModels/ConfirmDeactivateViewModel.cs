/*
 * Shows the serial number about to be deactivated. When Next is pressed, it builds a new
 * deactivation flow from the license and product info, restarts it and advances it one step. Once
 * the flow reports its start element, it clears the busy flag and navigates to the deactivation
 * progress page on the UI thread, handing the new flow context along.
 */
using System;
using System.Windows;
using Wizard;

namespace BrataVia.WizardPages.ViewModels
{
    internal class ConfirmDeactivateViewModel : IPage
    {
        private readonly IxdefenLicense.ILicense _license;
        private readonly ProductInformation _productInfo;
        private readonly BrataVia.ViewModels.WizardWindowViewModel _wizardWindowViewModel;

        public ConfirmDeactivateViewModel(
            IxdefenLicense.ILicense license,
            ProductInformation productInfo,
            BrataVia.ViewModels.WizardWindowViewModel wizardWindowViewModel)
        {
            _license = license;
            _productInfo = productInfo;
            _wizardWindowViewModel = wizardWindowViewModel;

            // The title uses a literal format string, while the label uses a resource; both embed
            // the product name.
            Title = string.Format("Deactivate {0}?", productInfo.ProductName);
            SerialNumber = license.SerialNumber;
            SerialNumberLabelText = string.Format(Properties.Resources.DeactivateSerialLabel, productInfo.ProductName);
        }

        public string Title { get; }

        public string SerialNumber { get; }

        public string SerialNumberLabelText { get; }

        public void OnNavigatedTo(INavigationContext navigationContext)
        {
            navigationContext.Elements.Next.State = NavigationElementState.Visible;
            navigationContext.Elements.Finish.State = NavigationElementState.Hidden;

            navigationContext.Elements.Next.Invoking += (sender, e) =>
            {
                // Cancelling Next's default action keeps the wizard on this page until the flow
                // has started; navigation then happens from the continuation instead.
                e.Cancel = true;

                var flowContext = FlowWizard.CreateFlowContext(
                    IxdefenLicense.Flow.FlowType.Deactivate,
                    _license,
                    _productInfo);

                flowContext.LicenseFlow.Restart();

                flowContext.LicenseFlow.NextElementAsync().ContinueWith(t =>
                {
                    var newElement = t.Result.Value;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The first step of a restarted flow must be Start; any other element
                        // throws on the dispatcher.
                        if (newElement != IxdefenLicense.Flow.FlowElement.Start)
                            throw new InvalidOperationException();

                        _wizardWindowViewModel.IsBusy = false;
                        navigationContext.NavigateToNewPage(
                            new DeactivateProgressViewModel(
                                flowContext,
                                _wizardWindowViewModel));
                    });
                });
            };
        }
    }
}
