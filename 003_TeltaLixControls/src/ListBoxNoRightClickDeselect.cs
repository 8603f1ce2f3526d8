/*
 * In multiple-selection mode the list box creates items that skip the base right-press handling
 * once selected, so the base handler cannot change that selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TeltaLix.Controls
{
	internal class ListBoxItemNoRightClickDeselect : ListBoxItem
	{
		protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
		{
			if (!IsSelected)
			{
				base.OnMouseRightButtonDown(e);
			}
		}
	}

	internal class ListBoxNoRightClickDeselect : ListBox
	{
		protected override DependencyObject GetContainerForItemOverride()
 		{
 			// Other modes keep the stock containers and the stock right-click behavior.
 			if (SelectionMode == SelectionMode.Multiple)
 			{
				return new ListBoxItemNoRightClickDeselect();
 			}

			return base.GetContainerForItemOverride();
 		}
 	}
}
