namespace Wizard
{
    /// <summary>
    /// What a page gets on arrival: its page context, and a way to push the next page.
    /// </summary>
    public interface INavigationContext : IPageContext
    {
        /// <summary>
        /// Drops the pages after the current one and arrives at the given page. With
        /// staleNavigation the new page takes the current page's place, so Back skips it.
        /// </summary>
        void NavigateToNewPage(IPage page, bool staleNavigation = false);
    }
}
