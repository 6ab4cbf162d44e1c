using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace OBBEBEX.Sigma.Workbench.UI.LicenceSelection;

/// <summary>
/// Converts a <see cref="LicenceWarningLevel"/> state to a specific <see cref="Color"/> that colors different text in the <see cref="LicenceSelectionDialog"/>.
/// </summary>
public class LicenceWarningLevelToColorConverter : IValueConverter
{
    /// <summary>
    /// Null or any value that is not a LicenceWarningLevel is shown in Black, the same as a level
    /// with no warning.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        LicenceWarningLevel level;
        if (value is LicenceWarningLevel warningLevel)
        {
            level = warningLevel;
        }
        else
        {
            return Brushes.Black;
        }

        // Unlicensed is Red, NotAvailable is Blue and NotTheAvailable is Orange. The icon
        // converter gives Unlicensed and NotTheAvailable the same sign, so colour is what tells
        // them apart.
        return level switch
        {
            LicenceWarningLevel.Error => Brushes.Red,
            LicenceWarningLevel.Info => Brushes.Blue,
            LicenceWarningLevel.Warning => Brushes.Orange,
            _ => Brushes.Black
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// Converts a <see cref="LicenceWarningLevel"/> state to a specific character that represents different icons in the <see cref="LicenceSelectionDialog"/>.
/// </summary>
public class LicenceWarningLevelToIconConverter : IValueConverter
{
    /// <summary>
    /// Null or a value that is not a LicenceWarningLevel gives an empty string, so no icon shows.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        LicenceWarningLevel level;
        if (value is LicenceWarningLevel warningLevel)
        {
            level = warningLevel;
        }
        else
        {
            return string.Empty;
        }

        // Levels without an entry here show no icon.
        return level switch
        {
            LicenceWarningLevel.Error => "⚠",
            LicenceWarningLevel.Info => "ℹ",
            LicenceWarningLevel.Warning => "⚠",
            _ => string.Empty
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
