/*
 * Collects string properties for one named event and sends it through App Center Analytics.
 */
namespace AppTelemetry
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using Microsoft.AppCenter.Analytics;

	internal class AppCenterTelemetryEvent : ITelemetryEvent
	{
		/// <summary>
		/// Stays null until the first SetProperty call, in which case Submit passes null
		/// properties.
		/// </summary>
		public Dictionary<string, string> _properties;
		private readonly string _name;

		internal AppCenterTelemetryEvent(string name)
		{
			_name = name;
		}

		public ITelemetryEvent SetProperty(string name, object value)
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
				Analytics.TrackEvent(_name, _properties);
			}
			catch (Exception e)
			{
				Trace.TraceError("Couldn't submit event: {0}", e.Message);
			}
		}
	}
}
