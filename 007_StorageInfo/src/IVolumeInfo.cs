/*
 * One volume: its device interface and the name shown for it.
 */
using Devices;

namespace StorageInfo
{
    public interface IVolumeInfo
    {
        DeviceInterface DeviceInterface { get; }

        string DisplayName { get; }
    }
}
