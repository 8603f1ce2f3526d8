// Stand-in for the maker's Devices library over Windows' device tree (SetupAPI / Configuration
// Manager), which does not exist here. Devices are held in memory: the caller builds the tree as
// Windows would report it, and DeviceTable holds the device interfaces that are present.
using System;
using System.Collections.Generic;

namespace Devices
{
	public class Device
	{
		private readonly List<Device> _children = new List<Device>();

		public Device(string instanceID, Guid classGuid, string displayName, params string[] hardwareIDs)
		{
			InstanceID = instanceID;
			ClassGuid = classGuid;
			DisplayName = displayName;
			HardwareIDs = hardwareIDs;
		}

		public string InstanceID { get; }

		/// <summary>
		/// The device's setup class (one of DeviceClasses).
		/// </summary>
		public Guid ClassGuid { get; }

		public string DisplayName { get; }

		public IReadOnlyList<string> HardwareIDs { get; }

		/// <summary>
		/// Windows' "removable" device capability.
		/// </summary>
		public bool IsRemovable { get; set; }

		public Device Parent { get; private set; }

		public IReadOnlyList<Device> Children => _children;

		public IDictionary<PropertyKey, object> Properties { get; } = new Dictionary<PropertyKey, object>();

		/// <summary>
		/// For a disk, its state; for a volume, the state of the disk it lies on. Null for other
		/// devices. NativeFile answers storage requests from it.
		/// </summary>
		public DiskState Disk { get; set; }

		/// <summary>
		/// For a volume, the drive it is mounted as, such as "E:\".
		/// </summary>
		public string DrivePath { get; set; }

		public Device AddChild(Device child)
		{
			child.Parent = this;
			_children.Add(child);
			return child;
		}

		public override string ToString() => DisplayName ?? InstanceID;
	}

	public class DiskState
	{
		public int DeviceNumber { get; set; }

		public long Size { get; set; }

		public bool IsReadOnly { get; set; }

		public bool HasMedia { get; set; } = true;
	}

	/// <summary>
	/// Windows' device setup classes.
	/// </summary>
	public static class DeviceClasses
	{
		public static readonly Guid GUID_DEVCLASS_USB = new Guid("36fc9e60-c465-11cf-8056-444553540000");
		public static readonly Guid GUID_DEVCLASS_NET = new Guid("4d36e972-e325-11ce-bfc1-08002be10318");
		public static readonly Guid GUID_DEVCLASS_HDC = new Guid("4d36e96a-e325-11ce-bfc1-08002be10318");
		public static readonly Guid GUID_DEVCLASS_SYSTEM = new Guid("4d36e97d-e325-11ce-bfc1-08002be10318");
		public static readonly Guid GUID_DEVCLASS_MEDIA = new Guid("4d36e96c-e325-11ce-bfc1-08002be10318");
		public static readonly Guid GUID_DEVCLASS_DISKDRIVE = new Guid("4d36e967-e325-11ce-bfc1-08002be10318");
	}

	/// <summary>
	/// Windows' device interface classes.
	/// </summary>
	public static class DeviceInterfaceClasses
	{
		public static readonly Guid GUID_DEVINTERFACE_DISK = new Guid("53f56307-b6bf-11d0-94f2-00a0c91efb8b");
		public static readonly Guid GUID_DEVINTERFACE_VOLUME = new Guid("53f5630d-b6bf-11d0-94f2-00a0c91efb8b");
	}

	public struct PropertyKey
	{
		public PropertyKey(Guid formatID, int propertyID)
		{
			FormatID = formatID;
			PropertyID = propertyID;
		}

		public Guid FormatID { get; }

		public int PropertyID { get; }
	}

	public static class PropertyKeys
	{
		/// <summary>
		/// The instance IDs of the devices that go when this one is removed (a string array).
		/// </summary>
		public static readonly PropertyKey DEVPKEY_Device_RemovalRelations = new PropertyKey(new Guid("4340a6c5-93fa-4706-972c-7b648008a5a7"), 5);
	}
}
