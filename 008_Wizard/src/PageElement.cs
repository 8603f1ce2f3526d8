/*
 * Gives a page a view of one shared wizard button that goes inert once its page context is
 * detached: reads then return null or Disabled, and writes are dropped. State folds the button's
 * IsVisible and IsEnabled flags into one value. The wizard calls RaiseInvoking and then
 * RaiseInvoked to learn whether to proceed and whether to make its own move.
 */
using System;
using System.ComponentModel;

namespace Wizard
{
    internal class PageElement : IPageElement
    {
        private readonly PageContext _pageContext;
        private readonly NavigationElement _element;

        /// <summary>
        /// The first argument is the owning context; the second is the wizard's shared button that
        /// this element drives.
        /// </summary>
        public PageElement(
          PageContext navigator,
          NavigationElement pageContext)
        {
            _pageContext = navigator;
            _element = pageContext;
        }

        public string Text
        {
            get
            {
                // A detached context hides the shared button's text from its page.
                if (_pageContext.IsContextValid == false)
                {
                    return null;
                }

                return _element.Text;
            }

            set
            {
                if (_pageContext.IsContextValid == false)
                {
                    return;
                }

                _element.Text = value;
            }
        }

        public NavigationElementState State
        {
            get
            {
                if (_pageContext.IsContextValid == false)
                {
                    return NavigationElementState.Disabled;
                }

                // Visibility is tested first, so a hidden button reads Hidden even if it is still
                // enabled.
                if (_element.IsVisible == false)
                {
                    return NavigationElementState.Hidden;
                }

                if (_element.IsEnabled == false)
                {
                    return NavigationElementState.Disabled;
                }

                return NavigationElementState.Enabled;
            }

            set
            {
                if (_pageContext.IsContextValid == false)
                {
                    return;
                }

                // Visible maps the same as Enabled, so setting Visible reads back as Enabled; any
                // value outside the four named cases throws.
                switch (value)
                {
                    case NavigationElementState.Enabled:
                    case NavigationElementState.Visible:
                        _element.IsEnabled = true;
                        _element.IsVisible = true;
                        break;

                    case NavigationElementState.Disabled:
                        _element.IsEnabled = false;
                        _element.IsVisible = true;
                        break;

                    case NavigationElementState.Hidden:
                        _element.IsEnabled = false;
                        _element.IsVisible = false;
                        break;

                    default:
                        throw new ArgumentException();
                }
            }
        }

        public event EventHandler<CancelEventArgs> Invoking;

        public event EventHandler Invoked;

        /// <summary>
        /// Returns false when a handler cancels the button's navigation.
        /// </summary>
        internal bool RaiseInvoking()
        {
            // Cancel starts false, so with no handler the button proceeds.
            var args = new CancelEventArgs();
            Invoking?.Invoke(this, args);
            return !args.Cancel;
        }

        /// <summary>
        /// Returns false when no handler is subscribed, so the wizard makes its own move.
        /// </summary>
        internal bool RaiseInvoked()
        {
            // Copying the delegate first makes the null check and the call use the same handler
            // list.
            var invoked = Invoked;
            invoked?.Invoke(this, EventArgs.Empty);
            return invoked != null;
        }
    }
}
