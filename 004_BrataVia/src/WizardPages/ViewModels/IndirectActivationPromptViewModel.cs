/*
 * Lets the user choose how to activate after direct activation didn't succeed: on this computer
 * again, on a different computer, or with a mobile device. Three bound flags hold the choice. Next
 * stays disabled until one of them is true, and each setter enables it when set. Pressing Next
 * either advances the flow and returns to the activation progress page, or opens the
 * other-computer or mobile page with the same flow context.
 */
using System;
using System.Windows;
using Wizard;

namespace BrataVia.WizardPages.ViewModels
{
    internal class IndirectActivationPromptViewModel : Caliburn.Micro.PropertyChangedBase, IPage
    {
        private readonly BrataVia.Library.FlowContext _flowContext;
        private readonly BrataVia.ViewModels.WizardWindowViewModel _wizardWindowViewModel;

        /// <summary>
        /// OnNavigatedTo stores this and the flag setters read it, so the setters must not run
        /// before the page has been navigated to.
        /// </summary>
        private INavigationContext _navigationContext;

        private bool _useThisComputer = false;
        private bool _useMobileDevice = false;
        private bool _useDifferentComputer = false;

        public IndirectActivationPromptViewModel(
            BrataVia.Library.FlowContext flowContext,
            BrataVia.ViewModels.WizardWindowViewModel wizardWindowViewModel,
            string title,
            string contentText)
        {
            _flowContext = flowContext;
            _wizardWindowViewModel = wizardWindowViewModel;
            this.Title = title;
            this.ContentText = contentText;
        }

        public void OnNavigatedTo(INavigationContext navigationContext)
        {
            _navigationContext = navigationContext;

            _navigationContext.Elements.Back.State = NavigationElementState.Visible;
            // If a flag is already true when the page is shown, Next is visible at once; otherwise
            // it waits for a setter to enable it.
            _navigationContext.Elements.Next.State = 
                (this.UseThisComputer || this.UseDifferentComputer || this.UseMobileDevice)
                ? NavigationElementState.Visible
                : NavigationElementState.Disabled;
            _navigationContext.Elements.Finish.State = NavigationElementState.Hidden;

            _navigationContext.Elements.Next.Invoked += (sender, e) =>
            {
                // The checks run in a fixed order: this computer wins over a different computer,
                // which wins over mobile. With no flag set, the handler throws.
                if (this.UseThisComputer) {
                    // Retrying on this computer first advances the flow, which must report Start
                    // before a new progress page is created to run activation again.
                    _flowContext.LicenseFlow.NextElementAsync().ContinueWith(t => OnUIThread(() =>
                    {
                        if (t.Result != IxdefenLicense.Flow.FlowElement.Start)
                            throw new InvalidOperationException();

                        _navigationContext.NavigateToNewPage(
                            new ActivateProgressViewModel(_flowContext, _wizardWindowViewModel),
                            staleNavigation: true // ActivateProgressViewModel will want to navigate away again.
                        );
                    }));
                } else if (this.UseDifferentComputer) {
                    _navigationContext.NavigateToNewPage(
                        new OtherComputerActivationViewModel(_flowContext, _wizardWindowViewModel));
                } else if (this.UseMobileDevice) {
                    _navigationContext.NavigateToNewPage(
                        new MobileActivationViewModel(_flowContext, _wizardWindowViewModel));
                } else {
                    throw new InvalidOperationException();
                }
            };
        }

        public string Title { get; }
        public string ContentText { get; }
        public bool UseThisComputer {
            get => _useThisComputer;
            set
            {
                Set(ref _useThisComputer, value);

                // Setting a flag to false leaves Next unchanged; only a true value alters its
                // state.
                if (value)
                {
                    _navigationContext.Elements.Next.State = NavigationElementState.Visible;
                }
            }
        }
        public bool UseMobileDevice {
            get => _useMobileDevice;
            set
            {
                Set(ref _useMobileDevice, value);

                if (value)
                {
                    _navigationContext.Elements.Next.State = NavigationElementState.Visible;
                }
            }
        }
        public bool UseDifferentComputer {
            get => _useDifferentComputer;
            set
            {
                Set(ref _useDifferentComputer, value);

                if (value)
                {
                    _navigationContext.Elements.Next.State = NavigationElementState.Visible;
                }
            }
        }
    }
}
