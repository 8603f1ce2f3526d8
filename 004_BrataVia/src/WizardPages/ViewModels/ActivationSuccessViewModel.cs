/*
 * Success page whose title and message depend on the flow type: Activate and Reactivate each
 * format their own resource strings with the product name, and any other type throws
 * InvalidOperationException.
 */
using System;
using IxdefenLicense.Flow;
using BrataVia.Library;

namespace BrataVia.WizardPages.ViewModels
{
	internal class ActivationSuccessViewModel : SuccessViewModel
	{
		public ActivationSuccessViewModel(FlowContext flowContext)
		{
			switch (flowContext.FlowType)
			{
				case FlowType.Activate:
					Title = string.Format(Properties.Resources.ActivationSuccessHeader, flowContext.ProductInfo.ProductName);
					ContentText = string.Format(Properties.Resources.ActivationSuccessMessage, flowContext.ProductInfo.ProductName);
					return;

				case FlowType.Reactivate:
					Title = string.Format(Properties.Resources.ReactivationSuccessHeader, flowContext.ProductInfo.ProductName);
					ContentText = string.Format(Properties.Resources.ReactivataionSuccessMessage, flowContext.ProductInfo.ProductName);
					return;

				default:
					throw new InvalidOperationException();
			}
		}
	}
}
