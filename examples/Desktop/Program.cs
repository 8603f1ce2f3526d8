using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using AppTelemetry;
using BrataVia;
using BrataVia.Views;
using Caliburn.Micro;
using IxdefenLicense;
using Microsoft.Win32;
using RocketApp;

namespace DesktopExample
{
    /// <summary>
    /// The RocketApp host's part: makes the Application, starts the app services in priority
    /// order and, unless one of them says no, shows the licence wizard as the program's UI.
    /// </summary>
    internal static class Program
    {
        private const string AppSecret = "00000000-0000-0000-0000-000000000000";

        [STAThread]
        private static int Main()
        {
            var app = new Application();
            PlatformProvider.Current = new WpfPlatformProvider(app.Dispatcher);

            var settingsKey = Registry.CurrentUser.CreateSubKey(@"Software\DesktopExample\Telemetry");
            var services = new IAppService[] { new TestCrashService(), new TelemetryService(AppSecret, settingsKey) }
                .OrderBy(service => service.GetType().GetCustomAttribute<AppServiceAttribute>()?.Priority ?? AppServicePriority.Last)
                .ToList();

            // Every service starts; a single false keeps the UI from starting.
            var showUI = services.Select(service => service.Start(app)).ToList().All(started => started);
            if (showUI)
            {
                app.Startup += (sender, e) =>
                {
                    var productInfo = new ProductInformation(
                        "{00000000-0000-0000-0000-000000000000}",
                        "https://support.example.com/",
                        "https://store.example.com/buy",
                        "https://store.example.com/upgrade?serial={0}");
                    var window = new WizardWindowView { DataContext = LicenseWizard.CreateWizardViewModel(new License(), productInfo) };
                    window.ShowDialog();
                    app.Shutdown();
                };
            }

            return app.Run();
        }
    }
}
