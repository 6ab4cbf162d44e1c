/*
 * Looks up a localized display string for a value, keyed by its ToString text and its runtime
 * type. When the lookup fails it falls back to the plain ToString text, so unlocalized enum
 * members still show their names. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

public class LocalizedEnumDescriptionConverter(ILocalizationService localizationService) : IValueConverter
{
  private readonly ILocalizationService localizationService = localizationService;

  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    Type type = value?.GetType();
    if (localizationService.TryGetString(value?.ToString(), type, out string str))
      return str;
    return value?.ToString();
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    throw new NotSupportedException();
  }
}
