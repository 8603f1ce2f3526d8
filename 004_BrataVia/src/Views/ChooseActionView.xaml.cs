/*
 * Routes the choose-action page's five button clicks to its view model. Each handler casts
 * DataContext, so the page works only when its view model is a ChooseActionViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using BrataVia.WizardPages.ViewModels;

namespace BrataVia.Views
{
	/// <summary>
	/// The first page's view: each action button calls its action on the page.
	/// </summary>
	internal partial class ChooseActionView : UserControl
	{
		public ChooseActionView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Cast again on each click, so it follows a changed DataContext. A DataContext of another
		/// type throws InvalidCastException.
		/// </summary>
		private ChooseActionViewModel ViewModel => (ChooseActionViewModel)DataContext;

		private void Activate_Click(object sender, RoutedEventArgs e) => ViewModel.ActivateLicense();

		private void Reactivate_Click(object sender, RoutedEventArgs e) => ViewModel.ReactivateLicense();

		private void Deactivate_Click(object sender, RoutedEventArgs e) => ViewModel.DeactivateLicense();

		private void BuyNew_Click(object sender, RoutedEventArgs e) => ViewModel.BuyNewLicense();

		private void Upgrade_Click(object sender, RoutedEventArgs e) => ViewModel.UpgradeLicense();
	}
}
