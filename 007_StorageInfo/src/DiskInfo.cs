/*
 * Describes one physical disk, found through its device interface path, and keeps a list of the
 * volumes tied to it. The constructor reads the disk number once and builds the first volume list
 * from the owning service's volumes. IsReady, IsReadOnly and Capacity are not cached: each read
 * opens the device and queries it again. OnMediaInserted and OnMediaRemoved only raise change
 * notifications so that bound readers fetch those values anew.
 */
using Devices;
using OWC.NativeIO;
using StorageInfo.Native;

using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace StorageInfo
{
    internal class DiskInfo : IDiskInfo, INotifyPropertyChanged
    {
        /// <summary>
        /// Supplies the VolumeInfos that RefreshRelatedVolumes filters, so only volumes the service
        /// already knows can become related volumes.
        /// </summary>
        private readonly IStorageInfoService _storageInfoService;

        public DiskInfo(IStorageInfoService storageInfoService, DeviceInterface deviceInterface)
        {
            _storageInfoService = storageInfoService;
            DeviceInterface = deviceInterface;

            using (NativeFile device = NativeFile.OpenDevice(DeviceInterface.FilePath, 0))
            {
                // The storage device number is fixed for the life of this object and is not read
                // again.
                DeviceNumber = device.DeviceIoControl<STORAGE_DEVICE_NUMBER>(IOCTL_STORAGE.GET_DEVICE_NUMBER).DeviceNumber;
            }

            RefreshRelatedVolumes();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DeviceInterface DeviceInterface { get; }

        public int DeviceNumber { get; }

        public bool IsReady
        {
            get
            {
                using (NativeFile device = NativeFile.OpenDevice(DeviceInterface.FilePath, 0))
                {
                    // A failed CHECK_VERIFY2 request, such as when no media is present, reports
                    // the disk as not ready instead of throwing.
                    return device.TryDeviceIoControl(IOCTL_STORAGE.CHECK_VERIFY2);
                }
            }
        }

        private readonly object _lock = new object();

        /// <summary>
        /// Guarded by _lock, and only RefreshRelatedVolumes changes it.
        /// </summary>
        private ObservableCollection<IVolumeInfo> _relatedVolumes = new ObservableCollection<IVolumeInfo>();

        public IEnumerable<IVolumeInfo> RelatedVolumes
        {
            get
            {
                lock (_lock)
                {
                    // Returns a snapshot copy, so a caller can enumerate it while a refresh
                    // changes the live collection.
                    return new List<IVolumeInfo>(_relatedVolumes);
                }
            }
        }

        internal void RefreshRelatedVolumes()
        {
            try
            {
                lock (_lock)
                {
                    object removalRelations;

                    // The removal relations property holds the instance IDs of devices tied to
                    // this disk; when it is missing, the disk has no related volumes.
                    if (!DeviceInterface.Device.Properties.TryGetValue(PropertyKeys.DEVPKEY_Device_RemovalRelations, out removalRelations))
                    {
                        _relatedVolumes.Clear();
                        return;
                    }

                    string[] ejectionRelations = (string[])removalRelations;

                    // Only the difference is applied to the observable collection, so volumes
                    // present before and after raise no events. For example, previous {A, B} and
                    // related {B, C} remove A and add C, and B stays untouched.
                    var previousVolumes = _relatedVolumes.ToArray();

                    var relatedVolumes = _storageInfoService.VolumeInfos.Where(v => ejectionRelations.Contains(v.DeviceInterface.Device.InstanceID))
                                                                .ToArray();

                    // Deferred, but both inputs are arrays captured before any change, so removing
                    // items first does not alter which volumes are added.
                    var volumesToAdd = relatedVolumes.Except(previousVolumes);

                    foreach (var volumeToRemove in previousVolumes.Except(relatedVolumes))
                    {
                        _relatedVolumes.Remove(volumeToRemove);
                    }

                    foreach (var volumeToAdd in volumesToAdd)
                    {
                        _relatedVolumes.Add(volumeToAdd);
                    }
                }
            }
            catch
            {
            }
        }

        public override int GetHashCode() => DeviceInterface.GetHashCode();

        /// <summary>
        /// Equality and hashing both follow DeviceInterface, so two DiskInfo objects made for the
        /// same interface count as the same disk in sets and in Except. Any object that is not a
        /// DiskInfo passes null to the comparison.
        /// </summary>
        public override bool Equals(object obj) => DeviceInterface.Equals((obj as DiskInfo)?.DeviceInterface);

        public override string ToString() => DeviceInterface.ToString();

        public bool IsReadOnly
        {
            get
            {
                using (NativeFile device = NativeFile.OpenDevice(DeviceInterface.FilePath, 0))
                {
                    // A disk counts as read-only whenever the IS_WRITABLE request fails.
                    return !device.TryDeviceIoControl(IOCTL_DISK.IS_WRITABLE);
                }
            }
        }

        public long Capacity
        {
            get
            {
                using (NativeFile device = NativeFile.OpenDevice(DeviceInterface.FilePath, 0))
                {
                    // Gives 0 when the media is not ready. Otherwise it gives the disk size in
                    // bytes from the extended drive geometry.
                    return device.TryDeviceIoControl(IOCTL_STORAGE.CHECK_VERIFY2)
                                         ? device.DeviceIoControl<DISK_GEOMETRY_EX>(IOCTL_DISK.GET_DRIVE_GEOMETRY_EX).DiskSize
                                         : 0;
                }
            }
        }

        /// <summary>
        /// Raises one PropertyChanged event per name, in the order given.
        /// </summary>
        private void InvokePropertyChanged(params string[] propertyNames)
        {
            foreach (string propertyName in propertyNames)
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        internal void OnMediaInserted() => this.InvokePropertyChanged(nameof(IsReady),
                                                                      nameof(Capacity),
                                                                      nameof(IsReadOnly));

        internal void OnMediaRemoved() => this.InvokePropertyChanged(nameof(IsReady),
                                                                     nameof(Capacity),
                                                                     nameof(IsReadOnly));

        public string DisplayName => DeviceInterface.DisplayName;
    }
}
