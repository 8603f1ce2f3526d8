using System;
using System.Linq;
using Devices;

namespace DaldeNor.Extensions
{
	internal static class DeviceRecognitionExtensions
	{
		/// <summary>
		/// Starts a chain of checks on the device.
		/// </summary>
		public static DeviceRecognition Recognize(this Device device)
		{
			return new DeviceRecognition(device, true);
		}
	}

	/// <summary>
	/// A chain of checks on one device. It converts to true only when every check in it holds; once
	/// one fails, the checks after it are not evaluated. Names and IDs are compared ignoring case.
	/// </summary>
	internal sealed class DeviceRecognition
	{
		private readonly Device _device;
		private readonly bool _isRecognized;

		internal DeviceRecognition(Device device, bool isRecognized)
		{
			_device = device;
			_isRecognized = isRecognized;
		}

		public static implicit operator bool(DeviceRecognition recognition)
		{
			return recognition._isRecognized;
		}

		/// <summary>
		/// Enumerated by the PCI bus.
		/// </summary>
		public DeviceRecognition IsPci() => And(device => device.InstanceID.StartsWith(@"PCI\", StringComparison.OrdinalIgnoreCase));

		/// <summary>
		/// A PCI-to-PCI bridge: PCI class code 06, subclass 04.
		/// </summary>
		public DeviceRecognition IsPciBridge() => IsPci().HasHardwareIDWithFragment("CC_0604");

		public DeviceRecognition IsClass(Guid classGuid) => And(device => device.ClassGuid == classGuid);

		public DeviceRecognition IsUsbClass() => IsClass(DeviceClasses.GUID_DEVCLASS_USB);

		public DeviceRecognition IsNetClass() => IsClass(DeviceClasses.GUID_DEVCLASS_NET);

		public DeviceRecognition IsHdcClass() => IsClass(DeviceClasses.GUID_DEVCLASS_HDC);

		public DeviceRecognition IsRemovable() => And(device => device.IsRemovable);

		public DeviceRecognition HasDisplayNameWithFragment(string fragment) => HasDisplayNameWithAnyFragments(fragment);

		public DeviceRecognition HasDisplayNameWithAnyFragments(params string[] fragments) =>
			And(device => device.DisplayName != null && fragments.Any(fragment => Contains(device.DisplayName, fragment)));

		public DeviceRecognition HasHardwareIDWithFragment(string fragment) => HasHardwareIDWithAllFragments(fragment);

		/// <summary>
		/// One hardware ID must hold every fragment.
		/// </summary>
		public DeviceRecognition HasHardwareIDWithAllFragments(params string[] fragments) =>
			And(device => device.HardwareIDs.Any(hardwareID => fragments.All(fragment => Contains(hardwareID, fragment))));

		/// <summary>
		/// A direct child passes the test.
		/// </summary>
		public DeviceRecognition HasChild(Func<Device, bool> test) => And(device => device.HasChildDevice(test));

		/// <summary>
		/// A device anywhere below this one passes the test.
		/// </summary>
		public DeviceRecognition HasDescendent(Func<Device, bool> test) => And(device => device.HasDescendentDevice(test));

		public DeviceRecognition HasDescendentHardwareIDWithAllFragments(params string[] fragments) =>
			HasDescendent(descendent => descendent.Recognize().HasHardwareIDWithAllFragments(fragments));

		/// <summary>
		/// The maker's audio device: a media-class device named after the maker.
		/// </summary>
		public DeviceRecognition HasDescendentIxdefenAudio() =>
			HasDescendent(descendent => descendent.Recognize().IsClass(DeviceClasses.GUID_DEVCLASS_MEDIA).HasDisplayNameWithFragment("IXDEFEN"));

		public DeviceRecognition HasDescendentThunderbolt() => HasDescendent(IsThunderbolt);

		public DeviceRecognition DoesNotHaveDescendentThunderbolt() => And(device => !device.HasDescendentDevice(IsThunderbolt));

		/// <summary>
		/// A USB billboard device whose hardware ID holds every fragment.
		/// </summary>
		public DeviceRecognition HasDescendentBillboardWithAllFragments(params string[] fragments) =>
			HasDescendent(descendent => descendent.Recognize().HasDisplayNameWithFragment("Billboard").HasHardwareIDWithAllFragments(fragments));

		/// <summary>
		/// The disk of a card reader-writer (CRW).
		/// </summary>
		public DeviceRecognition HasDescendentCrwDisk() =>
			HasDescendent(descendent => descendent.Recognize().IsClass(DeviceClasses.GUID_DEVCLASS_DISKDRIVE).HasHardwareIDWithFragment("CRW"));

		private static bool IsThunderbolt(Device device) => device.Recognize().HasDisplayNameWithFragment("Thunderbolt");

		private static bool Contains(string text, string fragment) => text.IndexOf(fragment, StringComparison.OrdinalIgnoreCase) >= 0;

		private DeviceRecognition And(Func<Device, bool> check) => new DeviceRecognition(_device, _isRecognized && check(_device));
	}
}
