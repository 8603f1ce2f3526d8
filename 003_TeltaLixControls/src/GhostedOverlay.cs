/*
 * A WPF control with no logic; its look comes from a type-keyed theme style.
 */
using System.Windows;
using System.Windows.Controls;

namespace TeltaLix.Controls
{
	public class GhostedOverlay : Control
	{
		static GhostedOverlay()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(GhostedOverlay), new FrameworkPropertyMetadata(typeof(GhostedOverlay)));
		}
	}
}
