using Devices;

namespace DaldeNor
{
	/// <summary>
	/// Tells whether a device is one particular product, and names it.
	/// </summary>
	public interface IDeviceRecognizer
	{
		string Designation { get; }

		string Designer { get; }

		bool IsRecognized(Device device);
	}
}
