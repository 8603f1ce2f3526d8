/*
 * Closing page about buying the product, whose texts format resource strings with the product
 * name. Next is hidden and Finish enabled, so the wizard ends from here.
 */
using Caliburn.Micro;
using IxdefenLicense.Flow;
using BrataVia.Library;
using Wizard;

namespace BrataVia.WizardPages.ViewModels
{
	internal class PurchaseInfoViewModel : IPage
	{
		public PurchaseInfoViewModel(FlowContext flowContext)
		{
			_flowContext = flowContext;
		}

		public string Title => string.Format(Properties.Resources.PurchaseHeader, _flowContext.ProductInfo.ProductName);

		/// <summary>
		/// The resource receives the product name as {0} and the sales URL as {1}.
		/// </summary>
		public string PurchasePromptText =>
			string.Format(Properties.Resources.PurchaseMessage, _flowContext.ProductInfo.ProductName,
				_flowContext.ProductInfo.SalesUrl);

		public string PurchaseDetailsText => string.Format(Properties.Resources.PurchaseDetails, _flowContext.ProductInfo.ProductName);

		public void OnNavigatedTo(INavigationContext navigationContext)
		{
			navigationContext.Elements.Next.State = NavigationElementState.Hidden;
			navigationContext.Elements.Finish.State = NavigationElementState.Enabled;
		}

		private FlowContext _flowContext;
	}
}
