/*
 * Success page for deactivation: it fills the inherited title and body from resource formats with
 * the product name and leaves the button states to the base class.
 */
namespace BrataVia.WizardPages.ViewModels
{
    internal class DeactivateSuccessViewModel : SuccessViewModel
    {
        public DeactivateSuccessViewModel(ProductInformation productInfo)
        {
            this.Title = string.Format(
                Properties.Resources.DeactivationSuccessHeader,
                productInfo.ProductName);

            this.ContentText = string.Format(
                Properties.Resources.DeactivationSuccessMessage,
                productInfo.ProductName);
        }
    }
}
