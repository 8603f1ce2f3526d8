/*
 * Exposes a device's image as a WPF ImageSource.
 */
using System.Windows.Media;

namespace DaldeNor
{
	public interface IDeviceWithImage
	{
		ImageSource Image { get; }
	}
}
