/*
 * Converts a bound ListSortDirection into the sort glyph text shown in a header. It works one way
 * only.
 */
using System;
using System.Windows.Data;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public class SortDirectionToGlyphConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Null, like any value that is not a ListSortDirection, yields an empty string, so no glyph
      // appears.
      if (value == null)
        return string.Empty;

      if (value is System.ComponentModel.ListSortDirection)
      {
        System.ComponentModel.ListSortDirection sortDirection =
            (System.ComponentModel.ListSortDirection)value;
        // Ascending gives ▼; Descending and any undefined enum value reach ▲ through the shared
        // default label.
        switch (sortDirection)
        {
          case System.ComponentModel.ListSortDirection.Ascending:
            return "▼";

          default:
          case System.ComponentModel.ListSortDirection.Descending:
            return "▲";
        }
      }

      return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Throws on every call, so the converter works only in one-way bindings.
      throw new NotSupportedException();
    }
  }
}
