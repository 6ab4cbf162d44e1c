/*
 * Joins the items of an IList into one display string for WPF bindings, putting Separator between
 * them. Values that are not lists pass through unchanged in both directions.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public class CollectionToStringConverter : IValueConverter
  {
    public string Separator { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if(value is IList list)
      {
        // An empty Separator is replaced by ", " on the first list conversion, and that value
        // stays on the converter.
        if (string.IsNullOrEmpty(Separator))
          Separator = ", ";

        StringBuilder builder = new StringBuilder();

        foreach(var item in list)
          builder.Append(item).Append(Separator);

        string stringList = builder.ToString();
        // Each item is followed by a separator, so the trailing one is cut at its last occurrence.
        // For items 1 and 2 the builder holds "1, 2, " and the result is "1, 2". An empty list
        // gives "".
        return string.IsNullOrEmpty(stringList) ? stringList : stringList.Substring(0,stringList.LastIndexOf(Separator, StringComparison.InvariantCulture));
      }
      return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value;
    }
  }
}
