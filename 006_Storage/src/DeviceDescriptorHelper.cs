/*
 * Reads a storage device's descriptor through the query-property device control. QueryProperty
 * runs the query once with a header-sized buffer to learn the full size, then again into a buffer
 * of that size, which the caller must dispose. FromPath copies the fixed fields into a managed
 * descriptor and reads each text field at its offset from the start of that buffer.
 */
using System;
using System.Runtime.InteropServices;
using OWC.NativeIO;
using Storage.Native;

namespace Storage
{
    /// <summary>
    /// Provides helper methods for reading the storage device descriptor.
    /// </summary>
    internal static class DeviceDescriptorHelper
    {
        private static HGlobal QueryProperty(string filePath, STORAGE_PROPERTY_ID storagePropertyID)
        {
            using (var deviceFile = NativeFile.OpenDevice(filePath, NativeFile.DeviceAccessFlags.None))
            {
                using (var queryPtr = HGlobal.Alloc(Marshal.SizeOf(typeof(STORAGE_PROPERTY_QUERY))))
                {
                    var query = new STORAGE_PROPERTY_QUERY
                    {
                        PropertyId = storagePropertyID,
                        QueryType = STORAGE_QUERY_TYPE.PropertyStandardQuery,
                    };

                    queryPtr.StructureToPtr(query, 0);

                    int size;
                    // Only the header is read here; its Size field gives how many bytes the full
                    // descriptor, strings included, needs.
                    using (var result = HGlobal.Alloc(Marshal.SizeOf(typeof(STORAGE_DESCRIPTOR_HEADER))))
                    {
                        deviceFile.DeviceIoControl(IOCTL_STORAGE.QUERY_PROPERTY, queryPtr, result);

                        var d = result.PtrToStructure<STORAGE_DESCRIPTOR_HEADER>(0);
                        size = (int)d.Size;
                    }

                    // This buffer is returned to the caller, who owns it from then on; it is
                    // disposed here only if the second query throws.
                    var res = HGlobal.Alloc(size);
                    try
                    {
                        deviceFile.DeviceIoControl(IOCTL_STORAGE.QUERY_PROPERTY, queryPtr, res);

                        return res;
                    }
                    catch
                    {
                        res.Dispose();
                        throw;
                    }
                }
            }
        }

        internal static STORAGE_DEVICE_DESCRIPTOR FromPath(string filePath)
        {
            using (var d = QueryProperty(filePath, STORAGE_PROPERTY_ID.StorageDeviceProperty))
            {
                // String offsets count from the start of the buffer, so d must stay undisposed
                // until every string has been read.
                var x = d.PtrToStructure<STORAGE_DEVICE_DESCRIPTOR_NATIVE>(0);
                var result = new STORAGE_DEVICE_DESCRIPTOR
                {
                    DeviceType = x.DeviceType,
                    DeviceTypeModifier = x.DeviceTypeModifier,
                    RemovableMedia = x.RemovableMedia,
                    CommandQueueing = x.CommandQueueing,

                    VendorId = ReadDescriptorStringAscii(d.Handle, x.VendorIdOffset),
                    ProductId = ReadDescriptorStringAscii(d.Handle, x.ProductIdOffset),
                    ProductRevision = ReadDescriptorStringAscii(d.Handle, x.ProductRevisionOffset),
                    SerialNumber = ReadDescriptorStringAscii(d.Handle, x.SerialNumberOffset),
                    BusType = x.BusType,
                    RawProperties = new byte[] { }
                };

                return result;
            }
        }

        private static string ReadDescriptorStringAscii(IntPtr ptr, int offset)
        {
            // A zero offset means the device reported no such string.
            if (offset == 0)
            {
                return null;
            }

            // Reads up to the null terminator and trims surrounding whitespace; a string left
            // empty after trimming also becomes null.
            var s = Marshal.PtrToStringAnsi(IntPtr.Add(ptr, offset)).Trim();
            return s.Length > 0 ? s : null;
        }
    }
}
