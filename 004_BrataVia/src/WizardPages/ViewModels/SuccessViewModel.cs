/*
 * Final page shared by success screens: subclasses set the title and body text through the
 * protected setters.
 */
using BrataVia.Library;
using Wizard;

namespace BrataVia.WizardPages.ViewModels
{
    internal class SuccessViewModel : IPage
    {
        /// <summary>
        /// Back, Next and Cancel are hidden, so Finish is the only way out.
        /// </summary>
        public void OnNavigatedTo(INavigationContext navigationContext)
        {
            navigationContext.Elements.Back.State = NavigationElementState.Hidden;
            navigationContext.Elements.Next.State = NavigationElementState.Hidden;
            navigationContext.Elements.Finish.State = NavigationElementState.Visible;
            navigationContext.Elements.Cancel.State = NavigationElementState.Hidden;
        }

        public string Title { get; protected set; }

        public string ContentText { get; protected set; }
    }
}
