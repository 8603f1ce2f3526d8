/*
 * Terminal error page that shows a title and an exception's message. An AggregateException from a
 * faulted task is unwrapped when it holds a single inner exception, so the underlying message
 * appears. On arrival the page hides Back, Next and Finish, leaving Cancel, relabelled as the
 * close command, as the only way out.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Caliburn.Micro;
using TeltaLix;
using Wizard;

namespace BrataVia.WizardPages.ViewModels
{
	internal class ErrorViewModel : IPage
	{
		public ErrorViewModel(string title, Exception exception)
		{
			exception = Unwrap(exception);
			Title = title;
			Content = exception.Message;
		}

		private Exception Unwrap(Exception exception)
		{
			// With two or more inner exceptions the aggregate itself is kept and its own message
			// shown.
			if (exception is AggregateException aggregateException &&
			    aggregateException.InnerExceptions.Count == 1)
			{
				return aggregateException.InnerExceptions.First();
			}

			return exception;
		}

		public ImageSource Icon => Images.StatusError();

		public string Title { get; }

		public string Content { get; }

		public void OnNavigatedTo(INavigationContext navigationContext)
		{
			navigationContext.Elements.Back.State = NavigationElementState.Hidden;
			navigationContext.Elements.Next.State = NavigationElementState.Hidden;
			navigationContext.Elements.Finish.State = NavigationElementState.Hidden;
			navigationContext.Elements.Cancel.State = NavigationElementState.Enabled;
			navigationContext.Elements.Cancel.Text = Properties.Resources.CloseCommand;
		}
	}
}
