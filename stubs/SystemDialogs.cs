// Stand-in for SystemDialogs, a wrapper of the Windows task dialog, which does not exist here. The
// dialog is not drawn: Show writes each page to the trace and answers it as a user who takes its
// default button would; a page with a progress bar, or one whose click was cancelled, stays until
// another page is navigated to. Show returns the button that closed the last page.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SystemDialogs
{
	public enum TaskDialogButtonID
	{
		OK = 1,
		Cancel = 2,
		Yes = 6,
		No = 7,
		Close = 8
	}

	[Flags]
	public enum TaskDialogCommonButtons
	{
		None = 0,
		Cancel = 8,
		Close = 32
	}

	public enum TaskDialogCommonIcon
	{
		None,
		Exclamation,
		Error,
		Information
	}

	public enum TaskDialogProgressBarStyle
	{
		None,
		Marquee
	}

	public class TaskDialogButtonClickedEventArgs : EventArgs
	{
		public TaskDialogButtonID ButtonID { get; internal set; }

		public bool Cancelled { get; set; }
	}

	public class TaskDialogHyperlinkClickedEventArgs : EventArgs
	{
		public string Url { get; internal set; }
	}

	public class TaskDialogResult
	{
		public TaskDialogButtonID ButtonResult { get; internal set; }
	}

	public class TaskDialog
	{
		private readonly List<TaskDialogButtonID> _customButtons = new List<TaskDialogButtonID>();

		public bool CanBeCancelled { get; set; }
		public bool CanBeMinimized { get; set; }
		public string WindowTitle { get; set; }
		public string MainInstruction { get; set; }
		public string Content { get; set; }
		public bool ContentSupportsHyperlinks { get; set; }
		public TaskDialogCommonIcon MainIcon { get; set; }
		public TaskDialogCommonButtons CommonButtons { get; set; }
		public TaskDialogButtonID? DefaultButtonID { get; set; }
		public TaskDialogProgressBarStyle ProgressBarStyle { get; set; }

		public event EventHandler Created;
		public event EventHandler DialogConstructed;
		public event EventHandler<TaskDialogButtonClickedEventArgs> ButtonClicked;
		public event EventHandler<TaskDialogHyperlinkClickedEventArgs> HyperlinkClicked;

		public void AddCustomButton(string text, TaskDialogButtonID buttonID) => _customButtons.Add(buttonID);

		public TaskDialogResult Show()
		{
			var window = new TaskDialogWindow();
			Created?.Invoke(window, EventArgs.Empty);
			return window.Run(this);
		}

		internal void Construct(TaskDialogWindow window)
		{
			Trace.TraceInformation("{0}: {1}\n{2}", WindowTitle, MainInstruction, Content);
			DialogConstructed?.Invoke(window, EventArgs.Empty);
		}

		/// <summary>
		/// The default button, else the first custom one, else the first common one; null for a
		/// page that waits.
		/// </summary>
		internal TaskDialogButtonID? UserChoice =>
			ProgressBarStyle != TaskDialogProgressBarStyle.None ? null
			: DefaultButtonID ?? _customButtons.Cast<TaskDialogButtonID?>().FirstOrDefault()
			?? (CommonButtons.HasFlag(TaskDialogCommonButtons.Close) ? TaskDialogButtonID.Close : TaskDialogButtonID.Cancel);

		internal bool Click(TaskDialogWindow window, TaskDialogButtonID button)
		{
			var args = new TaskDialogButtonClickedEventArgs { ButtonID = button };
			ButtonClicked?.Invoke(window, args);
			return !args.Cancelled;
		}
	}

	public class TaskDialogWindow
	{
		private readonly BlockingCollection<TaskDialog> _navigatedPages = new BlockingCollection<TaskDialog>();

		public void NavigatePage(TaskDialog page) => _navigatedPages.Add(page);

		public void SetProgressBarMarquee(bool isOn, int animationSpeed)
		{
		}

		internal TaskDialogResult Run(TaskDialog page)
		{
			while (true)
			{
				page.Construct(this);
				var choice = page.UserChoice;
				if (choice != null && page.Click(this, choice.Value))
				{
					return new TaskDialogResult { ButtonResult = choice.Value };
				}

				page = _navigatedPages.Take();
			}
		}
	}
}
