using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Devices;

namespace DaldeNor
{
	/// <summary>
	/// A recognizer of one of the maker's own products, which has a picture in this assembly's
	/// resources.
	/// </summary>
	public class IxdefenDevice : DeviceRecognizer, IDeviceWithImage
	{
		private readonly string _imagePath;

		public IxdefenDevice(Func<Device, bool> test, string designation, string designer, string imagePath)
			: base(test, designation, designer)
		{
			_imagePath = imagePath;
		}

		/// <summary>
		/// Loaded from the pack URI on each read, so nothing is loaded until the image is shown.
		/// </summary>
		public ImageSource Image => new BitmapImage(new Uri(@"pack://application:,,,/DaldeNor;component" + _imagePath));
	}
}
