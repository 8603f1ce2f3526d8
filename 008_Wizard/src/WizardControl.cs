using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Wizard
{
    /// <summary>
    /// Shows the current page of Pages above the four navigation buttons. Each page gets a new
    /// PageContext on arrival, through which it sets the buttons and pushes further pages.
    /// </summary>
    [TemplatePart(Name = "PART_Back", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Next", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Finish", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Cancel", Type = typeof(ButtonBase))]
    public class WizardControl : Control
    {
        public static readonly DependencyProperty PagesProperty = DependencyProperty.Register(
            nameof(Pages),
            typeof(PagesCollection<IPage>),
            typeof(WizardControl),
            new PropertyMetadata(null, (d, e) => ((WizardControl)d).OnPagesChanged()));

        private PageContext _pageContext;

        static WizardControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WizardControl), new FrameworkPropertyMetadata(typeof(WizardControl)));
        }

        public PagesCollection<IPage> Pages
        {
            get { return (PagesCollection<IPage>)GetValue(PagesProperty); }
            set { SetValue(PagesProperty, value); }
        }

        public NavigationElementsCollection NavigationElements { get; } = new NavigationElementsCollection();

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            AttachButton("PART_Back", context => context.ConfirmNavigatingBack(), elements => elements.Back, () => ArriveAt(CurrentIndex - 1));
            AttachButton("PART_Next", context => context.ConfirmNavigatingNext(), elements => elements.Next, () => ArriveAt(CurrentIndex + 1));
            AttachButton("PART_Finish", context => context.ConfirmNavigatingFinish(), elements => elements.Finish, () => CloseWindow(true));
            AttachButton("PART_Cancel", context => context.ConfirmNavigatingCancel(), elements => elements.Cancel, () => CloseWindow(false));
        }

        /// <summary>
        /// Drops the pages after the current one, then puts the page in the current one's place
        /// (staleNavigation) or after it, and arrives at it.
        /// </summary>
        internal void NavigateToNewPage(IPage page, bool staleNavigation)
        {
            var index = CurrentIndex;
            while (Pages.Count > index + 1)
            {
                Pages.RemoveAt(Pages.Count - 1);
            }

            if (staleNavigation)
            {
                Pages.ReplaceCurrent(page);
            }
            else
            {
                Pages.AddCurrent(page);
            }

            ArriveAt(page);
        }

        private int CurrentIndex => Pages.IndexOf(Pages.CurrentPage);

        private void OnPagesChanged()
        {
            var pages = Pages;
            if (pages != null && (pages.CurrentPage != null || pages.Count > 0))
            {
                ArriveAt(pages.CurrentPage ?? pages[0]);
            }
        }

        private void ArriveAt(int index)
        {
            if (index >= 0 && index < Pages.Count)
            {
                ArriveAt(Pages[index]);
            }
        }

        /// <summary>
        /// The old page's context is detached, so it can no longer touch the buttons; the buttons
        /// are reset (Back hidden on the first page, Finish hidden) before the page is told.
        /// </summary>
        private void ArriveAt(IPage page)
        {
            _pageContext?.DetachFromWizard();

            NavigationElements.Back.Reset();
            NavigationElements.Next.Reset();
            NavigationElements.Finish.Reset();
            NavigationElements.Cancel.Reset();

            Pages.CurrentPage = page;
            if (CurrentIndex <= 0)
            {
                NavigationElements.Back.IsEnabled = false;
                NavigationElements.Back.IsVisible = false;
            }

            NavigationElements.Finish.IsEnabled = false;
            NavigationElements.Finish.IsVisible = false;

            _pageContext = new PageContext(this);
            page.OnNavigatedTo(_pageContext);
        }

        private void AttachButton(string partName, Func<PageContext, bool> confirm, Func<IPageElements, IPageElement> element, Action navigate)
        {
            if (GetTemplateChild(partName) is ButtonBase button)
            {
                button.Click += (sender, e) => Invoke(confirm, element, navigate);
            }
        }

        /// <summary>
        /// The page's navigating event, then the element's Invoking; unless either cancels, Invoked
        /// is raised while the page is still current, and the wizard's own move is carried out
        /// only when the page has no Invoked handler on that element: a page that handles Invoked
        /// makes its own move, at once or later.
        /// </summary>
        private void Invoke(Func<PageContext, bool> confirm, Func<IPageElements, IPageElement> element, Action navigate)
        {
            var context = _pageContext;
            if (context == null)
            {
                return;
            }

            var pageElement = (PageElement)element(context.Elements);
            if (!confirm(context) || !pageElement.RaiseInvoking())
            {
                return;
            }

            if (!pageElement.RaiseInvoked())
            {
                navigate();
            }
        }

        /// <summary>
        /// Finish and Cancel end the wizard's window, shown with ShowDialog, with their result.
        /// </summary>
        private void CloseWindow(bool dialogResult)
        {
            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.DialogResult = dialogResult;
            }
        }
    }
}
