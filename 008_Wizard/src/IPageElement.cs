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
    }
}
