/*
 * Code-behind for the wizard window; after each layout pass it shows the window in the taskbar
 * only when the window has no owner.
 */
using TeltaLix.Windows;

namespace BrataVia.Views
{
	/// <summary>
	/// Interaction logic for WizardWindowView.xaml
	/// </summary>
	public partial class WizardWindowView : CustomWindow
	{
		public WizardWindowView()
		{
			InitializeComponent();
			Loaded += WizardWindowView_Loaded;
			LayoutUpdated += WizardWindowView_LayoutUpdated;
		}

		private void WizardWindowView_LayoutUpdated(object sender, System.EventArgs e)
		{
			// Checked on every layout update, so an Owner assigned after construction still takes
			// effect.
			ShowInTaskbar = Owner == null;
		}

		private void WizardWindowView_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
		}
	}
}
