namespace Wizard
{
    /// <summary>
    /// The four navigation buttons, shared by all pages of one wizard.
    /// </summary>
    public interface IPageElements
    {
        /// <summary>
        /// Gets Back element.
        /// </summary>
        IPageElement Back { get; }

        /// <summary>
        /// Gets Next element.
        /// </summary>
        IPageElement Next { get; }

        /// <summary>
        /// Gets Finish element.
        /// </summary>
        IPageElement Finish { get; }

        /// <summary>
        /// Gets Cancel element.
        /// </summary>
        IPageElement Cancel { get; }
    }
}
