/*
 * No-op event handed out when telemetry is disabled or not started.
 */
namespace AppTelemetry
{
	internal class NullTelemetryEvent : ITelemetryEvent
	{
		public ITelemetryEvent SetProperty(string name, object value) { return this; }
		public void Submit() { }
	}
}
