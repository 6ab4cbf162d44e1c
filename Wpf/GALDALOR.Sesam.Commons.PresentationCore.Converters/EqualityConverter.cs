/*
 * Binding converter that reports whether the bound value equals the converter parameter. It offers
 * a shared instance and does not support conversion back to the source.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GALDALOR.Sesam.Commons.PresentationCore.Converters
{
   [ValueConversion(typeof(bool), typeof(bool))]
   public class EqualityConverter : IValueConverter
   {
      public static readonly EqualityConverter Current = new();

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         // object.Equals also compares types: a bound int 3 against the XAML string parameter "3"
         // gives false, and two nulls give true.
         return object.Equals(value, parameter);
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         return DependencyProperty.UnsetValue;
      }
   }
}
