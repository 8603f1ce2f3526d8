using System.Collections.Generic;
using System.ComponentModel;
using Devices;

namespace StorageInfo
{
    /// <summary>
    /// One disk. IsReady, Capacity and IsReadOnly are read from the device on each call, and
    /// change notifications are raised for them when media is inserted or removed.
    /// </summary>
    public interface IDiskInfo : INotifyPropertyChanged
    {
        DeviceInterface DeviceInterface { get; }

        int DeviceNumber { get; }

        bool IsReady { get; }

        long Capacity { get; }

        bool IsReadOnly { get; }

        IEnumerable<IVolumeInfo> RelatedVolumes { get; }

        string DisplayName { get; }
    }
}
