/*
 * A user control exposing two styled properties, an untyped item sequence and a flag, through
 * Avalonia's property system, so either can be set by binding or style.
 */
using System.Collections;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Components;

public partial class LeaseLicensesDataGrid : UserControl
{
    /// <summary>
    /// Untyped IEnumerable, so any collection is accepted; null is allowed.
    /// </summary>
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<LeaseLicensesDataGrid, IEnumerable?>(nameof(ItemsSource));
    /// <summary>
    /// Defaults to true when nothing sets it.
    /// </summary>
    public static readonly StyledProperty<bool> ShowIconColumnProperty =
      AvaloniaProperty.Register<LeaseLicensesDataGrid, bool>(nameof(ShowIconColumn), defaultValue: true);


    public LeaseLicensesDataGrid()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The wrapper only forwards to GetValue and SetValue, so bindings and styles see every change.
    /// </summary>
    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }
    public bool ShowIconColumn
    {
        get => GetValue(ShowIconColumnProperty);
        set => SetValue(ShowIconColumnProperty, value);
    }

}
