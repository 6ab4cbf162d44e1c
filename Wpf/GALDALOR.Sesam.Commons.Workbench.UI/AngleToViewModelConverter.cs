/*
 * Wraps a nullable Angle bound in WPF into an AngleViewModel and unwraps it again, so a view can
 * show the angle as text and compare wrapped values by angle. Convert turns null into a view model
 * with no angle, and turns any other input that is not an Angle into
 * DependencyProperty.UnsetValue. ConvertBack returns the wrapped angle, which may be null, or
 * UnsetValue for anything that is not an AngleViewModel.
 */
using System;
using System.Windows.Data;
using QuantityTypes;
using GALDALOR.Sesam.Commons.Quantities;
using System.Globalization;
using System.Windows;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  [ValueConversion(typeof(Angle?), typeof(AngleViewModel))]
  public class AngleToViewModelConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
      {
        return new AngleViewModel(null);
      }

      if (value is Angle)
      {
        var angle = (Angle)value;
        return new AngleViewModel(angle);
      }
      return DependencyProperty.UnsetValue;

    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var avm = value as AngleViewModel;
      if (avm != null)
      {
        return avm.Angle;
      }
      return DependencyProperty.UnsetValue;
    }
  }

  public class AngleViewModel : ObservableObject, IEquatable<AngleViewModel>
  {
    public AngleViewModel(Angle? angle)
    {
      this.Angle = angle;
    }

    /// <summary>
    /// Empty when there is no angle; otherwise the angle formatted with "G15" and no format
    /// provider.
    /// </summary>
    public string Name => !Angle.HasValue ? string.Empty : Angle.Value.ToString("G15", null);

    public Angle? Angle { get; }

    public override bool Equals(object other)
    {
      if (other == null) { return false; }
      if (ReferenceEquals(this, other)) return true;
      // Only an object whose runtime type is exactly AngleViewModel can be equal, so a subclass
      // instance never matches.
      return other.GetType() == typeof(AngleViewModel) && Equals((AngleViewModel)other);
    }

    public bool Equals(AngleViewModel other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;

      Angle? value = other.Angle;

      return value == this.Angle;
    }

    public override int GetHashCode()
    {
      // All view models without an angle share hash code 0, which agrees with Equals treating two
      // null angles as equal.
      if (Angle == null) { return 0; }
      return Angle.GetHashCode();
    }
  }
}
