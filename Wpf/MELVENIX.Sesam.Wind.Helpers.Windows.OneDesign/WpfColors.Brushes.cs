/*
 * Turns palette colour strings from Colors into WPF brushes for code that needs a Brush rather
 * than a colour text; each getter casts whatever the BrushConverter member returns for its string.
 */
namespace MELVENIX.Sesam.Wind.Helpers.Windows.OneDesign
{
    using System.Windows.Media;

    public static partial class WpfColors
    {
        /// <summary>
        /// Brushes of the Colors hex values, made through the BrushConverter on each access.
        /// </summary>
        public static Brush OKBrush => (Brush)BrushConverter.ConvertFromString(Colors.OKColor);
        public static Brush ErrorBrush => (Brush)BrushConverter.ConvertFromString(Colors.ErrorColor);
        public static Brush WarningBrush => (Brush)BrushConverter.ConvertFromString(Colors.WarningColor);
        public static Brush Neutral60Brush => (Brush)BrushConverter.ConvertFromString(Colors.Neutral60Color);
        public static Brush DigitalBlueBrush => (Brush)BrushConverter.ConvertFromString(Colors.DigitalBlueColor);
        public static Brush SkyBlueBrush => (Brush)BrushConverter.ConvertFromString(Colors.SkyBlueColor);
    }
}
