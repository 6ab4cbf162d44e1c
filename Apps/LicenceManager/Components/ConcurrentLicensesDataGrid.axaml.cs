/*
 * Avalonia user control that exposes an ItemsSource styled property, so a parent view can bind any
 * sequence to it; the constructor loads the control's XAML markup.
 */
using System.Collections;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Components;

public partial class ConcurrentLicensesDataGrid : UserControl
{
    public ConcurrentLicensesDataGrid()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Registering as a styled property lets bindings and styles set the value; it starts as null.
    /// </summary>
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<ConcurrentLicensesDataGrid, IEnumerable?>(nameof(ItemsSource));

    /// <summary>
    /// The wrapper reads and writes through the property system, so values set in code and by
    /// bindings share one store.
    /// </summary>
    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }
}
