using System;

namespace Wizard
{
    /// <summary>
    /// Binds one page to its wizard. Once detached, the page can no longer read or change the
    /// wizard's buttons.
    /// </summary>
    internal class PageContext : INavigationContext
    {
        private WizardControl _wizard;

        public PageContext(
            WizardControl wizard)
        {
            // Must be set before Elements is built, because PageElements reads
            // Wizard.NavigationElements in its constructor; a null wizard throws there.
            Wizard = wizard;

            Elements = new PageElements(this);
        }

        public WizardControl Wizard
        {
            get
            {
                // After DetachFromWizard this returns null instead of the old wizard, so a page
                // that keeps its context cannot reach the wizard.
                if (IsContextValid == false)
                {
                    return null;
                }

                return _wizard;
            }

            private set
            {
                _wizard = value;
            }
        }

        public bool IsContextValid 
        {
            get { return _wizard != null; }
        }

        #region "Navigator"
        /// <summary>
        /// Event is raised when previous page navigation starts.
        /// This allows to cancel navigation and stay on this page.
        /// </summary>
        public event EventHandler<NavigationEventArgs> NavigatingBack;

        /// <summary>
        /// Event is raised when next page navigation starts.
        /// This allows to cancel navigation and stay on this page.
        /// </summary>
        public event EventHandler<NavigationEventArgs> NavigatingNext;

        /// <summary>
        /// Event is raised when finish navigation starts.
        /// This allows to cancel navigation and stay on this page.
        /// </summary>
        public event EventHandler<NavigationEventArgs> NavigatingFinish;

        /// <summary>
        /// Event is raised when cancel navigation starts.
        /// This allows to cancel navigation and stay on this page.
        /// </summary>
        public event EventHandler<NavigationEventArgs> NavigatingCancel;

        /// <summary>
        /// Returns true to allow the move. With no subscriber, the move is always allowed.
        /// </summary>
        private bool ConfirmNavigating(EventHandler<NavigationEventArgs> eventHandler)
        {
            // handler not set, nothing to process, allow navigation
            if (eventHandler == null)
            {
                // No handler means no objection, so navigation goes ahead.
                return true;
            }

            // prepare args
            var args = new NavigationEventArgs();

            // fire handler
            eventHandler(this, args);

            // check args
            return args.NavigationCancelled == false;
        }

        /// <summary>
        /// Confirms whether user wants to navigate back.
        /// </summary>
        public bool ConfirmNavigatingBack()
        {
            return ConfirmNavigating(NavigatingBack);
        }

        /// <summary>
        /// Confirms whether user wants to navigate next.
        /// </summary>
        public bool ConfirmNavigatingNext()
        {
            return ConfirmNavigating(NavigatingNext);
        }

        /// <summary>
        /// Confirms whether user wants to navigate to finish.
        /// </summary>
        public bool ConfirmNavigatingFinish()
        {
            return ConfirmNavigating(NavigatingFinish);
        }

        /// <summary>
        /// Confirms whether user wants to navigate to cancel.
        /// </summary>
        public bool ConfirmNavigatingCancel()
        {
            return ConfirmNavigating(NavigatingCancel);
        }
        #endregion

        #region "Elements"
        public IPageElements Elements { get; }
        #endregion

        /// <summary>
        /// Forwarded to the wizard while this context is attached; ignored once detached.
        /// </summary>
        public void NavigateToNewPage(IPage page, bool staleNavigation = false)
        {
            Wizard?.NavigateToNewPage(page, staleNavigation);
        }

        /// <summary>
        /// Cuts the link to the wizard. After this, IsContextValid is false and every element read
        /// or write through this context does nothing.
        /// </summary>
        internal void DetachFromWizard()
        {
            _wizard = null;
        }
    }
}
