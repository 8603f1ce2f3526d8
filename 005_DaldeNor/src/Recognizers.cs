/*
 * Builds static device recognizers and groups them into dock and enclosure lists. Each recognizer
 * pairs a predicate over a Device with a designation and designer label. Most predicates run a
 * fluent Recognize() chain on the device that tests its class, PCI or USB kind, display name and
 * hardware-ID fragments. Many chains also test the hardware IDs of descendants, so a match depends
 * on the device's subtree and not on the device alone. AllDocks and AllEnclosures expose the
 * recognizers as sequences.
 */
using Devices;
using DaldeNor.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace DaldeNor
{
	/// <summary>
	/// See https://msdn.microsoft.com/en-us/library/ff552344
	/// </summary>
	public sealed class Recognizers
	{
		#region USB Recognizers (USBSTOR)

		/// <summary>
		/// IXDEFEN Caddy, which contains an Intel DSL3510.
		/// </summary>
		public static readonly IDeviceRecognizer GenericUsbDock =
			new DeviceRecognizer(device =>
			{
				// Thunder3 USB Dock
				if (device.Recognize()
						.IsPci()
						.HasDisplayNameWithFragment("Upstream")
						.HasDescendent(descendent =>
							descendent.Recognize()
							.IsClass(DeviceClasses.GUID_DEVCLASS_USB)
							.HasHardwareIDWithAllFragments("VEN_8086", "DEV_15D4")
							.HasDescendent(usbDescendent =>
								usbDescendent.Recognize()
									.IsClass(DeviceClasses.GUID_DEVCLASS_NET)
									.HasHardwareIDWithAllFragments("VID_0BDA", "PID_8153")
								)))
				{
					// This branch nests two levels of descendant tests: the USB-class descendant
					// must itself have a net-class descendant with the given fragments.
					return true;
				}

				// IXDEFEN Aero Pro / Jupiter 10 Gigabit Ethernet
				if (device.Recognize()
					.IsUsbClass()
					.IsRemovable()
					.HasHardwareIDWithAllFragments("VID_2109", "PID_0813")
					.HasDescendent(descendent => 
						descendent.Recognize().IsNetClass().HasHardwareIDWithAllFragments("VID_0BDA", "PID_8153")
						))
				{
					// Every branch returns true, so a match in any one branch recognizes the
					// device, and the order of branches changes only how much work is done, not
					// the result.
					return true;
				}

				// Usbc IXDEFEN Dock/Thunderbolt3 Dock USB Device
				if (device.Recognize()
						.IsUsbClass()
						.IsRemovable()
						.HasDescendentIxdefenAudio()
						.DoesNotHaveDescendentThunderbolt())
				{
					// DoesNotHaveDescendentThunderbolt separates this branch from
					// GenericThunderbolt3Dock, which needs the same audio descendant plus a
					// Thunderbolt descendant.
					return true;
				}

				// Usb3.1 IXDEFEN Dock USB Device
				if (device.Recognize()
					.IsPci()
					.HasDisplayNameWithFragment("Bridge")
					.HasHardwareIDWithAllFragments("VEN_8086", "DEV_15D3")
					.HasDescendent(descendent => descendent.Recognize().IsUsbClass().HasHardwareIDWithAllFragments("VEN_8086", "DEV_15D4")))
				{
					// The device is tested here as a PCI bridge, but the descendant carrying the
					// second device fragment must be USB class.
					return true;
				}

				// Tb3 IXDEFEN Thunderbolt 3 Dock Element USB Device
				if (device.Recognize()
					.IsClass(DeviceClasses.GUID_DEVCLASS_USB)
					.HasHardwareIDWithAllFragments("VID_2109", "PID_2812")
					.HasDescendentBillboardWithAllFragments("VID_10C4", "PID_F505"))
				{
					return true;
				}

				// USB 2.0 IXDEFEN Dock
				if (device.Recognize()
					.IsClass(DeviceClasses.GUID_DEVCLASS_USB)
					.HasHardwareIDWithAllFragments("VID_2109", "PID_0812")
					.HasDescendent(descendent => descendent.Recognize().IsNetClass().HasHardwareIDWithAllFragments("VID_0BDA", "PID_8153")))
				{
					return true;
				}

				// USB 3.1 Thunderbolt 3 Dock I/O Module USB Device
				if (device.Recognize()
					.IsClass(DeviceClasses.GUID_DEVCLASS_USB)
					.HasHardwareIDWithAllFragments("VID_2109", "PID_2813"))
				{
					// Nothing beyond class and the two ID fragments is checked, so any USB-class
					// device carrying both fragments matches, with no test of its descendants.
					return true;
				}

				// IXDEFEN Dock 3
				if (device.Recognize()
					.IsClass(DeviceClasses.GUID_DEVCLASS_USB)
					.HasHardwareIDWithAllFragments("VEN_8086", "DEV_15D4")
					.HasDescendentCrwDisk())
				{
					return true;
				}

				// Usb3.1 IXDEFEN Dock
				if (device.Recognize()
					.IsClass(DeviceClasses.GUID_DEVCLASS_USB)
					.HasHardwareIDWithAllFragments("VEN_8086", "DEV_15DB")
					.HasDescendentCrwDisk())
				{
					// This differs from the previous branch only in the device fragment; both
					// require a CrwDisk descendant.
					return true;
				}

				// Tb3 IXDEFEN Dock
				if (device.Recognize()
					.IsPci()
					.HasDisplayNameWithFragment("Bridge")
					.HasHardwareIDWithAllFragments("VEN_8086", "DEV_15DA")
					.HasChild(child => child.Recognize().IsUsbClass().HasHardwareIDWithAllFragments("VEN_8086", "DEV_15DB")))
				{
					// This is the only branch that uses HasChild rather than HasDescendent.
					return true;
				}

				// Welbefen Usb3.1 Flashback
				if (device.Recognize()
					.IsUsbClass()
					.HasHardwareIDWithAllFragments("VID_1E91", "PID_A4B5"))
				{
					// A single vendor and product fragment pair, with no class-specific or
					// descendant test.
					return true;
				}

				// Welbefen Thunder3 Quad HDD Station
				if (device.Recognize()
					.IsPci()
					.HasDisplayNameWithAnyFragments("Upstream")
					.HasHardwareIDWithAllFragments("VEN_8086", "DEV_15C0")
					.HasDescendent(descendent => descendent.Recognize().HasHardwareIDWithAllFragments("VEN_8086", "DEV_15C1")))
				{
					// HasDisplayNameWithAnyFragments is given one fragment here, while other
					// branches use HasDisplayNameWithFragment for the same kind of test.
					return true;
				}

				// Secret dock
				if (device.Recognize()
						.IsUsbClass()
						.IsRemovable()
						.HasDescendentBillboardWithAllFragments("VID_10C4", "PID_F505"))
				{
					// The device's own hardware IDs are not tested; it is recognized from its
					// class, its removable flag and a billboard descendant alone.
					return true;
				}

				// Reached only when no branch above matched.
				return false;
			}, designation: "USB Dock", designer: "IXDEFEN");

		#endregion

		/// <summary>
		/// Thunder3 Thunderbolt Dock.
		/// </summary>
		public static readonly IDeviceRecognizer WelbefenThunder3Dock =
			new DeviceRecognizer(device =>
			{
				// The two HasDescendent tests are separate calls, so different descendants may
				// satisfy them.
				if (device.Recognize()
					.IsPci()
					.HasDisplayNameWithFragment("Upstream")
					.HasHardwareIDWithAllFragments("VEN_8086", "DEV_1578")
					.HasDescendent(descendent => descendent.Recognize().IsHdcClass().HasHardwareIDWithAllFragments("VEN_1B21", "DEV_0622"))
					.HasDescendent(descendent => descendent.Recognize().IsUsbClass().HasHardwareIDWithAllFragments("VEN_1B73", "DEV_1100")))
				{
					return true;
				}

				return false;
			}, designation: "Thunder3 Dock", designer: "WelbeFen");

		/// <summary>
		/// Thunder3 Quad Station 12TB - Raid Set.
		/// </summary>
		public static readonly IDeviceRecognizer WelbefenThunder3RaidStation =
			new DeviceRecognizer(device =>
			{
				// This and IxdefenMercuryEliteProDock differ only in the SUBSYS fragment of the
				// third descendant, so that fragment alone decides which label applies.
				if (device.Recognize()
					.IsPciBridge()
					.HasDescendentHardwareIDWithAllFragments("VEN_8086", "DEV_15D9")
					.HasDescendentHardwareIDWithAllFragments("VEN_1B21", "DEV_0625", "SUBSYS_10601B21")
					.HasDescendentHardwareIDWithAllFragments("VEN_1B73", "DEV_1100", "SUBSYS_11031CF0"))
				{
					return true;
				}

				return false;
			}, designation: "Thunder3 RAID Station", designer: "WelbeFen");

		public static readonly IDeviceRecognizer IxdefenMercuryEliteProDock =
			new DeviceRecognizer(device =>
			{
				// Each HasDescendentHardwareIDWithAllFragments call is its own test, so the three
				// fragment sets may be met by three different descendants.
				if (device.Recognize()
					.IsPciBridge()
					.HasDescendentHardwareIDWithAllFragments("VEN_8086", "DEV_15D9")
					.HasDescendentHardwareIDWithAllFragments("VEN_1B21", "DEV_0625", "SUBSYS_10601B21")
					.HasDescendentHardwareIDWithAllFragments("VEN_1B73", "DEV_1100", "SUBSYS_DE261C7A"))
				{
					return true;
				}

				return false;
			}, designation: "Mercury Elite Pro Dock", designer: "IXDEFEN");

		/// <summary>
		/// The Thunderbolt3 chassi has an Apple T2 Security chip.
		/// See Device Manager.
		/// </summary>
		public static readonly IDeviceRecognizer GenericThunderbolt3Dock =
			new DeviceRecognizer(device =>
			{
				if (device.Recognize()
					.IsPci()
					.HasDisplayNameWithAnyFragments("Upstream", "Bridge")
					.HasDescendentIxdefenAudio()
					.HasDescendentThunderbolt())
				{
					return true;
				}

				return false;
			}, designation: "Thunderbolt Dock", designer: "IXDEFEN");

		/// <summary>
		/// IXDEFEN Travel Dock 2.
		/// </summary>
		public static readonly IDeviceRecognizer IxdefenTravelDock2 =
			new DeviceRecognizer(device =>
			{
				// Only the hardware ID is tested, with no class or removable check.
				if (device.Recognize().HasHardwareIDWithAllFragments("VID_1E91", "PID_A4AF"))
					return true;

				return false;
			}, designation: "Travel Dock 2", designer: "IXDEFEN");

		public static readonly IDeviceRecognizer SoftRAIDVirtualDisk =
			new DeviceRecognizer(device =>
			{
				// Matches on one fragment alone.
				if (device.Recognize().HasHardwareIDWithFragment("SoftRAID"))
					return true;

				return false;
			}, designation: "SoftRAID set", designer: "IXDEFEN");

		/// <summary>
		/// Thunder Blade.
		/// </summary>
		public static readonly IDeviceRecognizer ThunderBladeEnclosure =
			new IxdefenDevice(device =>
			{
				// The leading ampersand and the EndsWith test make the suffix match only as the
				// final segment: an ID ending in "&SUBSYS_000A1C7A" matches, but the same ID
				// followed by "&REV_01" does not.
				string hardwareIDsSuffix = @"&SUBSYS_000A1C7A";
				// The second test rejects a device whose parent also carries the suffix, so in a
				// chain where parent and child both end with it, the parent can match and the
				// child cannot.
				return device.HardwareIDs.Any(hardwareID => hardwareID.EndsWith(hardwareIDsSuffix)) &&
					!device.Parent.HardwareIDs.Any(hardwareID => hardwareID.EndsWith(hardwareIDsSuffix));
			},
			"ThunderBlade",
			"IXDEFEN",
			"/Resources/ThunderBladeIcon256.png");

		/// <summary>
		/// A new one-element array is built on each access.
		/// </summary>
		public static IEnumerable<IDeviceRecognizer> AllEnclosures { get { return new[] { ThunderBladeEnclosure }; } }

		public static IEnumerable<IDeviceRecognizer> AllDocks
		{
			get
			{
				// The dock list is rebuilt on each access and lists six recognizers.
				return new[]
				{
					GenericUsbDock,
					GenericThunderbolt3Dock,
					 IxdefenTravelDock2,
					WelbefenThunder3Dock,
					WelbefenThunder3RaidStation,
					IxdefenMercuryEliteProDock
				};
			}
		}
	}
}
