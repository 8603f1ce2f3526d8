// Stand-in for the platform provider of Caliburn.Micro's WPF package, which is not served here:
// it runs Caliburn.Micro.Core's UI-thread calls on the WPF Dispatcher of the application. The
// program sets it as PlatformProvider.Current before it shows a view model.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
	public class WpfPlatformProvider : IPlatformProvider
	{
		private readonly Dispatcher _dispatcher;

		public WpfPlatformProvider(Dispatcher dispatcher)
		{
			_dispatcher = dispatcher;
		}

		public bool InDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

		public bool PropertyChangeNotificationsOnUIThread => true;

		public void BeginOnUIThread(Action action) => _dispatcher.BeginInvoke(action);

		public Task OnUIThreadAsync(Func<Task> action) => _dispatcher.InvokeAsync(action).Task.Unwrap();

		public void OnUIThread(Action action)
		{
			if (_dispatcher.CheckAccess())
			{
				action();
			}
			else
			{
				_dispatcher.Invoke(action);
			}
		}

		public object GetFirstNonGeneratedView(object view) => view;

		public void ExecuteOnFirstLoad(object view, Action<object> handler)
		{
			if (view is FrameworkElement element && !element.IsLoaded)
			{
				RoutedEventHandler loaded = null;
				loaded = (sender, e) =>
				{
					element.Loaded -= loaded;
					handler(element);
				};
				element.Loaded += loaded;
			}
			else
			{
				handler(view);
			}
		}

		public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
		{
			if (view is FrameworkElement element)
			{
				EventHandler updated = null;
				updated = (sender, e) =>
				{
					element.LayoutUpdated -= updated;
					handler(element);
				};
				element.LayoutUpdated += updated;
			}
		}

		/// <summary>
		/// In this stub dialogResult is ignored and every view that is a Window is closed.
		/// Caliburn.Micro's provider first asks a conductor parent to close the view model, and
		/// otherwise sets DialogResult when one is given.
		/// </summary>
		public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult) =>
			cancellationToken =>
			{
				foreach (var view in views)
				{
					(view as Window)?.Close();
				}

				return Task.FromResult(true);
			};
	}
}
