using Devices;
using System;

namespace DaldeNor.Extensions
{
	internal static class DeviceDescendentExtensions
	{
		/// <summary>
		/// Very simple recursive lookup to see if the device have any of it's descendents pass the test.
		/// </summary>
		public static bool HasDescendentDevice(this Device device, Func<Device, bool> recognizerCallback)
		{
			return null != TryFindDescendentDevice(device, recognizerCallback);
		}

		/// <summary>
		/// Will return the first device that passes the tests.
		/// </summary>
		public static Device TryFindDescendentDevice(this Device device, Func<Device, bool> recognizerCallback)
		{
			// This search is depth-first. Each child is tested before its own subtree, and the
			// device itself is never tested. A device with no children gives null.
			foreach (Device child in device.Children)
			{
				if (recognizerCallback(child))
					return child;

				Device descendent = child.TryFindDescendentDevice(recognizerCallback);
				if (descendent != null)
					return descendent;
			}

			return null;
		}

		/// <summary>
		/// Very simple lookup to see if the device have any children that pass the test.
		/// </summary>
		public static bool HasChildDevice(this Device device, Func<Device, bool> recognizerCallback)
		{
			return null != TryFindChildDevice(device, recognizerCallback);
		}

		/// <summary>
		/// Will return the first device that passes the tests.
		/// </summary>
		public static Device TryFindChildDevice(this Device device, Func<Device, bool> recognizerCallback)
		{
			// Only direct children are tested, never the device itself or deeper levels.
			foreach (Device child in device.Children)
			{
				if (recognizerCallback(child))
					return child;
			}

			return null;
		}
	}
}
