/*
 * A content control that also carries an image source, which a template can bind. Its default
 * style is looked up by its own type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GALDALOR.Sesam.Commons.Presentation.Controls
{
    public class InfoLabel : ContentControl
    {
        static InfoLabel()
        {
            ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(InfoLabel), new UIPropertyMetadata(null));
            
            // Overriding the default style key makes WPF apply the theme style keyed to InfoLabel
            // instead of the ContentControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InfoLabel), 
                       new FrameworkPropertyMetadata(typeof(InfoLabel)));
        }
        
        public static readonly DependencyProperty ImageSourceProperty;

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
    }
}
