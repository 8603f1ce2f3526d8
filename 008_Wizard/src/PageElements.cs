/*
 * Builds one PageElement per wizard button for a page context, each bound to the wizard's shared
 * button of the same name. The context must still be attached when this runs, since Wizard reads
 * null after detaching.
 */
namespace Wizard
{
    internal class PageElements : IPageElements
    {
        private readonly PageContext _pageContext;

        public PageElements(
          PageContext pageContext)
        {
            _pageContext = pageContext;

            Back = new PageElement(pageContext, pageContext.Wizard.NavigationElements.Back);
            Next = new PageElement(pageContext, pageContext.Wizard.NavigationElements.Next);
            Finish = new PageElement(pageContext, pageContext.Wizard.NavigationElements.Finish);
            Cancel = new PageElement(pageContext, pageContext.Wizard.NavigationElements.Cancel);
        }

        public IPageElement Back { get; }

        public IPageElement Next { get; }

        public IPageElement Finish { get; }

        public IPageElement Cancel { get; }
    }
}
