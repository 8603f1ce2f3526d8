/*
 * Shows the serial number and computer ID from the license flow, together with instructions that
 * name the product. Both values are read from the flow on a pool thread while the window is busy
 * and published through change-notifying properties. On success, the busy flag clears and Back,
 * Next and Cancel are shown. A fault clears the busy flag on the UI thread and shows an error
 * page, and Next opens the activation ID prompt.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Wizard;

namespace BrataVia.WizardPages.ViewModels
{
    internal class OtherComputerActivationViewModel : Caliburn.Micro.PropertyChangedBase, IPage
    {
        private readonly BrataVia.Library.FlowContext _flowContext;
        private readonly BrataVia.ViewModels.WizardWindowViewModel _wizardWindowViewModel;

        /// <summary>
        /// Kept so that the Next handler and the background callbacks use the context this page was
        /// shown with.
        /// </summary>
        private INavigationContext _navigationContext;

        private string _serialNumber;
        private string _computerID;

        public OtherComputerActivationViewModel(
            BrataVia.Library.FlowContext flowContext,
            BrataVia.ViewModels.WizardWindowViewModel wizardWindowViewModel)
        {
            _flowContext = flowContext;
            _wizardWindowViewModel = wizardWindowViewModel;
        }

        public String Title
        {
            get { return BrataVia.Properties.Resources.ActivateOtherComputerHeader; }
        }

        public void OnNavigatedTo(INavigationContext navigationContext)
        {
            _navigationContext = navigationContext;

            _navigationContext.Elements.Next.State = NavigationElementState.Visible;
            _navigationContext.Elements.Next.State = NavigationElementState.Visible;
            _navigationContext.Elements.Finish.State = NavigationElementState.Hidden;

            _navigationContext.Elements.Next.Invoked += (sender, e) =>
            {
                _navigationContext.NavigateToNewPage(
                    new ActivationIDPromptViewModel(_flowContext, _wizardWindowViewModel));
            };

            _wizardWindowViewModel.IsBusy = true;


            Task.Run(() =>
            {
                // Each assignment goes through Set, so bound fields update once the value arrives.
                SerialNumber = (string)_flowContext.LicenseFlow.GetProperty("serialNumber");
                ComputerID = (string)_flowContext.LicenseFlow.GetProperty("computerID");

                // If either property read throws, this line is never reached; the error page
                // below is shown instead.
                _wizardWindowViewModel.IsBusy = false;

                OnUIThread(() =>
                {
                    _navigationContext.Elements.Back.State = NavigationElementState.Visible;
                    _navigationContext.Elements.Next.State = NavigationElementState.Visible;
                    _navigationContext.Elements.Cancel.State = NavigationElementState.Visible;
                });
            }).ContinueWith(t => OnUIThread(() =>
            {
                // The busy flag must be cleared here too, because the task body stops at the
                // failing read before its own reset.
                _wizardWindowViewModel.IsBusy = false;
                _navigationContext.NavigateToNewPage(new ErrorViewModel(
                    string.Format(BrataVia.Properties.Resources.CouldntActivateHeader, _flowContext.ProductInfo.ProductName), t.Exception));
            }), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Rebuilt from the resource format and the product name on every read.
        /// </summary>
        public string InstructionsText {
            get => string.Format(
                BrataVia.Properties.Resources.OfflineActivationInstructions,
                _flowContext.ProductInfo.ProductName);
        }

        public string SerialNumber
        {
            get => _serialNumber;
            private set => Set(ref _serialNumber, value);
        }
        public string ComputerID
        {
            get => _computerID;
            private set => Set(ref _computerID, value);
        }
    }
}
