using Storage.Native;

namespace Storage
{
    /// <summary>
    /// Provides helper methods for getting the device number from path.
    /// </summary>
    internal static class DeviceNumberHelper
    {
        /// <summary>
        /// Get the device number from the path.
        /// </summary>
        /// <param name="path">Name of the device path.</param>
        public static int FromPath(string path)
        {
            // A null path returns -1 instead of opening a device, so callers can treat -1 as
            // having no device number.
            if (path == null)
            {
                return -1;
            }

            // The device is opened without read or write access, which is enough for the device
            // number query.
            using (var device = OWC.NativeIO.NativeFile.OpenDevice(path, OWC.NativeIO.NativeFile.DeviceAccessFlags.None))
            {
                var dnum = STORAGE_DEVICE_NUMBER.FromDeviceFile(device);
                return dnum.DeviceNumber;
            }
        }
    }
}
