// Stand-in for the App Center SDK's Crashes. Once started, an unhandled exception is stored as a
// pending report in <log folder>/Pending. At a later start each pending report goes through
// ShouldProcessErrorReport, ShouldAwaitUserConfirmation (true: wait for NotifyUserConfirmation),
// GetErrorAttachments and SendingErrorReport; "sending" writes it to the log folder, then
// SentErrorReport or FailedToSendErrorReport is raised.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Crashes
{
	/// <summary>
	/// App Center's enum also has AlwaysSend; this stub's has only DontSend and Send.
	/// </summary>
	public enum UserConfirmation
	{
		DontSend,
		Send
	}

	/// <summary>
	/// App Center's ErrorReport exposes details such as its Id and exception; this stub's report
	/// has no public members, only its file path.
	/// </summary>
	public class ErrorReport
	{
		internal ErrorReport(string path)
		{
			Path = path;
		}

		internal string Path { get; }
	}

	public class ErrorAttachmentLog
	{
	}

	public class SendingErrorReportEventArgs : EventArgs
	{
		public ErrorReport Report { get; internal set; }
	}

	public class SentErrorReportEventArgs : EventArgs
	{
		public ErrorReport Report { get; internal set; }
	}

	public class FailedToSendErrorReportEventArgs : EventArgs
	{
		public ErrorReport Report { get; internal set; }

		public object Exception { get; internal set; }
	}

	public static class Crashes
	{
		private static TaskCompletionSource<UserConfirmation> _confirmation = new TaskCompletionSource<UserConfirmation>();

		public static Func<ErrorReport, bool> ShouldProcessErrorReport { get; set; }

		public static Func<bool> ShouldAwaitUserConfirmation { get; set; }

		public static Func<ErrorReport, IEnumerable<ErrorAttachmentLog>> GetErrorAttachments { get; set; }

		public static event EventHandler<SendingErrorReportEventArgs> SendingErrorReport;

		public static event EventHandler<SentErrorReportEventArgs> SentErrorReport;

		public static event EventHandler<FailedToSendErrorReportEventArgs> FailedToSendErrorReport;

		private static string PendingFolder => Path.Combine(AppCenter.LogFolder, "Pending");

		public static void NotifyUserConfirmation(UserConfirmation confirmation) => _confirmation.TrySetResult(confirmation);

		/// <summary>
		/// Logged as a handled error while Crashes is started.
		/// </summary>
		public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
		{
			if (!AppCenter.IsStarted(typeof(Crashes)))
			{
				return;
			}

			AppCenter.WriteLog("handledError",
				AppCenter.ExceptionFields(exception).Concat(new[] { AppCenter.Field("properties", properties) }).ToArray());
		}

		internal static void OnStarted()
		{
			AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
			{
				var pending = Directory.CreateDirectory(PendingFolder).FullName;
				var log = AppCenter.WriteLog("managedError", AppCenter.ExceptionFields(e.ExceptionObject as Exception));
				File.Move(log, System.IO.Path.Combine(pending, System.IO.Path.GetFileName(log)));
			};

			Task.Run(ProcessPendingReports);
		}

		private static async Task ProcessPendingReports()
		{
			if (!Directory.Exists(PendingFolder))
			{
				return;
			}

			var reports = Directory.GetFiles(PendingFolder, "*.json").Select(path => new ErrorReport(path)).ToList();
			foreach (var report in reports.Where(r => ShouldProcessErrorReport?.Invoke(r) == false).ToList())
			{
				File.Delete(report.Path);
				reports.Remove(report);
			}

			if (reports.Count == 0)
			{
				return;
			}

			if (ShouldAwaitUserConfirmation?.Invoke() == true && await _confirmation.Task != UserConfirmation.Send)
			{
				reports.ForEach(report => File.Delete(report.Path));
				return;
			}

			foreach (var report in reports)
			{
				// The returned attachments are discarded here, whereas App Center sends them with
				// the report.
				GetErrorAttachments?.Invoke(report);
				SendingErrorReport?.Invoke(null, new SendingErrorReportEventArgs { Report = report });
				try
				{
					File.Move(report.Path, System.IO.Path.Combine(AppCenter.LogFolder, System.IO.Path.GetFileName(report.Path)));
					SentErrorReport?.Invoke(null, new SentErrorReportEventArgs { Report = report });
				}
				catch (Exception e)
				{
					FailedToSendErrorReport?.Invoke(null, new FailedToSendErrorReportEventArgs { Report = report, Exception = e });
				}
			}
		}
	}
}
