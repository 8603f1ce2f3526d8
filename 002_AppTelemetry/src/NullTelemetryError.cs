/*
 * No-op error handed out when telemetry is disabled or not started.
 */
namespace AppTelemetry
{
	internal class NullTelemetryError : ITelemetryError
	{
		public ITelemetryError Property(string name, object value) { return this; }
		public void Submit() { }
	}
}
