using System;
using System.ComponentModel;

namespace Wizard
{
    /// <summary>
    /// One navigation button as a page sees it. Changes go to the button shared by all pages.
    /// </summary>
    public interface IPageElement
    {
        /// <summary>
        /// Gets or sets element's button text.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Gets or sets element's button state.
        /// </summary>
        NavigationElementState State { get; set; }

        /// <summary>
        /// Raised when the button is pressed, before the wizard navigates; cancelling stops it.
        /// </summary>
        event EventHandler<CancelEventArgs> Invoking;

        /// <summary>
        /// Raised after Invoking, while the page is still current. The wizard's own move follows
        /// only when the page has no handler here; a page that handles Invoked makes its own move.
        /// </summary>
        event EventHandler Invoked;
    }
}
