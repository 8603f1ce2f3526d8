/*
 * Runs the license flow's next step when this progress page appears and picks the following wizard
 * page from the outcome. A faulted activation or reactivation leads to the indirect activation
 * prompt carrying the error text, and a faulted step of any other flow type leads to an error
 * page. A completed step leads to the success page, the no-internet prompt or the request-failed
 * page. The choice is made on the UI thread, clears the window's busy flag and navigates as stale;
 * after a failed license request, the pages between the serial number prompt and the new page are
 * dropped.
 */
using System;
using System.Linq;
using Wizard;

namespace BrataVia.WizardPages.ViewModels
{
    internal class ActivateProgressViewModel : ProgressViewModel
    {
        private readonly BrataVia.Library.FlowContext _flowContext;
        private readonly BrataVia.ViewModels.WizardWindowViewModel _wizardWindowViewModel;

        public ActivateProgressViewModel(
            BrataVia.Library.FlowContext flowContext,
            BrataVia.ViewModels.WizardWindowViewModel wizardWindowViewModel)
        {
            _flowContext = flowContext;
            _wizardWindowViewModel = wizardWindowViewModel;
        }

        /// <summary>
        /// Navigation is locked while the step runs: Back, Next and Finish are hidden and Cancel is
        /// disabled, so the only way on is the navigation made from the continuation.
        /// </summary>
        public override void OnNavigatedTo(INavigationContext navigationContext)
        {
            navigationContext.Elements.Back.State = NavigationElementState.Hidden;
            navigationContext.Elements.Next.State = NavigationElementState.Hidden;
            navigationContext.Elements.Finish.State = NavigationElementState.Hidden;
            navigationContext.Elements.Cancel.State = NavigationElementState.Disabled;

            // The continuation may run off the UI thread, so all page work is marshalled through
            // OnUIThread before it touches navigation or the page list.
            _flowContext.LicenseFlow.NextElementAsync().ContinueWith(t =>
            {
                this.OnUIThread(() =>
                {
                    IPage newView = null;
                    bool needToRemovePreviousView = false;

                    if (t.IsFaulted)
                    {
                        if (_flowContext.FlowType == IxdefenLicense.Flow.FlowType.Activate ||
                            _flowContext.FlowType == IxdefenLicense.Flow.FlowType.Reactivate)
                        {
                            // A task that faults from a single error wraps it in an
                            // AggregateException with one inner exception. Unwrapping it means the
                            // prompt shows that error's own message instead of the aggregate's
                            // generic one; with two or more inner exceptions the aggregate is
                            // kept.
                            Exception ex = t.Exception;

                            var aggregateEx = ex as AggregateException;
                            if (aggregateEx != null && 
                                aggregateEx.InnerExceptions.Count() == 1)
                            {
                                ex = aggregateEx.InnerExceptions.First();
                            }

                            var instructions = string.Format(
                                Properties.Resources.CouldntActivateInstruction,
                                _flowContext.ProductInfo.ProductName);

                            // The flow context is passed on, so the prompt can try activation
                            // again by another route with the same flow.
                            newView = new IndirectActivationPromptViewModel(
                                _flowContext,
                                _wizardWindowViewModel,
                                instructions,
                                ex.Message);
                        }
                        else
                        {
                            // Any other flow type ends on an error page that receives the whole
                            // aggregate exception rather than an unwrapped message.
                            newView = new ErrorViewModel(
                                string.Format(Properties.Resources.CouldntDeactivateInstruction,
                                _flowContext.ProductInfo.ProductName),
                                t.Exception);
                        }
                    }
                    else if (t.IsCompleted)
                    {
                        // Each of the three expected elements maps to exactly one page; any other
                        // element, including a null result, falls through to the throwing branch
                        // on the UI thread.
                        if (t.Result == IxdefenLicense.Flow.FlowElement.Success)
                        {
                            newView = new ActivationSuccessViewModel(_flowContext);
                        }
                        else if (t.Result == IxdefenLicense.Flow.FlowElement.MayNeedInternetConnection)
                        {
                            // Both texts come from resources here: the no-internet instruction
                            // becomes the title and the message formatted with the product name
                            // becomes the body.
                            var participle = Properties.Resources.NoInternetInstruction;
                            var details = string.Format(
                                Properties.Resources.NoInternetMessage,
                                _flowContext.ProductInfo.ProductName);
                            newView = new IndirectActivationPromptViewModel(
                                _flowContext,
                                _wizardWindowViewModel,
                                participle,
                                details);
                        }
                        else if (t.Result == IxdefenLicense.Flow.FlowElement.LicenseRequestFailed)
                        {
                            // Pruning is only flagged here and done after navigation, below.
                            newView = new RequestFailedViewModel(_flowContext);
                            needToRemovePreviousView = true; // Because we can upgrade serial number.
                        }
                        else
                        {
                            // Didn't expect any of the other Flow elements
                            throw new InvalidOperationException();
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }

                    // Every path that reaches this point clears the busy flag before navigating.
                    _wizardWindowViewModel.IsBusy = false;
                    navigationContext.NavigateToNewPage(newView, staleNavigation: true);

                    // Special behavior when it doesn't recognize the serial number: Remove all post-serial 
                    // number pages, because we want them to select an upgrade.
                    if (needToRemovePreviousView && _wizardWindowViewModel.Pages.OfType<SerialNumberPromptViewModel>().Any())
                    {
                        // Removes the page just before the last one until that slot holds a serial
                        // number prompt or only one page remains. Example: with pages ending
                        // [SerialNumberPrompt, IndirectPrompt, ActivateProgress, RequestFailed],
                        // ActivateProgress is removed, then IndirectPrompt, and the loop stops
                        // with the serial prompt directly before RequestFailed.
                        while (_wizardWindowViewModel.Pages.Count > 1 &&
                            !(_wizardWindowViewModel.Pages[_wizardWindowViewModel.Pages.Count - 2] is SerialNumberPromptViewModel))
                        {
                            _wizardWindowViewModel.Pages.RemoveAt(_wizardWindowViewModel.Pages.Count - 2);
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Only activation and reactivation have a progress title, each formatted with the product
        /// name; any other flow type throws when the title is read.
        /// </summary>
        public string Title
        {
            get
            {
                switch (_flowContext.FlowType)
                {
                    case IxdefenLicense.Flow.FlowType.Activate: 
                        return string.Format(
                            Properties.Resources.ActivatingTitle,
                            _flowContext.ProductInfo.ProductName);
                    case IxdefenLicense.Flow.FlowType.Reactivate: 
                        return string.Format(
                            Properties.Resources.ReactivatingTitle,
                            _flowContext.ProductInfo.ProductName);
                    default:
                        throw new InvalidOperationException();
                }
            }
        }
    }
}
