/*
 * Registered last, this service lets a startup argument throw a test exception on purpose, so
 * exception handling can be tried.
 */
using System.Linq;
using System.Windows;
using RocketApp;

namespace AppTelemetry
{
    [AppService(Priority = AppServicePriority.Last)]
    public class TestCrashService : IAppService
    {
        public bool Start(Application app)
        {
            app.Startup += (sender, e) =>
            {
                // Arguments are lowercased first, so "/TEST:CRASH" also matches.
                var args = e.Args.Select(arg => arg.ToLower());
                if (args.Contains("/test:crash"))
                {
                    throw new TestException();
                }
            };
            return true;
        }
    }
}
