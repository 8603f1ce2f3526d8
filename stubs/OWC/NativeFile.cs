// Stand-in for OWC.NativeIO, the maker's wrapper of Windows' CreateFile and DeviceIoControl, which
// do not exist here. A device opens from the in-memory DeviceTable, and each storage request is
// answered from its DiskState in the output layout Windows uses; a request Windows would fail
// fails the same way.
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Devices;

namespace OWC.NativeIO
{
	public sealed class NativeFile : IDisposable
	{
		[Flags]
		public enum DeviceAccessFlags
		{
			None = 0,
			Read = 1,
			Write = 2
		}

		private const int ERROR_INVALID_FUNCTION = 1;
		private const int ERROR_NOT_READY = 21;
		private const int ERROR_WRITE_PROTECT = 19;
		private const int FILE_DEVICE_DISK = 7;

		private readonly Device _device;

		private NativeFile(Device device)
		{
			_device = device;
		}

		public static NativeFile OpenDevice(string path, DeviceAccessFlags access)
		{
			var device = DeviceTable.FindByPath(path) ?? throw new FileNotFoundException("No such device.", path);
			return new NativeFile(device);
		}

		/// <summary>
		/// Sends a request that has no output; false when the device fails it.
		/// </summary>
		public bool TryDeviceIoControl(uint ioControlCode) => Answer(ioControlCode, out _) == 0;

		/// <summary>
		/// Sends a request and reads its output as T; throws when the device fails it.
		/// </summary>
		public T DeviceIoControl<T>(uint ioControlCode) where T : struct
		{
			var error = Answer(ioControlCode, out var output);
			if (error != 0)
			{
				throw new Win32Exception(error);
			}

			var size = Marshal.SizeOf(typeof(T));
			var buffer = Marshal.AllocHGlobal(size);
			try
			{
				Marshal.Copy(new byte[size], 0, buffer, size);
				Marshal.Copy(output, 0, buffer, Math.Min(size, output.Length));
				return (T)Marshal.PtrToStructure(buffer, typeof(T));
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// The Windows error code of the request (0 for success) and its output bytes.
		/// </summary>
		private int Answer(uint ioControlCode, out byte[] output)
		{
			output = new byte[0];
			var disk = _device.Disk;
			if (disk == null)
			{
				return ERROR_INVALID_FUNCTION;
			}

			switch (ioControlCode)
			{
				case 0x2D1080: // IOCTL_STORAGE_GET_DEVICE_NUMBER: STORAGE_DEVICE_NUMBER
					output = Layout(w =>
					{
						w.Write(FILE_DEVICE_DISK);
						w.Write(disk.DeviceNumber);
						w.Write(_device.DrivePath == null ? 0 : 1);
					});
					return 0;

				case 0x2D0800: // IOCTL_STORAGE_CHECK_VERIFY2
					return disk.HasMedia ? 0 : ERROR_NOT_READY;

				case 0x70024: // IOCTL_DISK_IS_WRITABLE
					return !disk.HasMedia ? ERROR_NOT_READY : disk.IsReadOnly ? ERROR_WRITE_PROTECT : 0;

				case 0x700A0: // IOCTL_DISK_GET_DRIVE_GEOMETRY_EX: DISK_GEOMETRY_EX
					if (!disk.HasMedia)
					{
						return ERROR_NOT_READY;
					}

					output = Layout(w =>
					{
						const int bytesPerSector = 512, sectorsPerTrack = 63, tracksPerCylinder = 255;
						w.Write(disk.Size / (bytesPerSector * sectorsPerTrack * tracksPerCylinder));
						w.Write(_device.IsRemovable ? 11 : 12); // RemovableMedia, FixedMedia
						w.Write(tracksPerCylinder);
						w.Write(sectorsPerTrack);
						w.Write(bytesPerSector);
						w.Write(disk.Size);
						w.Write(0L);
					});
					return 0;

				default:
					return ERROR_INVALID_FUNCTION;
			}
		}

		private static byte[] Layout(Action<BinaryWriter> write)
		{
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream))
			{
				write(writer);
				writer.Flush();
				return stream.ToArray();
			}
		}
	}
}
