/*
 * Asks the user whether to send a crash report that App Center held from an earlier crash, sends
 * it if they agree, and completes the returned task with their choice. Start registers the Crashes
 * callbacks and starts App Center. When a held report asks for confirmation, StartTaskDialog
 * queues a consent dialog on the captured dispatcher. Choosing Send moves that same window to a
 * progress page and then to a success or failure page, driven by the Crashes send events. If no
 * confirmation is requested within 30 seconds, the dispatcher is shut down.
 */
namespace AppTelemetry
{
	using System;
	using System.Reflection;
	using System.Threading.Tasks;
	using System.Windows.Threading;
	using Microsoft.AppCenter;
	using Microsoft.AppCenter.Crashes;
	using SystemDialogs;

	internal static class AppCenterCrashReporter
	{
		private static readonly string _assemblyName = Assembly.GetEntryAssembly().GetName().Name;
		private static readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
		private static TaskDialog _taskDialog;
		/// <summary>
		/// Captured when the class is first touched, so Start must run on the thread whose
		/// dispatcher should show the dialog.
		/// </summary>
		private static readonly Dispatcher _mainThreadDispatcher = Dispatcher.CurrentDispatcher;
		/// <summary>
		/// Set by the Created event; the page methods navigate through it, so they rely on the
		/// dialog already having been created.
		/// </summary>
		private static TaskDialogWindow _taskDialogWindow;
		/// <summary>
		/// Read after Show returns; it stays false when Don't Send closes the dialog.
		/// </summary>
		private static bool _sendChosen;

		internal static Task<bool> Start(string appSecret)
		{
			var abandonTimer = new DispatcherTimer
			{
				Interval = TimeSpan.FromSeconds(30)
			};

			// Fires only if ShouldAwaitUserConfirmation has not stopped the timer first, that is,
			// when no held report arrived within 30 seconds.
			abandonTimer.Tick += (sender, e) =>
			{
				abandonTimer.Stop();
				_mainThreadDispatcher.InvokeShutdown();
			};

			abandonTimer.Start();

			Crashes.ShouldProcessErrorReport = report => true;

			Crashes.ShouldAwaitUserConfirmation = () =>
			{
				// Stopping the timer here keeps the dispatcher alive while the user decides.
				abandonTimer.Stop();
				StartTaskDialog();
				// Returning true holds the report until NotifyUserConfirmation is called from the
				// progress page, or on Don't Send.
				return true;
			};

			Crashes.SendingErrorReport += (e, args) =>
			{
				return;
			};

			Crashes.FailedToSendErrorReport += (e, args) =>
			{
				ShowSendFailedPage(args.Exception as Exception);
			};

			Crashes.SentErrorReport += (e, args) =>
			{
				ShowSendSucceededPage();
			};

			// No attachments are added to reports.
			Crashes.GetErrorAttachments = (errorReport) =>
			{
				return new ErrorAttachmentLog[0];
			};

			AppCenter.Start(appSecret, typeof(Crashes));

			return _taskCompletionSource.Task;
		}

		private static void StartTaskDialog()
		{
			_taskDialog = new TaskDialog
			{
				CanBeCancelled = false,
				CanBeMinimized = false,
				Content = $"Do you want to help improve {_assemblyName} by sending anonymous information about this error to IXDEFEN?\n\nThis information will be used only to improve IXDEFEN products, and will not be shared or sold.",
				DefaultButtonID = TaskDialogButtonID.Yes,
				MainIcon = TaskDialogCommonIcon.Exclamation,
				MainInstruction = $"{_assemblyName} stopped unexpectedly",
				WindowTitle = _assemblyName
			};

			_taskDialog.AddCustomButton("Send Information", TaskDialogButtonID.Yes);
			_taskDialog.AddCustomButton("Don't Send", TaskDialogButtonID.No);

			_taskDialog.Created += (sender, e) =>
			{
				_taskDialogWindow = (TaskDialogWindow)sender;
			};

			_taskDialog.ButtonClicked += (sender, e) =>
			{
				if (e.ButtonID == TaskDialogButtonID.Yes)
				{
					// Cancelling the click keeps the window open so it can navigate to the
					// progress page instead of closing.
					e.Cancelled = true;
					_sendChosen = true;

					ShowProgressPage();
				}
				else if (e.ButtonID == TaskDialogButtonID.No)
				{
					// The held report is dropped, so it is not offered again at the next start.
					Crashes.NotifyUserConfirmation(UserConfirmation.DontSend);
				}
			};

			// Queued rather than shown inline, so the callback returns true to App Center without
			// waiting on the modal dialog.
			_mainThreadDispatcher.BeginInvoke(new Action(() =>
			{
				_taskDialog.Show();
				// Show returns only when the last page is closed, which after Send is the Close
				// button of the success or failure page, so the result is the user's choice.
				_taskCompletionSource.SetResult(_sendChosen);
			}));
		}

		private static void ShowSendFailedPage(Exception exception)
		{
			var assemblyName = Assembly.GetEntryAssembly().GetName().Name;
			var page = new TaskDialog
			{
				CanBeCancelled = true,
				CanBeMinimized = false,
				CommonButtons = TaskDialogCommonButtons.Close,
				Content = exception?.Message,
				MainIcon = TaskDialogCommonIcon.Error,
				MainInstruction = "Couldn't send error information",
				WindowTitle = assemblyName
			};

			// Replaces the current page in the existing window; Show returns only after this
			// page's Close is pressed.
			_taskDialogWindow.NavigatePage(page);
		}

		private static void ShowSendSucceededPage()
		{
			var assemblyName = Assembly.GetEntryAssembly().GetName().Name;
			var page = new TaskDialog
			{
				CanBeCancelled = true,
				CanBeMinimized = false,
				CommonButtons = TaskDialogCommonButtons.Close,
				Content = @"If this problem persists, please contact <a href=""https://go.ixdefen.example/support"">IXDEFEN Suppport</a>.",
				ContentSupportsHyperlinks = true,
				MainIcon = TaskDialogCommonIcon.Information,
				MainInstruction = $"Thanks for helping improve {assemblyName}",
				WindowTitle = assemblyName
			};

			page.HyperlinkClicked += (sender, e) =>
			{
				try
				{
					// Opening the link is best effort: any failure is swallowed and the page stays
					// open.
					System.Diagnostics.Process.Start(e.Url);
				}
				catch
				{
				}
			};

			_taskDialogWindow.NavigatePage(page);
		}

		private static void ShowProgressPage()
		{
			var assemblyName = Assembly.GetEntryAssembly().GetName().Name;
			var page = new TaskDialog
			{
				CanBeCancelled = false,
				CanBeMinimized = false,
				CommonButtons = TaskDialogCommonButtons.Cancel,
				Content = @"Please wait...",
				ProgressBarStyle = TaskDialogProgressBarStyle.Marquee,
				MainIcon = TaskDialogCommonIcon.Exclamation,
				MainInstruction = "Sending error information",
				WindowTitle = assemblyName
			};

			// Confirming Send only after the page exists means the send starts once there is a
			// progress page for the sent or failed handlers to replace.
			page.DialogConstructed += (sender, e) =>
			{
				// Set a marquee progress bar with a speed of 15ms between updates.
				_taskDialogWindow.SetProgressBarMarquee(true, 15);

				Crashes.NotifyUserConfirmation(UserConfirmation.Send);
			};

			_taskDialogWindow.NavigatePage(page);
		}
	}
}
