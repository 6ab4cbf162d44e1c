/*
 * Builds a three-column grid of semi-bold, left-aligned titles, one per resource key, and makes it
 * the control's content. The widths 2*,2*,* split the row into shares of two, two and one.
 */
using Avalonia.Controls;
using Avalonia.Layout;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Components;

/// <summary>
/// The column titles above a licence list: product, status and expiry.
/// </summary>
public class LicenceListHeader : UserControl
{
    public LicenceListHeader()
    {
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("2*,2*,*") };
        string[] keys = ["ProductName", "Information", "ExpirationDate"];
        for (var i = 0; i < keys.Length; i++)
        {
            var header = new TextBlock { FontWeight = Avalonia.Media.FontWeight.SemiBold, HorizontalAlignment = HorizontalAlignment.Left };
            // Bound to a resource observable, so the title changes whenever the resource does.
            header.Bind(TextBlock.TextProperty, header.GetResourceObservable(keys[i]));
            Grid.SetColumn(header, i);
            grid.Children.Add(header);
        }
        Content = grid;
    }
}
