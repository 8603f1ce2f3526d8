/*
 * Runs the app in one of two modes, chosen by a command-line flag. With the crash-reporter flag,
 * startup runs only the crash reporter, shuts the app down once it finishes, and Start returns
 * false. Otherwise, an unhandled dispatcher exception relaunches the entry assembly with that
 * flag, and telemetry starts at startup using the stored secret and settings key.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using RocketApp;

namespace AppTelemetry
{
    [AppService(Priority = AppServicePriority.BeforeUI)]
    public class TelemetryService : IAppService
    {
        private readonly string _appSecret;
        private readonly RegistryKey _settingsKey;

        public TelemetryService(string appSecret, RegistryKey settingsKey)
        {
            _appSecret = appSecret;
            _settingsKey = settingsKey;
        }

        public bool Start(Application app)
        {
            var crashReporterArg = "/telemetry:crashreporter";
            var isCrashReporter = Environment.GetCommandLineArgs().Contains(crashReporterArg);
            if (isCrashReporter)
            {
                // Shutdown is marshalled through the dispatcher because the continuation may run
                // on a thread-pool thread.
                app.Startup += (sender, e) => CrashReporter.Start(_appSecret).ContinueWith(t => app.Dispatcher.Invoke(new Action(app.Shutdown)));
                return false;
            }

            // The handler leaves args.Handled unset, so each such exception spawns a new reporter
            // process.
            app.DispatcherUnhandledException += (e, args) => Process.Start(Assembly.GetEntryAssembly().Location, crashReporterArg);

            app.Startup += (sender, e) => Telemetry.Start(_appSecret, _settingsKey);

            return true;
        }
    }
}
