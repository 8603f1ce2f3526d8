/*
 * Performs the deactivation once its page is shown and leads to a success page or an error page.
 * The flow's next step runs asynchronously, and its outcome is dispatched to the UI thread. A
 * fault becomes an error page carrying the aggregate exception, and a completed step that must be
 * Success becomes the deactivation success page.
 */
using System;
using System.Windows;
using Wizard;

namespace BrataVia.WizardPages.ViewModels
{
    internal class DeactivateProgressViewModel : ProgressViewModel
    {
        private readonly BrataVia.Library.FlowContext _flowContext;
        private readonly BrataVia.ViewModels.WizardWindowViewModel _wizardWindowViewModel;

        public DeactivateProgressViewModel(
            BrataVia.Library.FlowContext flowContext,
            BrataVia.ViewModels.WizardWindowViewModel wizardWindowViewModel)
        {
            _flowContext = flowContext;
            _wizardWindowViewModel = wizardWindowViewModel;
        }

        /// <summary>
        /// The title is formatted from a resource with the product name and doesn't depend on the
        /// flow type.
        /// </summary>
        public string Title
        {
            get
            {
                return string.Format(
                    Properties.Resources.DeactivateProgressTitle,
                    _flowContext.ProductInfo.ProductName);
            }
        }

        public override void OnNavigatedTo(INavigationContext navigationContext)
        {
            // While the request is in flight, Back, Next and Finish are hidden and Cancel is
            // disabled, so only the continuation moves the wizard on.
            navigationContext.Elements.Back.State = NavigationElementState.Hidden;
            navigationContext.Elements.Next.State = NavigationElementState.Hidden;
            navigationContext.Elements.Finish.State = NavigationElementState.Hidden;
            navigationContext.Elements.Cancel.State = NavigationElementState.Disabled;

            // After the user has seen the wizard page, do the actual deactivation.
            _flowContext.LicenseFlow.NextElementAsync().ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // A failed request ends on the error page.
                    Application.Current.Dispatcher.Invoke(() => navigationContext.NavigateToNewPage(new ErrorViewModel(
                        string.Format(Properties.Resources.CouldntDeactivateInstruction, _flowContext.ProductInfo.ProductName), t.Exception)));
                    return;
                }

                // A null result throws here when Value is read, before anything is dispatched; a
                // non-Success element throws inside the dispatched action.
                var newElement = t.Result.Value;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (newElement != IxdefenLicense.Flow.FlowElement.Success)
                        throw new InvalidOperationException();

                    navigationContext.NavigateToNewPage(
                        new DeactivateSuccessViewModel(_flowContext.ProductInfo));
                });
            });
        }
    }
}
