/*
 * Keeps the list of volumes. Start adds those present, and the added and removed handlers keep the
 * list current. After each of these, every disk the service lists refreshes its related volumes,
 * so the disks follow the volume list.
 */
using System.Linq;
using Devices;

namespace StorageInfo
{
    /// <summary>
    /// The volumes present. Every change refreshes the disks' related volumes.
    /// </summary>
    internal class VolumeInfosCollection : InfosCollection<IVolumeInfo>, IVolumeInfosCollection
    {
        private readonly IStorageInfoService _storageInfoService;

        public VolumeInfosCollection(IStorageInfoService storageInfoService)
        {
            _storageInfoService = storageInfoService;
        }

        public void Start()
        {
            foreach (var deviceInterface in DeviceInterface.GetPresent(DeviceInterfaceClasses.GUID_DEVINTERFACE_VOLUME))
            {
                Add(new VolumeInfo(deviceInterface));
            }

            // Refreshed once, after all volumes are added. Only disks already in the service's
            // list are reached.
            RefreshDisks();
        }

        public void OnVolumeInterfaceAdded(DeviceInterface deviceInterface)
        {
            Add(new VolumeInfo(deviceInterface));
            RefreshDisks();
        }

        public void OnVolumeInterfaceRemoved(string instanceID)
        {
            Remove(volume => HasInstanceID(volume.DeviceInterface, instanceID));
            RefreshDisks();
        }

        private void RefreshDisks()
        {
            foreach (var disk in _storageInfoService.DiskInfos.OfType<DiskInfo>())
            {
                disk.RefreshRelatedVolumes();
            }
        }
    }
}
