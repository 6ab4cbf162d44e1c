/*
 * Ribbon combo box model whose binding settings are plain auto-properties, not routed through
 * SetValue like the inherited properties.
 */
using System.Windows;

namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon;

public class ComboBoxViewModel : ControlViewModel
{
    public ComboBoxViewModel(string id)
        : base(id)
    {
    }

    public object DataContext { get; set; }

    public string SelectedItemPath { get; set; }

    public string ItemsSourcePath { get; set; }

    public System.Windows.Data.IValueConverter ItemConverter { get; set; }

    public DataTemplate ItemTemplate { get; set; }

    public double MinWidth { get; set; }
}
