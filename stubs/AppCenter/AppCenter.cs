// Stand-in for the App Center SDK's core (Microsoft.AppCenter). The App Center service is gone and
// can't be reached, so "sending" a log writes it as one JSON file into a local folder: the folder
// named by the environment variable APPCENTER_LOG_FOLDER, else <LocalApplicationData>/AppCenter/Logs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		private static readonly object _lock = new object();
		private static readonly HashSet<Type> _startedServices = new HashSet<Type>();
		private static string _appSecret;

		/// <summary>
		/// Starts the given services (typeof(Analytics), typeof(Crashes)); a service started before
		/// stays started.
		/// </summary>
		public static void Start(string appSecret, params Type[] services)
		{
			var newServices = new List<Type>();
			lock (_lock)
			{
				_appSecret = appSecret;
				newServices.AddRange(services.Where(_startedServices.Add));
			}

			if (newServices.Contains(typeof(Crashes.Crashes)))
			{
				Crashes.Crashes.OnStarted();
			}
		}

		internal static bool IsStarted(Type service)
		{
			lock (_lock)
			{
				return _startedServices.Contains(service);
			}
		}

		public static string LogFolder =>
			Environment.GetEnvironmentVariable("APPCENTER_LOG_FOLDER") ??
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AppCenter", "Logs");

		/// <summary>
		/// Writes one log as a JSON object of the given fields into the log folder; returns its path.
		/// </summary>
		internal static string WriteLog(string type, params KeyValuePair<string, object>[] fields)
		{
			var all = new List<KeyValuePair<string, object>>
			{
				Field("type", type),
				Field("timestamp", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture)),
				Field("appSecret", _appSecret)
			};
			all.AddRange(fields);

			Directory.CreateDirectory(LogFolder);
			var path = Path.Combine(LogFolder, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.json");
			File.WriteAllText(path, ToJson(all));
			return path;
		}

		internal static KeyValuePair<string, object> Field(string name, object value) => new KeyValuePair<string, object>(name, value);

		internal static KeyValuePair<string, object>[] ExceptionFields(Exception exception) => new[]
		{
			Field("exceptionType", exception?.GetType().FullName),
			Field("message", exception?.Message),
			Field("stackTrace", exception?.StackTrace)
		};

		private static string ToJson(object value)
		{
			switch (value)
			{
				case null:
					return "null";
				case IEnumerable<KeyValuePair<string, object>> fields:
					return "{" + string.Join(",", fields.Select(f => ToJson(f.Key) + ":" + ToJson(f.Value))) + "}";
				case IDictionary<string, string> properties:
					return ToJson(properties.Select(p => Field(p.Key, p.Value)));
				default:
					var text = new StringBuilder("\"");
					foreach (var ch in value.ToString())
					{
						if (ch == '"' || ch == '\\')
						{
							text.Append('\\').Append(ch);
						}
						else if (ch < ' ')
						{
							text.AppendFormat("\\u{0:x4}", (int)ch);
						}
						else
						{
							text.Append(ch);
						}
					}

					return text.Append('"').ToString();
			}
		}
	}
}
