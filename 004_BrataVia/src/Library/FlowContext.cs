/*
 * Bundles the flow type, license, license flow and product information for one licensing flow, and
 * disposes the license flow through Dispose or, failing that, the finalizer.
 */
using System;
using Caliburn.Micro;
using IxdefenLicense;
using IxdefenLicense.Flow;

namespace BrataVia.Library
{
    internal class FlowContext: PropertyChangedBase, IDisposable
    {
        public FlowContext(FlowType flowType, ILicense license, LicenseFlow licenseFlow,
            ProductInformation productInfo)
        {
            FlowType = flowType;
            License = license;
            LicenseFlow = licenseFlow;
            ProductInfo = productInfo;
        }

        ~FlowContext()
        {
            Dispose(false);
        }

        public FlowType FlowType { get; }
        public ILicense License { get; }
        public LicenseFlow LicenseFlow { get; }
        public ProductInformation ProductInfo { get; }

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from disposing LicenseFlow a second time after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Runs whatever disposing is, so the finalizer path also disposes LicenseFlow.
            LicenseFlow.Dispose();
        }
    }
}
