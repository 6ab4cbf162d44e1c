/*
 * Exposes the ConceptCore converter of the same name as a WPF IValueConverter. Convert and the
 * number formatter are forwarded to it unchanged, and conversion only runs one way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
  public class TableViewValueConverter : IValueConverter
  {
    public DoubleFormatter NumberFormatter
    {
      get
      {
        return this.converter.NumberFormatter;
      }
      set
      {
        this.converter.NumberFormatter = value;
      }
    }

    /// <summary>
    /// The number formatter is stored on this inner instance, and the property above reads and
    /// writes it there.
    /// </summary>
    private ConceptCore.TableViewValueConverter converter = new ConceptCore.TableViewValueConverter();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return this.converter.Convert(value, targetType, parameter, culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Only one-way bindings can use this converter; the definitions built by TableViewModel are
      // all read-only.
      throw new NotSupportedException();
    }
  }
}
