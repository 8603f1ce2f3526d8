/*
 * Builds the view model for the license wizard window. It sets a title that includes the product
 * name and loads a window icon from an application resource. It starts the wizard with one page,
 * where the user chooses a license action.
 */
using System;
using System.Windows.Media.Imaging;
using IxdefenLicense;
using BrataVia.Library;
using BrataVia.ViewModels;
using BrataVia.WizardPages.ViewModels;

namespace BrataVia
{
    public static class LicenseWizard
    {
        public static IWizardWindowViewModel CreateWizardViewModel(ILicense license, ProductInformation productInfo)
        {
            // The resource string is a format pattern, and the product name fills its first
            // placeholder.
            string windowTitle = string.Format(Properties.Resources.LicenseWizardTitle, productInfo.ProductName);

            var windowViewModel = new WizardWindowViewModel
            {
                Title = windowTitle,
                Icon = new BitmapImage(new Uri(@"pack://application:,,,/LicenseFlow;component/Resources/lockIcon64.png"))
            };

            // This is the entry point for user license choices
            windowViewModel.Pages.Add(new ChooseActionViewModel(license, productInfo, windowViewModel));
            return windowViewModel;
        }
    }
}
