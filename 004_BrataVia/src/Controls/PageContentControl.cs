/*
 * A content control that adds an Icon dependency property of type ImageSource; a new Icon marks
 * the control for re-render and calls IconChanged. The static constructor registers the property
 * and points the default style key at this type, so WPF looks up a style keyed by
 * PageContentControl.
 */
using System.Windows;
using System.Windows.Media;

namespace BrataVia.Controls
{
	public class PageContentControl : System.Windows.Controls.ContentControl
	{
		static PageContentControl()
		{
			IconProperty = DependencyProperty.Register(nameof(Icon),
				typeof(ImageSource),
				typeof(PageContentControl),
				new FrameworkPropertyMetadata(null,
					FrameworkPropertyMetadataOptions.AffectsRender, 
					(d, e) => { IconChanged(d, e); }));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(PageContentControl),
				new FrameworkPropertyMetadata(typeof(PageContentControl)));
		}

		public ImageSource Icon
		{
			get { return (ImageSource) GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}
		
		private static void IconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		public static readonly DependencyProperty IconProperty;
	}
}
