/*
 * Builds small device trees by hand and checks which entries of Recognizers accept which node. Dev
 * and the local helpers vary one trait at a time, such as a product ID, the removable flag, a
 * subsystem, the device class or how deep a child sits, so each pair of a passing and a failing
 * tree pins down one condition of a recognizer. The tests only ask about the node passed to
 * IsRecognized, but the expected answers depend on that node's children, deeper descendants or
 * place in the tree, so each tree must be wired with AddChild exactly as the hardware would
 * appear.
 */
using System;
using System.Linq;
using Devices;
using Xunit;

namespace DaldeNor.Tests
{
    public class RecognizersTests
    {
        private static readonly Guid Usb = DeviceClasses.GUID_DEVCLASS_USB;
        private static readonly Guid Net = DeviceClasses.GUID_DEVCLASS_NET;
        private static readonly Guid Media = DeviceClasses.GUID_DEVCLASS_MEDIA;
        private static readonly Guid SystemClass = DeviceClasses.GUID_DEVCLASS_SYSTEM;

        /// <summary>
        /// Creates the node, then attaches the children in argument order, so nested Dev calls
        /// build a whole tree from the leaves up and return its top node.
        /// </summary>
        private static Device Dev(string instanceID, Guid classGuid, string displayName, string hardwareID, params Device[] children)
        {
            var device = new Device(instanceID, classGuid, displayName, hardwareID);
            foreach (var child in children)
            {
                device.AddChild(child);
            }

            return device;
        }

        /// <summary>
        /// Returns the hub, not the network adapter, because AddChild's result is followed back
        /// through Parent. The hub is removable unless told otherwise, and pid goes into both the
        /// adapter's instance ID and its hardware ID.
        /// </summary>
        private static Device UsbDock(string pid, bool removable = true) =>
            new Device(@"USB\VID_2109&PID_0813\1", Usb, "Generic USB Hub", @"USB\VID_2109&PID_0813&REV_0100") { IsRemovable = removable }
                .AddChild(Dev(@"USB\VID_0BDA&PID_" + pid + @"\2", Net, "USB 10/100/1000 LAN", @"USB\VID_0BDA&PID_" + pid + "&REV_3000")).Parent;

        [Fact]
        public void GenericUsbDockNeedsEveryFragmentAndCheck()
        {
            // 8153 is the adapter product ID the dock rule accepts. 8152 under the same hub fails,
            // and so does the right adapter under a hub that is not removable.
            Assert.True(Recognizers.GenericUsbDock.IsRecognized(UsbDock("8153")));
            Assert.False(Recognizers.GenericUsbDock.IsRecognized(UsbDock("8152")));
            Assert.False(Recognizers.GenericUsbDock.IsRecognized(UsbDock("8153", removable: false)));
            Assert.Equal("USB Dock", Recognizers.GenericUsbDock.Designation);
            Assert.Equal("IXDEFEN", Recognizers.GenericUsbDock.Designer);
        }

        [Fact]
        public void HasChildLooksOneLevelDownWhereHasDescendentLooksAllTheWay()
        {
            // Both shapes hang the same USB host controller under the 15DA bridge, either directly
            // or behind a 15D3 switch port. No node here is marked removable.
            Device Bridge(bool direct)
            {
                var usb = Dev(@"PCI\VEN_8086&DEV_15DB&SUBSYS_00008086\4", Usb, "USB 3.1 eXtensible Host Controller", @"PCI\VEN_8086&DEV_15DB&CC_0C0330");
                var between = direct ? usb : Dev(@"PCI\VEN_8086&DEV_15D3\5", SystemClass, "PCI Express Downstream Switch Port", @"PCI\VEN_8086&DEV_15D3&CC_060400", usb);
                return Dev(@"PCI\VEN_8086&DEV_15DA\3", SystemClass, "PCI Express Bridge", @"PCI\VEN_8086&DEV_15DA&CC_060400", between);
            }

            // A USB controller as a direct child is enough, but one level deeper it is not, so the
            // rule for this bridge looks only at its children.
            Assert.True(Recognizers.GenericUsbDock.IsRecognized(Bridge(direct: true)));
            Assert.False(Recognizers.GenericUsbDock.IsRecognized(Bridge(direct: false)));

            // A 15D3 bridge with its USB controller two levels down is accepted, so this rule
            // searches all descendants, unlike the rule for the 15DA bridge above.
            var bridgeWithUsbBelow = Dev(@"PCI\VEN_8086&DEV_15D3\6", SystemClass, "PCI Express Bridge", @"PCI\VEN_8086&DEV_15D3&CC_060400",
                Dev(@"PCI\VEN_8086&DEV_15D3\7", SystemClass, "PCI Express Downstream Switch Port", @"PCI\VEN_8086&DEV_15D3&CC_060400",
                    Dev(@"PCI\VEN_8086&DEV_15D4\8", Usb, "USB 3.1 eXtensible Host Controller", @"PCI\VEN_8086&DEV_15D4&CC_0C0330")));
            Assert.True(Recognizers.GenericUsbDock.IsRecognized(bridgeWithUsbBelow));
        }

        [Fact]
        public void AThunderboltDescendentMakesAnAudioDockAThunderboltDock()
        {
            // Builds a removable top node whose child is a root hub carrying the dock's audio
            // device, with a Thunderbolt controller added beside the audio device when asked. The
            // class, ID and name of the top node come from the arguments, so one shape serves both
            // the USB and PCI cases.
            Device Dock(Guid classGuid, string instanceID, string displayName, bool thunderbolt)
            {
                var audio = Dev(@"USB\VID_2188&PID_0001\9", Media, "IXDEFEN Dock Audio", @"USB\VID_2188&PID_0001");
                var hub = Dev(@"USB\ROOT_HUB30\10", Usb, "USB Root Hub (USB 3.0)", @"USB\ROOT_HUB30", audio);
                if (thunderbolt)
                {
                    hub.AddChild(Dev(@"PCI\VEN_8086&DEV_15EA\11", SystemClass, "Thunderbolt(TM) Controller - 15EA", @"PCI\VEN_8086&DEV_15EA"));
                }

                // The instance ID doubles as the hardware ID, so the top node's hardware ID has no
                // revision or class suffix.
                return new Device(instanceID, classGuid, displayName, instanceID) { IsRemovable = true }.AddChild(hub).Parent;
            }

            var usbDock = Dock(Usb, @"USB\VID_2188&PID_5500\12", "Generic USB Hub", thunderbolt: false);
            var usbDockWithThunderbolt = Dock(Usb, @"USB\VID_2188&PID_5500\12", "Generic USB Hub", thunderbolt: true);
            var pciDock = Dock(SystemClass, @"PCI\VEN_8086&DEV_15EF\13", "PCI Express Upstream Switch Port", thunderbolt: true);
            var pciDockWithoutThunderbolt = Dock(SystemClass, @"PCI\VEN_8086&DEV_15EF\13", "PCI Express Upstream Switch Port", thunderbolt: false);

            // A Thunderbolt controller below takes the USB hub out of the USB dock rule, while the
            // PCI switch port needs it to count as a Thunderbolt 3 dock.
            Assert.True(Recognizers.GenericUsbDock.IsRecognized(usbDock));
            Assert.False(Recognizers.GenericThunderbolt3Dock.IsRecognized(usbDock));
            Assert.False(Recognizers.GenericUsbDock.IsRecognized(usbDockWithThunderbolt));
            Assert.True(Recognizers.GenericThunderbolt3Dock.IsRecognized(pciDock));
            Assert.False(Recognizers.GenericThunderbolt3Dock.IsRecognized(pciDockWithoutThunderbolt));
        }

        [Fact]
        public void Thunder3DockNeedsBothDescendents()
        {
            // A switch port with a SATA controller and a USB controller as children. Only the USB
            // controller's device ID varies: 1100 is accepted and 1009 is not.
            Device Dock(string usbDevice) =>
                Dev(@"PCI\VEN_8086&DEV_1578\14", SystemClass, "PCI Express Upstream Switch Port", @"PCI\VEN_8086&DEV_1578&CC_060400",
                    Dev(@"PCI\VEN_1B21&DEV_0622\15", DeviceClasses.GUID_DEVCLASS_HDC, "Standard SATA AHCI Controller", @"PCI\VEN_1B21&DEV_0622&CC_010601"),
                    Dev(@"PCI\VEN_1B73&DEV_" + usbDevice + @"\16", Usb, "Fresco Logic xHCI (USB3) Controller", @"PCI\VEN_1B73&DEV_" + usbDevice + "&CC_0C0330"));

            Assert.True(Recognizers.WelbefenThunder3Dock.IsRecognized(Dock("1100")));
            Assert.False(Recognizers.WelbefenThunder3Dock.IsRecognized(Dock("1009")));
        }

        [Fact]
        public void TheSubsystemTellsTheRaidStationFromTheMercuryDock()
        {
            // The tree is fixed except for the subsystem in the USB controller's hardware ID, and
            // that alone must choose between the two docks.
            Device Station(string subsystem) =>
                Dev(@"PCI\VEN_8086&DEV_15D3\17", SystemClass, "PCI Express Upstream Switch Port", @"PCI\VEN_8086&DEV_15D3&CC_060400",
                    Dev(@"PCI\VEN_8086&DEV_15D9\18", SystemClass, "PCI Express Downstream Switch Port", @"PCI\VEN_8086&DEV_15D9&CC_060400",
                        Dev(@"PCI\VEN_1B21&DEV_0625\19", DeviceClasses.GUID_DEVCLASS_HDC, "Standard SATA AHCI Controller", @"PCI\VEN_1B21&DEV_0625&SUBSYS_10601B21&REV_01"),
                        Dev(@"PCI\VEN_1B73&DEV_1100\20", Usb, "Fresco Logic xHCI (USB3) Controller", @"PCI\VEN_1B73&DEV_1100&SUBSYS_" + subsystem + "&REV_10")));

            var raid = Station("11031CF0");
            var mercury = Station("DE261C7A");

            // Comparing with a one-element sequence asserts that exactly one entry of AllDocks
            // matches each station. A subsystem one digit off, 11031CF1, matches none.
            Assert.Equal(new[] { "Thunder3 RAID Station" }, Recognizers.AllDocks.Where(r => r.IsRecognized(raid)).Select(r => r.Designation));
            Assert.Equal(new[] { "Mercury Elite Pro Dock" }, Recognizers.AllDocks.Where(r => r.IsRecognized(mercury)).Select(r => r.Designation));
            Assert.DoesNotContain(Recognizers.AllDocks, r => r.IsRecognized(Station("11031CF1")));
        }

        [Fact]
        public void HardwareIDRecognizersMatchAnyClass()
        {
            // The travel dock rule keys on the hardware ID alone: the device here is a network
            // adapter, and A4B5 in place of A4AF fails. The SoftRAID volume is matched as a disk
            // drive in the same way.
            Assert.True(Recognizers.IxdefenTravelDock2.IsRecognized(Dev(@"USB\VID_1E91&PID_A4AF\21", Net, "Ethernet", @"USB\VID_1E91&PID_A4AF&REV_0101")));
            Assert.False(Recognizers.IxdefenTravelDock2.IsRecognized(Dev(@"USB\VID_1E91&PID_A4B5\22", Net, "Ethernet", @"USB\VID_1E91&PID_A4B5&REV_0101")));
            Assert.True(Recognizers.SoftRAIDVirtualDisk.IsRecognized(Dev(@"SCSI\DISK\23", DeviceClasses.GUID_DEVCLASS_DISKDRIVE, "Disk", @"SCSI\DiskSoftRAID_Volume")));
        }

        [Fact]
        public void ThunderBladeIsNamedOnceAtTheTopOfAChain()
        {
            // Two switch ports share one hardware ID: the outer one sits under a root port with
            // another ID, and the inner one sits under the outer one.
            const string blade = @"PCI\VEN_8086&DEV_15D3&SUBSYS_000A1C7A";
            var inner = Dev(blade + @"\26", SystemClass, "PCI Express Downstream Switch Port", blade);
            var outer = Dev(blade + @"\25", SystemClass, "PCI Express Upstream Switch Port", blade, inner);
            // The root port is built only to become the parent of outer, and the returned value is
            // not kept.
            Dev(@"PCI\VEN_8086&DEV_1578\24", SystemClass, "PCI Express Root Port", @"PCI\VEN_8086&DEV_1578", outer);

            // AllEnclosures holds exactly one recognizer. It names the chain once, at outer and
            // not again at inner, and it also implements IDeviceWithImage.
            var enclosure = Assert.Single(Recognizers.AllEnclosures);
            Assert.True(enclosure.IsRecognized(outer));
            Assert.False(enclosure.IsRecognized(inner));
            Assert.IsAssignableFrom<IDeviceWithImage>(enclosure);
        }
    }
}
