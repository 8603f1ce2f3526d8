using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TeltaLix
{
	/// <summary>
	/// Shared images from this assembly's Resources folder.
	/// </summary>
	public static class Images
	{
		public static ImageSource StatusError()
		{
			var image = new BitmapImage(new Uri(@"pack://application:,,,/TeltaLix;component/Resources/StatusError.png"));
			image.Freeze();
			return image;
		}
	}
}
