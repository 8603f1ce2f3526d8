/*
 * Page shown when a license request fails. The constructor reads the flow's "requestResult"
 * property once, and ContentText turns it into a message: a shortened sales link in the no-seats
 * case, and the numeric result for unknown cases.
 */
using System;
using System.Linq;
using IxdefenLicense.Flow;
using BrataVia.Library;
using Wizard;

namespace BrataVia.WizardPages.ViewModels
{
	internal class RequestFailedViewModel : IPage
	{
		public RequestFailedViewModel(FlowContext flowContext)
		{
			_flowContext = flowContext;
			// The cast requires the stored value to be a RequestResult, and later changes to the
			// flow property are not seen.
			_requestResult = (RequestResult) _flowContext.LicenseFlow.GetProperty("requestResult");
		}

		public void OnNavigatedTo(INavigationContext navigationContext)
		{
			navigationContext.Elements.Next.State = NavigationElementState.Hidden;
			navigationContext.Elements.Finish.State = NavigationElementState.Hidden;
		}
		
		public string Title => string.Format(Properties.Resources.CouldntActivateHeader, _flowContext.ProductInfo.ProductName);

		/// <summary>
		/// Drops the scheme and any query: for host H with path /buy and query ?sn=1 it returns
		/// "H/buy". A relative or malformed URL makes the Uri constructor throw.
		/// </summary>
		private string GetDisplayStringFromURL(string url)
		{
			var uri = new Uri(url);
			if (!string.IsNullOrEmpty(uri.PathAndQuery))
			{
				if (uri.PathAndQuery.Contains('?'))
				{
					return uri.Host + uri.PathAndQuery.Split(new char[]{'?'})[0];
				}
				else
				{
					return uri.Host + uri.PathAndQuery;
				}
			}
			else
			{
				return uri.Host;
			}
		}
		
		public string ContentText
		{
			get
			{
				switch (_requestResult)
				{
					case RequestResult.InvalidCode:
					case RequestResult.MaximumActivationsReached:
						return string.Format(Properties.Resources.InvalidLicenseMessage, _flowContext.ProductInfo.ProductName, 
							_flowContext.ProductInfo.SupportUrl);
					case RequestResult.NoSeats:
					{
						// SalesUrl serves as a format string whose {0} receives the serial number;
						// the message then embeds an anchor with the full URL as its target and
						// the shortened form as its text.
						string fullUrl = string.Format(_flowContext.ProductInfo.SalesUrl, _flowContext.License.SerialNumber);
						string urlDisplayString = GetDisplayStringFromURL(fullUrl);
						return string.Format(Properties.Resources.NoSeatsMessage, _flowContext.ProductInfo.ProductName, 
							$"<a href=\"{fullUrl}\">{urlDisplayString}</a>");
					}
					case RequestResult.Expired:
						return string.Format(Properties.Resources.LicenseAlreadyExpiredMessage,
							_flowContext.ProductInfo.ProductName);
					default:
						return string.Format(Properties.Resources.UnknownErrorMessage, (int) _requestResult);
				}
			}
		}
		private readonly RequestResult _requestResult;
		private readonly FlowContext _flowContext;
	}
}
