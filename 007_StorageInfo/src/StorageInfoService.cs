/*
 * Connects operating system notifications to two collections, one for disks and one for volumes.
 * The constructor creates three notification sources: disk interfaces, volume interfaces and shell
 * media insertion or removal. It then builds both collections and passes them this service. Start
 * must follow construction. It attaches every handler, then starts the shell source, and starts
 * the collections last. If construction fails, the sources already created are disposed and the
 * exception is rethrown.
 */
using System;

using Devices;
using OWC.Shell;

namespace StorageInfo
{
    public class StorageInfoService : IStorageInfoService, IDisposable
    {
        private readonly DisksInfoCollection _disksInfosCollection;

        private readonly VolumeInfosCollection _volumesInfosCollection;

        private readonly DeviceInterfaceNotifications _diskInterfaceNotifications;
        private readonly DeviceInterfaceNotifications _volumeInterfaceNotifications;

        private readonly DriveNotifications _shellDriveNotifications;

        public StorageInfoService()
        {
            try
            {
                _diskInterfaceNotifications = new DeviceInterfaceNotifications(DeviceInterfaceClasses.GUID_DEVINTERFACE_DISK);
                _volumeInterfaceNotifications = new DeviceInterfaceNotifications(DeviceInterfaceClasses.GUID_DEVINTERFACE_VOLUME);

                _shellDriveNotifications = new DriveNotifications();

                _disksInfosCollection = new DisksInfoCollection(this);
                _volumesInfosCollection = new VolumeInfosCollection(this);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        ~StorageInfoService()
        {
            // Dispose(bool) ignores its flag, so the finalizer path releases the notification
            // sources just as an explicit Dispose does.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Keeps the finalizer from disposing the sources a second time after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The finalizer and Dispose release the same notification sources; a constructor that
            // failed part way leaves the later ones null.
            _diskInterfaceNotifications?.Dispose();
            _volumeInterfaceNotifications?.Dispose();

            _shellDriveNotifications?.Dispose();
        }

        public IVolumeInfosCollection VolumeInfos => _volumesInfosCollection;

        public IDiskInfosCollection DiskInfos => _disksInfosCollection;

        public void Start()
        {
            // subscribe to device interface notifications events
            _diskInterfaceNotifications.DeviceInterfaceArrived += (sender, e) => _disksInfosCollection.OnDiskInterfaceAdded(DeviceInterface.FromInstanceID(e.InstanceID));
            // An arrival is first resolved into a DeviceInterface, but a departure passes only the
            // raw instance ID, so the collections must match removed entries by ID.
            _diskInterfaceNotifications.DeviceInterfaceDeparted += (sender, e) => _disksInfosCollection.OnDiskInterfaceRemoved(e.InstanceID);

            _volumeInterfaceNotifications.DeviceInterfaceArrived += (sender, e) => _volumesInfosCollection.OnVolumeInterfaceAdded(DeviceInterface.FromInstanceID(e.InstanceID));
            _volumeInterfaceNotifications.DeviceInterfaceDeparted += (sender, e) => _volumesInfosCollection.OnVolumeInterfaceRemoved(e.InstanceID);

            // subscrive to media insersion notifications
            _shellDriveNotifications.MediaInserted += (sender, e) => _disksInfosCollection.ShellDriveNotifications_MediaInserted(e.Path);
            // The shell gives a drive path, not an instance ID, and the disks collection must map
            // that path to a disk.
            _shellDriveNotifications.MediaRemoved += (sender, e) => _disksInfosCollection.ShellDriveNotifications_MediaRemoved(e.Path);
            // The shell source is started only after both handlers are attached, so no early media
            // event goes unhandled.
            _shellDriveNotifications.Start();

            // start notifications collections
            _disksInfosCollection.Start();
            // The collections start only after every subscription is in place.
            _volumesInfosCollection.Start();
        }
    }
}
