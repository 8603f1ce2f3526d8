/*
 * Keeps the list of disks. Start adds the disk interfaces present, and the added and removed
 * handlers keep the list current. The shell's media notifications go to the disk whose device
 * number the drive reports. Each DiskInfo is given the service.
 */
using System.Linq;
using Devices;
using OWC.NativeIO;
using StorageInfo.Native;

namespace StorageInfo
{
    /// <summary>
    /// The disks present: listed at Start, then kept current by the service's notifications.
    /// </summary>
    internal class DisksInfoCollection : InfosCollection<IDiskInfo>, IDiskInfosCollection
    {
        private readonly IStorageInfoService _storageInfoService;

        public DisksInfoCollection(IStorageInfoService storageInfoService)
        {
            _storageInfoService = storageInfoService;
        }

        public void Start()
        {
            foreach (var deviceInterface in DeviceInterface.GetPresent(DeviceInterfaceClasses.GUID_DEVINTERFACE_DISK))
            {
                OnDiskInterfaceAdded(deviceInterface);
            }
        }

        public void OnDiskInterfaceAdded(DeviceInterface deviceInterface) => Add(new DiskInfo(_storageInfoService, deviceInterface));

        /// <summary>
        /// Matches the instance ID ignoring case. An ID that no held disk has changes nothing and
        /// raises nothing.
        /// </summary>
        public void OnDiskInterfaceRemoved(string instanceID) => Remove(disk => HasInstanceID(disk.DeviceInterface, instanceID));

        public void ShellDriveNotifications_MediaInserted(string path) => FindDiskOfDrive(path)?.OnMediaInserted();

        public void ShellDriveNotifications_MediaRemoved(string path) => FindDiskOfDrive(path)?.OnMediaRemoved();

        /// <summary>
        /// The disk whose device number the drive (such as "E:\") reports.
        /// </summary>
        private DiskInfo FindDiskOfDrive(string path)
        {
            // The trailing backslash is trimmed, so "E:\" opens \\.\E:, and the handle is closed
            // before returning. When no disk has the reported number the result is null, and the
            // callers' ?. drops the notification.
            using (var drive = NativeFile.OpenDevice(@"\\.\" + path.TrimEnd('\\'), 0))
            {
                var deviceNumber = drive.DeviceIoControl<STORAGE_DEVICE_NUMBER>(IOCTL_STORAGE.GET_DEVICE_NUMBER).DeviceNumber;
                return this.OfType<DiskInfo>().FirstOrDefault(disk => disk.DeviceNumber == deviceNumber);
            }
        }
    }
}
