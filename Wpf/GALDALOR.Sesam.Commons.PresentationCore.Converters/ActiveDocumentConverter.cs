/*
 * Passes content view models through a binding unchanged in both directions and turns any other
 * value into DependencyProperty.UnsetValue.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GALDALOR.Sesam.Commons.PresentationCore.Converters
{
   [ValueConversion(typeof(ContentViewModel), typeof(bool?))]
   public class ActiveDocumentConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
      {
         return value is ContentViewModel ? value : DependencyProperty.UnsetValue;
      }

      public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
      {
         // Returning UnsetValue here makes the binding write nothing back to its source when the
         // value is not a content view model.
         return value is ContentViewModel ? value : DependencyProperty.UnsetValue;
      }
   }
}
