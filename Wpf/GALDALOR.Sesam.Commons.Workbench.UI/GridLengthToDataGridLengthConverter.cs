/*
 * Maps a WPF GridLength to the DataGridLength used for grid columns. Pixel and star sizes keep
 * their value, so 2* becomes a star length of 2, and any other unit becomes DataGridLength.Auto.
 */
using System.Windows;
using System.Windows.Controls;
using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public class GridLengthToDataGridLengthConverter
  {
    public DataGridLength Convert(GridLength value)
    {
      switch (value.GridUnitType)
      {
        case GridUnitType.Pixel:
          return new DataGridLength(value.Value, DataGridLengthUnitType.Pixel);
        case GridUnitType.Star:
          return new DataGridLength(value.Value, DataGridLengthUnitType.Star);
        default:
          return DataGridLength.Auto;
      }
    }
  }
}
