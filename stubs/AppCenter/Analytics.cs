// Stand-in for the App Center SDK's Analytics: its enabled state and event logs, written to the
// local log folder that AppCenter names.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics
	{
		private static volatile bool _enabled = true;

		public static Task<bool> IsEnabledAsync() => Task.FromResult(_enabled);

		public static Task SetEnabledAsync(bool enabled)
		{
			_enabled = enabled;
			return Task.FromResult(true);
		}

		/// <summary>
		/// Logged only while Analytics is started and enabled.
		/// </summary>
		public static void TrackEvent(string name, IDictionary<string, string> properties = null)
		{
			if (!_enabled || !AppCenter.IsStarted(typeof(Analytics)))
			{
				return;
			}

			AppCenter.WriteLog("event", AppCenter.Field("name", name), AppCenter.Field("properties", properties));
		}
	}
}
