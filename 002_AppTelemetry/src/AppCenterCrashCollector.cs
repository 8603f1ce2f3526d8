/*
 * Has App Center process every crash report and hold it until the user confirms.
 */
namespace AppTelemetry
{
	using Microsoft.AppCenter.Crashes;

	internal static class AppCenterCrashCollector
	{
		internal static void Start()
		{
			Crashes.ShouldProcessErrorReport = report => true;
			Crashes.ShouldAwaitUserConfirmation = () => true;
		}
	}
}
