/*
 * Builds a FlowContext around a newly created license flow and disposes that flow if the context
 * cannot be built.
 */
using IxdefenLicense.Flow;
using BrataVia.Library;

namespace BrataVia
{
    /// <summary>
    /// Not intended for public consumption. Use LicenseWizard instead.
    /// </summary>
    static internal class FlowWizard
    {
        public static FlowContext CreateFlowContext(FlowType flowType, IxdefenLicense.ILicense license, ProductInformation productInfo)
        {
            LicenseFlow flow = license.CreateFlow(flowType);
            try
            {
                return new FlowContext(flowType, license, flow, productInfo);
            }
            catch
            {
                // Until the context exists, this method owns the flow, so it is disposed here
                // before the exception is rethrown; the null check handles CreateFlow returning
                // null.
                flow?.Dispose();
                flow = null;
                throw;
            }
        }
    }
}
