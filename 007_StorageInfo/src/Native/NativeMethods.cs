/*
 * Declares the control codes and the layouts of the structures that DeviceIoControl fills for
 * them. Sequential layout keeps the fields in native order, so the returned bytes map onto them.
 */
using System.Runtime.InteropServices;

namespace StorageInfo.Native
{
    /// <summary>
    /// Windows' storage I/O control codes (winioctl.h).
    /// </summary>
    internal static class IOCTL_STORAGE
    {
        public const uint CHECK_VERIFY2 = 0x2D0800;
        public const uint GET_DEVICE_NUMBER = 0x2D1080;
    }

    internal static class IOCTL_DISK
    {
        public const uint IS_WRITABLE = 0x70024;
        public const uint GET_DRIVE_GEOMETRY_EX = 0x700A0;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct STORAGE_DEVICE_NUMBER
    {
        public uint DeviceType;
        public int DeviceNumber;
        public int PartitionNumber;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct DISK_GEOMETRY
    {
        public long Cylinders;
        public int MediaType;
        public int TracksPerCylinder;
        public int SectorsPerTrack;
        public int BytesPerSector;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct DISK_GEOMETRY_EX
    {
        public DISK_GEOMETRY Geometry;
        public long DiskSize;
        /// <summary>
        /// Only the first byte of the variable-length data that follows. DiskSize already gives the
        /// size in bytes.
        /// </summary>
        public byte Data;
    }
}
