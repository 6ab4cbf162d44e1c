/*
 * Builds a new List<T> by passing each element of a sequence through the supplied item converter
 * with T as the target type. Null input gives an empty list, and converting back is not supported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

public class ListConverter<T>(IValueConverter itemConverter) : IValueConverter
{
  private readonly IValueConverter itemConverter = itemConverter;

  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    var result = new List<T>();
    if (value is not null)
    {
      foreach (var item in (IEnumerable)value)
      {
        // The result is cast to T, so an item converter returning another type, such as
        // UnsetValue, throws InvalidCastException.
        result.Add((T)itemConverter.Convert(item, typeof(T), parameter, culture));
      }
    }
    return result;
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    throw new NotSupportedException();
  }
}
