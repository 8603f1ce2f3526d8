using System;

namespace Wizard
{
    /// <summary>
    /// What a page sees of the wizard: its navigation events and buttons.
    /// </summary>
    public interface IPageContext
    {
        #region "Navigator"
        /// <summary>
        /// Event is raised when previous page navigation starts.
        /// This allows to cancel navigation and stay on this page.
        /// </summary>
        event EventHandler<NavigationEventArgs> NavigatingBack;

        /// <summary>
        /// Event is raised when next page navigation starts.
        /// This allows to cancel navigation and stay on this page.
        /// </summary>
        event EventHandler<NavigationEventArgs> NavigatingNext;

        /// <summary>
        /// Event is raised when finish navigation starts.
        /// This allows to cancel navigation and stay on this page.
        /// </summary>
        event EventHandler<NavigationEventArgs> NavigatingFinish;

        /// <summary>
        /// Event is raised when cancel navigation starts.
        /// This allows to cancel navigation and stay on this page.
        /// </summary>
        event EventHandler<NavigationEventArgs> NavigatingCancel;
        #endregion

        #region "Elements"
        /// <summary>
        /// Page elements.
        /// </summary>
        IPageElements Elements { get; }
        #endregion
    }
}
