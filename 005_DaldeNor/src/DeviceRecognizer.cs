using System;
using Devices;

namespace DaldeNor
{
	/// <summary>
	/// A recognizer made of a test on the device and the product's designation and designer.
	/// </summary>
	public class DeviceRecognizer : IDeviceRecognizer
	{
		private readonly Func<Device, bool> _test;

		public DeviceRecognizer(Func<Device, bool> test, string designation, string designer)
		{
			_test = test;
			Designation = designation;
			Designer = designer;
		}

		public string Designation { get; }

		public string Designer { get; }

		public bool IsRecognized(Device device)
		{
			return _test(device);
		}
	}
}
