/*
 * Shows a grayscale copy of its image while disabled and restores the original when re-enabled. A
 * callback on IsEnabled swaps the source, and the original is kept in a field between the two
 * states.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
	public class IconImage : Image
	{
		static IconImage()
		{
			IsEnabledProperty.OverrideMetadata(typeof(IconImage), new FrameworkPropertyMetadata(true,
				OnIsEnabledChanged));
		}

		private ImageSource oldSource;

		private static void OnIsEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var image = (IconImage)sender;
			// Only BitmapSource images can be wrapped, so other kinds of image source stay in
			// colour while disabled.
			if (!((bool)e.NewValue))
			{
				var source = image.Source as BitmapSource;
				if (source != null)
				{
					image.oldSource = source;
					image.Source = new GrayscaleBitmap { Source = source };
				}
			}
			else if (null != image.oldSource)
			{
				image.Source = image.oldSource;
				image.oldSource = null;
			}
		}
	}
}
