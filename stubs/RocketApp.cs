// Stand-in for RocketApp, the maker's application framework: only the service contract that
// AppTelemetry's services implement. The host's part (create the Application, start the services
// in priority order, run) lives in examples/Desktop.
using System;
using System.Windows;

namespace RocketApp
{
	/// <summary>
	/// When a service starts, relative to the others; lower values start first.
	/// </summary>
	public enum AppServicePriority
	{
		BeforeUI,
		Last
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AppServiceAttribute : Attribute
	{
		public AppServicePriority Priority { get; set; }
	}

	/// <summary>
	/// A service of the application. Start returns false when the application must not show its UI.
	/// </summary>
	public interface IAppService
	{
		bool Start(Application app);
	}
}
