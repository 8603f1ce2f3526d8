/*
 * Holds the product name, the support, sales and upgrade links and an optional prompt for the
 * license wizard. The name is read once, at construction, from Windows Installer through the
 * upgrade code, and the other values are stored as given.
 */
namespace BrataVia
{
    public class ProductInformation
    {
        public ProductInformation(string msiUpgradeCode, string supportUrl, string salesUrl, string upgradeUrl, string promptText = null)
        {
            // If no installed product has this upgrade code, the name becomes a placeholder
            // instead of null.
            ProductName = GetProductName(msiUpgradeCode) ?? "(product)";
            SupportUrl = supportUrl;
            SalesUrl = salesUrl;
            UpgradeUrl = upgradeUrl;
            PromptText = promptText;
        }

        // https://stackoverflow.com/a/1425264, https://stackoverflow.com/a/8529550
        private string GetProductName(string msiUpgradeCode)
        {
            // microsoft.com/en-us/download/details.aspx?id=8553
            WindowsInstaller.Installer inst = (WindowsInstaller.Installer)System.Activator.CreateInstance(System.Type.GetTypeFromProgID("WindowsInstaller.Installer"));
            try
            {
                WindowsInstaller.StringList productCodes = inst.get_RelatedProducts(msiUpgradeCode);
                if (productCodes.Count == 0)
                    return null;

                // If several related products are installed, only the first product code returned
                // is used.
                string package = productCodes[0];
                return inst[package, "ProductName"];
            }
            finally
            {
                // The installer COM object is released on every path, including the early null
                // return.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(inst);
            }
        }

        public string ProductName { get; }
        public string SalesUrl { get; }
        public string UpgradeUrl { get; }
        public string SupportUrl { get; }
        public string PromptText { get; }
    }
}
