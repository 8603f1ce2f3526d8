// Stand-in for the maker's Devices library: device interfaces, their table and their
// notifications, held in memory. The caller adds and removes interfaces in DeviceTable as Windows
// would, and each change is raised to the DeviceInterfaceNotifications of its class.
using System;
using System.Collections.Generic;
using System.Linq;
using OWC.Shell;

namespace Devices
{
	public class DeviceInterface
	{
		public DeviceInterface(Guid interfaceClass, string instanceID, Device device)
		{
			InterfaceClass = interfaceClass;
			InstanceID = instanceID;
			Device = device;
		}

		public Guid InterfaceClass { get; }

		public string InstanceID { get; }

		public Device Device { get; }

		/// <summary>
		/// The path that opens the interface.
		/// </summary>
		public string FilePath => InstanceID;

		public string DisplayName => Device.DisplayName;

		/// <summary>
		/// The present interface with that ID; throws when none is.
		/// </summary>
		public static DeviceInterface FromInstanceID(string instanceID) =>
			DeviceTable.Find(instanceID) ?? throw new ArgumentException("No such device interface: " + instanceID, nameof(instanceID));

		public static IEnumerable<DeviceInterface> GetPresent(Guid interfaceClass) => DeviceTable.Present(interfaceClass);

		public override bool Equals(object obj) => string.Equals((obj as DeviceInterface)?.InstanceID, InstanceID, StringComparison.OrdinalIgnoreCase);

		public override int GetHashCode() => InstanceID.ToUpperInvariant().GetHashCode();

		public override string ToString() => InstanceID;
	}

	public class DeviceInterfaceEventArgs : EventArgs
	{
		public DeviceInterfaceEventArgs(string instanceID)
		{
			InstanceID = instanceID;
		}

		public string InstanceID { get; }
	}

	/// <summary>
	/// Raises the arrival and departure of the interfaces of one class, from its creation until it
	/// is disposed.
	/// </summary>
	public class DeviceInterfaceNotifications : IDisposable
	{
		public DeviceInterfaceNotifications(Guid interfaceClass)
		{
			InterfaceClass = interfaceClass;
			DeviceTable.Subscribe(this);
		}

		public Guid InterfaceClass { get; }

		public event EventHandler<DeviceInterfaceEventArgs> DeviceInterfaceArrived;

		public event EventHandler<DeviceInterfaceEventArgs> DeviceInterfaceDeparted;

		internal void Raise(string instanceID, bool arrived) =>
			(arrived ? DeviceInterfaceArrived : DeviceInterfaceDeparted)?.Invoke(this, new DeviceInterfaceEventArgs(instanceID));

		public void Dispose() => DeviceTable.Unsubscribe(this);
	}

	/// <summary>
	/// The device interfaces present on this stand-in machine.
	/// </summary>
	public static class DeviceTable
	{
		private static readonly object _lock = new object();
		private static readonly Dictionary<string, DeviceInterface> _interfaces = new Dictionary<string, DeviceInterface>(StringComparer.OrdinalIgnoreCase);
		private static readonly List<DeviceInterfaceNotifications> _subscribers = new List<DeviceInterfaceNotifications>();

		public static void Arrive(DeviceInterface deviceInterface)
		{
			lock (_lock)
			{
				_interfaces[deviceInterface.InstanceID] = deviceInterface;
			}

			Notify(deviceInterface, arrived: true);
		}

		public static void Depart(DeviceInterface deviceInterface)
		{
			lock (_lock)
			{
				_interfaces.Remove(deviceInterface.InstanceID);
			}

			Notify(deviceInterface, arrived: false);
		}

		/// <summary>
		/// Inserts or removes the medium of a disk, raising the shell's media notification for each
		/// drive that lies on it.
		/// </summary>
		public static void SetMedia(DiskState disk, bool present)
		{
			disk.HasMedia = present;
			var drives = Snapshot(i => i.Device.Disk == disk && i.Device.DrivePath != null).Select(i => i.Device.DrivePath);
			foreach (var drive in drives.Distinct(StringComparer.OrdinalIgnoreCase))
			{
				DriveNotifications.Raise(drive, present);
			}
		}

		/// <summary>
		/// Removes every interface without notifying anyone, as on a new machine.
		/// </summary>
		public static void Clear()
		{
			lock (_lock)
			{
				_interfaces.Clear();
			}
		}

		internal static DeviceInterface Find(string instanceID)
		{
			lock (_lock)
			{
				return _interfaces.TryGetValue(instanceID, out var found) ? found : null;
			}
		}

		internal static IEnumerable<DeviceInterface> Present(Guid interfaceClass) => Snapshot(i => i.InterfaceClass == interfaceClass);

		/// <summary>
		/// The device that a path opens: an interface's path, or a drive as "E:", "E:\" or "\\.\E:".
		/// </summary>
		internal static Device FindByPath(string path)
		{
			var drive = path.TrimStart('\\', '.', '?').TrimEnd('\\');
			return (Find(path) ?? Snapshot(i => string.Equals(i.Device.DrivePath?.TrimEnd('\\'), drive, StringComparison.OrdinalIgnoreCase)).FirstOrDefault())?.Device;
		}

		internal static void Subscribe(DeviceInterfaceNotifications notifications)
		{
			lock (_lock)
			{
				_subscribers.Add(notifications);
			}
		}

		internal static void Unsubscribe(DeviceInterfaceNotifications notifications)
		{
			lock (_lock)
			{
				_subscribers.Remove(notifications);
			}
		}

		private static List<DeviceInterface> Snapshot(Func<DeviceInterface, bool> predicate)
		{
			lock (_lock)
			{
				return _interfaces.Values.Where(predicate).ToList();
			}
		}

		private static void Notify(DeviceInterface deviceInterface, bool arrived)
		{
			List<DeviceInterfaceNotifications> subscribers;
			lock (_lock)
			{
				subscribers = _subscribers.Where(s => s.InterfaceClass == deviceInterface.InterfaceClass).ToList();
			}

			subscribers.ForEach(s => s.Raise(deviceInterface.InstanceID, arrived));
		}
	}
}
