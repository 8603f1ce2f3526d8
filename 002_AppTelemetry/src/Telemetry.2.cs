/*
 * Declares two fluent interfaces, one for telemetry events and one for errors, each adding named
 * properties through chainable calls before Submit.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;


namespace AppTelemetry
{
    public interface ITelemetryEvent
    {
        ITelemetryEvent SetProperty(string name, object value);

        void Submit();
    }


    public interface ITelemetryError
    {
        ITelemetryError Property(string name, object value);

        void Submit();
    }
}
