/*
 * Collects string properties for one exception and reports it as a handled error through App
 * Center Crashes.
 */
namespace AppTelemetry
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using Microsoft.AppCenter.Crashes;

	internal class AppCenterTelemetryError : ITelemetryError
	{
		/// <summary>
		/// Stays null until the first Property call, in which case Submit passes null properties.
		/// </summary>
		public Dictionary<string, string> _properties;
		private readonly Exception _exception;

		public AppCenterTelemetryError(Exception exception)
		{
			_exception = exception;
		}

		public ITelemetryError Property(string name, object value)
		{
			_properties = _properties ?? new Dictionary<string, string>();
			// A repeated name overwrites the earlier value; a null value throws here.
			_properties[name] = value.ToString();

			return this;
		}

		public void Submit()
		{
			try
			{
				// Failures are logged through Trace rather than thrown to the caller.
				Crashes.TrackError(_exception, _properties);
			}
			catch (Exception e)
			{
				Trace.TraceError("Couldn't submit error: {0}", e.Message);
			}
		}
	}
}
