/*
 * Starts App Center with Analytics and Crashes, keeps the Analytics enabled switch in line with a
 * requested value, and can relaunch the entry executable with a /crashReporter argument, logging a
 * launch failure instead of throwing.
 */
namespace AppTelemetry
{
	using System;
	using System.Diagnostics;
	using System.Reflection;
	using Microsoft.AppCenter;
	using Microsoft.AppCenter.Analytics;
	using Microsoft.AppCenter.Crashes;

	internal static class AppCenterTelemetry
	{
		public static void SetEnabled(bool enabled)
		{
			// Blocks on the async calls and writes only when the state differs, so repeated calls
			// with an unchanged value skip SetEnabledAsync.
			var currentlyEnabled = Analytics.IsEnabledAsync().Result;
			if (enabled != currentlyEnabled)
			{
				Analytics.SetEnabledAsync(enabled).Wait();
			}
		}

		internal static void Start(string appSecret)
		{
			AppCenter.Start(appSecret, typeof(Analytics), typeof(Crashes));
		}

		private static void StartCrashReporter()
		{
			try
			{
				var executable = Assembly.GetEntryAssembly().Location;
				var arguments = "/crashReporter";

				Process.Start(executable, arguments);
			}
			catch (Exception e)
			{
				Trace.TraceError("Couldn't start crash reporter: " + e.Message);
			}
		}
	}
}
