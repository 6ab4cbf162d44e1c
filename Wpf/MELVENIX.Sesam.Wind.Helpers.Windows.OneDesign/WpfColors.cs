/*
 * Turns the string palette into WPF Color values and maps job and analysis states to brushes for
 * data binding. StateToColorConverter picks a brush by the state's enum name, so a WorkStatus and
 * an AnalysisState member with the same name get the same brush.
 */
namespace MELVENIX.Sesam.Wind.Helpers.Windows.OneDesign
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using MELVENIX.One.Compute.Core.Scheduling;
    using SesamWindModel;

    public static partial class WpfColors
    {
        /// <summary>
        /// Each getter parses its palette string anew on every read.
        /// </summary>
        public static Color Label => (Color)ColorConverter.ConvertFromString(Colors.DarkBlueColor);
        public static Color Link => (Color)ColorConverter.ConvertFromString(Colors.DigitalBlueColor);
        public static Color SkyBlue => (Color)ColorConverter.ConvertFromString(Colors.SkyBlueColor);
        public static Color DigitalBlue => (Color)ColorConverter.ConvertFromString(Colors.DigitalBlueColor);
        public static Color LandGreen => (Color)ColorConverter.ConvertFromString(Colors.LandGreenColor);
        public static Color LightLandGreen => (Color)ColorConverter.ConvertFromString(Colors.LightLandGreenColor);
        public static Color Yellow => (Color)ColorConverter.ConvertFromString(Colors.YellowColor);
        public static Color Red => (Color)ColorConverter.ConvertFromString(Colors.RedColor);
        public static Color Pink => (Color)ColorConverter.ConvertFromString(Colors.PinkColor);
        public static Color AlmostTransparent => (Color)ColorConverter.ConvertFromString(Colors.AlmostTransparent);
        
        private static BrushConverter BrushConverter = new BrushConverter();
    }
    
    /// <summary>
    /// The attributes declare both accepted source types for tooling; Convert itself checks the
    /// type at run time.
    /// </summary>
    [ValueConversion(typeof(One.Compute.Core.Scheduling.WorkStatus), typeof(Brush))]
    [ValueConversion(typeof(AnalysisState), typeof(Brush))]
    public class StateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, such as an unset binding source, shows the OK brush.
            if (value == null)
            {
                return WpfColors.OKBrush;
            }

            string newValue = string.Empty;

            // Exact type checks on the boxed enum; a value of any other type leaves newValue empty
            // and falls through to the default OK brush.
            if(value.GetType() == typeof(One.Compute.Core.Scheduling.WorkStatus))
                newValue = ((One.Compute.Core.Scheduling.WorkStatus)value).ToString();

            if(value.GetType() == typeof(AnalysisState))
                newValue = ((AnalysisState)value).ToString();
            
            // Matching on names, e.g. WorkStatus.Faulting gives the text Faulting and the error
            // brush; a name not listed here also gets the OK brush.
            switch (newValue)
            {
                case "Faulted":
                    return WpfColors.ErrorBrush; 
                case "Aborted":
                    return WpfColors.WarningBrush;
                case "None":
                    return WpfColors.Neutral60Brush;
                case "Created":
                    return WpfColors.DigitalBlueBrush;
                case "Pending":
                    return WpfColors.DigitalBlueBrush;
                case "Executing":
                    return WpfColors.DigitalBlueBrush;
                case "Suspended":
                    return WpfColors.SkyBlueBrush;
                case "Completed":
                    return WpfColors.OKBrush;
                case "Faulting":
                    return WpfColors.ErrorBrush;
                case "Aborting":
                    return WpfColors.WarningBrush;
                default:
                    return WpfColors.OKBrush;
            }
        }

        /// <summary>
        /// Throws, so bindings using this converter must not write back to the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
