/*
 * Public entry point for usage events and error reports, gated by a registry setting. Start runs
 * once: it records the settings key, extracts embedded assemblies, syncs the Analytics switch with
 * the registry, starts crash collection and App Center, then replaces the null factories with App
 * Center ones. Event and Error re-read the registry on every call and return no-op objects
 * whenever telemetry is off.
 */
namespace AppTelemetry
{
	using System;
	using System.Diagnostics;
	using System.Threading;
	using Microsoft.Win32;

	public class TestException : Exception { }

	public static class Telemetry
	{
		private static int _startCount;
		private static RegistryKey _settingsKey;

		public static void Start(string appSecret, RegistryKey settingsKey)
		{
			if (Interlocked.CompareExchange(ref _startCount, 1, 0) != 0)
			{
				throw new InvalidOperationException("Already started.");
			}

			try
			{
				_settingsKey = settingsKey;

				EmbeddedAssemblies.Extract();

				UpdateEnabled(settingsKey);

				AppCenterCrashCollector.Start();
				AppCenterTelemetry.Start(appSecret);

				_eventFactory = (name) => new AppCenterTelemetryEvent(name);
				_errorFactory = (exception) => new AppCenterTelemetryError(exception);
			}
			catch (Exception e)
			{
				// The start count is not reset here, so a later Start still throws; if the factory
				// assignments were not reached, Event and Error keep returning no-ops.
				Trace.TraceError("Couldn't start telemetry: " + e.Message);
			}
		}

		private static bool IsEnabledInRegistry(RegistryKey settingsKey)
		{
			if (settingsKey == null)
			{
				return false;
			}

			// A missing value counts as 0, and a value that is not an int counts as disabled: 1
			// enables, while 0 or the string "1" disables.
			var value = settingsKey.GetValue(@"IsEnabled", 0);
			if (!(value is int))
			{
				return false;
			}

			return (int)value != 0;
		}

		private static bool UpdateEnabled(RegistryKey telemetrySettingsKey)
		{
			var enabled = IsEnabledInRegistry(telemetrySettingsKey);

			AppCenterTelemetry.SetEnabled(enabled);

			return enabled;
		}

		/// <summary>
		/// Defaults in effect until Start succeeds.
		/// </summary>
		private static Func<string, ITelemetryEvent> _eventFactory = name => new NullTelemetryEvent();
		private static Func<Exception, ITelemetryError> _errorFactory = exception => new NullTelemetryError();

		public static ITelemetryEvent Event(string name)
		{
			// Re-reads the registry and pushes the result to Analytics on every call, so a changed
			// setting applies to the next event; before Start the key is null, so this returns a
			// no-op.
			if (!UpdateEnabled(_settingsKey))
			{
				return new NullTelemetryEvent();
			}

			return _eventFactory(name);
		}

		public static ITelemetryError Error(Exception exception)
		{
			if (!UpdateEnabled(_settingsKey))
			{
				return new NullTelemetryError();
			}

			return _errorFactory(exception);
		}
	}
}
