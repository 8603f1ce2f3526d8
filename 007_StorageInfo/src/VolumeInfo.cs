/*
 * Wraps one volume's device interface. Hash, equality and text all defer to it, so two infos for
 * the same interface are equal.
 */
using Devices;

namespace StorageInfo
{
    /// <summary>
    /// One volume. Equality follows its device interface, as DiskInfo's does.
    /// </summary>
    internal class VolumeInfo : IVolumeInfo
    {
        public VolumeInfo(DeviceInterface deviceInterface)
        {
            DeviceInterface = deviceInterface;
        }

        public DeviceInterface DeviceInterface { get; }

        public string DisplayName => DeviceInterface.DisplayName;

        public override int GetHashCode() => DeviceInterface.GetHashCode();

        /// <summary>
        /// An argument that is not a VolumeInfo passes null to the interface's Equals.
        /// </summary>
        public override bool Equals(object obj) => DeviceInterface.Equals((obj as VolumeInfo)?.DeviceInterface);

        public override string ToString() => DeviceInterface.ToString();
    }
}
