/*
 * A toggle button drawn by a theme style keyed to its own type rather than ToggleButton's.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TeltaLix.Controls
{
	public class SidebarToggleButton : ToggleButton
	{
		static SidebarToggleButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SidebarToggleButton),
				new FrameworkPropertyMetadata(typeof(SidebarToggleButton)));
		}
	}
}
