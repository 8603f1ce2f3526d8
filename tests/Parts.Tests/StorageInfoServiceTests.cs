/*
 * Feeds disks and volumes through the static DeviceTable and checks that a started
 * StorageInfoService keeps its DiskInfos in step. Disk builds a removable disk drive with its own
 * DiskState and a removal relation that names its volume. Volume builds a volume that holds the
 * disk's DiskState and a drive path. Each test clears the table, adds the devices that should
 * already be present, starts the service, then calls Arrive, Depart or SetMedia and reads the
 * service's objects right away, so it expects those changes to reach the DiskInfo objects without
 * any wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devices;
using StorageInfo;
using Xunit;

namespace Parts.Tests
{
    public class StorageInfoServiceTests
    {
        /// <summary>
        /// 2^30 bytes as a long, so 256 * GB is computed as a long, 274,877,906,944, instead of
        /// overflowing int.
        /// </summary>
        private const long GB = 1L << 30;

        private static DeviceInterface Disk(string name, int number, long size, bool readOnly = false)
        {
            var device = new Device(@"USBSTOR\DISK&VEN_" + name + @"\0", DeviceClasses.GUID_DEVCLASS_DISKDRIVE, name + " USB Device")
            {
                IsRemovable = true,
                Disk = new DiskState { DeviceNumber = number, Size = size, IsReadOnly = readOnly }
            };
            // The removal relation names exactly the instance ID that Volume gives a volume of the
            // same name, STORAGE\VOLUME\ followed by the name, which links this disk to that
            // volume.
            device.Properties[PropertyKeys.DEVPKEY_Device_RemovalRelations] = new[] { @"STORAGE\VOLUME\" + name };
            return new DeviceInterface(DeviceInterfaceClasses.GUID_DEVINTERFACE_DISK, @"\\?\usbstor#disk&ven_" + name, device);
        }

        private static DeviceInterface Volume(DeviceInterface disk, string name, string drive)
        {
            var device = new Device(@"STORAGE\VOLUME\" + name, Guid.Empty, "Volume " + drive) { Disk = disk.Device.Disk, DrivePath = drive };
            return new DeviceInterface(DeviceInterfaceClasses.GUID_DEVINTERFACE_VOLUME, @"\\?\storage#volume#" + name, device);
        }

        [Fact]
        public void KeepsDisksAndTheirVolumesCurrentAsTheyComeAndGo()
        {
            // DeviceTable is static, so each test clears it first so that no devices are left from
            // the other test.
            DeviceTable.Clear();
            var system = Disk("SYSTEM", 0, 256 * GB);
            DeviceTable.Arrive(system);
            DeviceTable.Arrive(Volume(system, "SYSTEM", @"C:\"));

            // Devices that arrived before Start are expected in DiskInfos as soon as Start
            // returns.
            using (var service = new StorageInfoService())
            {
                service.Start();
                var first = Assert.Single(service.DiskInfos);
                Assert.Equal(0, first.DeviceNumber);
                Assert.True(first.IsReady);
                Assert.Equal(256 * GB, first.Capacity);
                Assert.False(first.IsReadOnly);
                Assert.Equal(@"STORAGE\VOLUME\SYSTEM", Assert.Single(first.RelatedVolumes).DeviceInterface.Device.InstanceID);

                var card = Disk("CARD", 3, 32 * GB, readOnly: true);
                DeviceTable.Arrive(card);
                // A disk that arrives after Start shows up without a restart. The card is
                // read-only and has no volume yet.
                var second = service.DiskInfos.Single(disk => disk.DeviceNumber == 3);
                Assert.True(second.IsReadOnly);
                Assert.Empty(second.RelatedVolumes);

                var cardVolume = Volume(card, "CARD", @"E:\");
                DeviceTable.Arrive(cardVolume);
                Assert.Equal(cardVolume, Assert.Single(second.RelatedVolumes).DeviceInterface);
                // The card's volume joins only the card's disk, and the system disk still lists
                // just its own volume.
                Assert.Single(first.RelatedVolumes);

                DeviceTable.Depart(cardVolume);
                Assert.Empty(second.RelatedVolumes);
                DeviceTable.Depart(card);
                // After both card devices depart only the system disk is left, and Assert.Same
                // shows that its DiskInfo object was kept, not rebuilt.
                Assert.Same(first, Assert.Single(service.DiskInfos));
            }
        }

        [Fact]
        public void MediaChangesOnADriveReachItsDisk()
        {
            DeviceTable.Clear();
            var reader = Disk("READER", 2, 64 * GB);
            DeviceTable.Arrive(reader);
            DeviceTable.Arrive(Volume(reader, "READER", @"F:\"));

            using (var service = new StorageInfoService())
            {
                service.Start();
                var disk = Assert.Single(service.DiskInfos);
                var changed = new List<string>();
                // The list keeps the order in which the properties are reported.
                disk.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

                // With the media removed the disk reports not ready, zero capacity and read-only,
                // even though it was built writable. It raises the three changes in that order.
                DeviceTable.SetMedia(reader.Device.Disk, present: false);
                Assert.False(disk.IsReady);
                Assert.Equal(0, disk.Capacity);
                Assert.True(disk.IsReadOnly);
                Assert.Equal(new[] { "IsReady", "Capacity", "IsReadOnly" }, changed);

                DeviceTable.SetMedia(reader.Device.Disk, present: true);
                Assert.True(disk.IsReady);
                Assert.Equal(64 * GB, disk.Capacity);
                // Six is the three changes from removal plus three more when the media returns,
                // with capacity back at 64 GB.
                Assert.Equal(6, changed.Count);
            }
        }
    }
}
