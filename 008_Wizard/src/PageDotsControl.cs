/*
 * Shows pages as a row of dots: a Selector whose items are wrapped in new ListBoxItem containers
 * unless they already are one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Wizard
{
    internal class PageDotsControl : Selector
    {
        static PageDotsControl()
        {
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ListBoxItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ListBoxItem();
        }
    }
}
