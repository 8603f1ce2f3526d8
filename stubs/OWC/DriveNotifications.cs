// Stand-in for OWC.Shell's drive notifications, which Windows' shell raises when a medium is
// inserted into or removed from a drive. Here DeviceTable.SetMedia raises them, once started.
using System;
using System.Collections.Generic;
using System.Linq;

namespace OWC.Shell
{
	public class DriveNotificationEventArgs : EventArgs
	{
		public DriveNotificationEventArgs(string path)
		{
			Path = path;
		}

		/// <summary>
		/// The drive, such as "E:\".
		/// </summary>
		public string Path { get; }
	}

	public class DriveNotifications : IDisposable
	{
		private static readonly List<DriveNotifications> _started = new List<DriveNotifications>();

		public event EventHandler<DriveNotificationEventArgs> MediaInserted;

		public event EventHandler<DriveNotificationEventArgs> MediaRemoved;

		public void Start()
		{
			lock (_started)
			{
				_started.Add(this);
			}
		}

		public void Dispose()
		{
			lock (_started)
			{
				_started.Remove(this);
			}
		}

		internal static void Raise(string path, bool inserted)
		{
			List<DriveNotifications> started;
			lock (_started)
			{
				started = _started.ToList();
			}

			foreach (var notifications in started)
			{
				(inserted ? notifications.MediaInserted : notifications.MediaRemoved)?.Invoke(notifications, new DriveNotificationEventArgs(path));
			}
		}
	}
}
