/*
 * Builds the page's licence list area in code as a grid holding two alternatives. One is a single
 * data grid bound to Licences. The other is a scrolling stack of labelled product and add-on
 * grids. DisplayProductsAndExtensions on the licence configuration picks which one is visible.
 * That configuration is read through the DataContext of the nearest TabControl ancestor.
 */
using Avalonia;
using Avalonia.Layout;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using MELVENIX.One.Licensing.Thales.LicenseManager.Components;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Pages;

public partial class ParallelActivationPage : WizardPageBase
{
    /// <summary>
    /// The trailing dot is required because property names are appended directly to form the full
    /// binding path.
    /// </summary>
    private const string LicenseConfigurationPath = "DataContext.LicenseService.LicenseConfiguration.";

    /// <summary>
    /// Binding from the enclosing TabControl reads the configuration there, whatever DataContext
    /// the bound control itself inherits.
    /// </summary>
    private static Binding CreateLicenseConfigurationBinding(string propertyName)
    {
        return new Binding(LicenseConfigurationPath + propertyName)
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(TabControl)
            }
        };
    }

    private static LeaseLicensesDataGrid CreateLicensesDataGrid(string itemsSourcePath)
    {
        var dataGrid = new LeaseLicensesDataGrid();
        // This path resolves against the data grid's own inherited DataContext, not the
        // TabControl.
        dataGrid.Bind(LeaseLicensesDataGrid.ItemsSourceProperty, new Binding(itemsSourcePath));

        var showIconBinding = CreateLicenseConfigurationBinding("IsFromEMSMode");
        // Inverted, so the icon column shows only when IsFromEMSMode is false.
        showIconBinding.Converter = BoolConverters.Not;
        dataGrid.Bind(LeaseLicensesDataGrid.ShowIconColumnProperty, showIconBinding);

        return dataGrid;
    }

    private static Label CreateSectionLabel(string resourceKey)
    {
        var label = new Label
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            Margin = new Thickness(0, 10, 0, 5)
        };
        // Binding to the resource observable keeps the text in step if the resource changes.
        label.Bind(ContentControl.ContentProperty, label.GetResourceObservable(resourceKey));
        return label;
    }

    private Grid BuildLicensesView()
    {
        var grid = new Grid();

        var licensesGrid = CreateLicensesDataGrid("Licences");
        var singleListVisibility = CreateLicenseConfigurationBinding("DisplayProductsAndExtensions");
        singleListVisibility.Converter = this.FindResource("BooleanInverter") as IValueConverter;
        // With a fallback of true, the single list shows when the configuration path cannot be
        // resolved.
        singleListVisibility.FallbackValue = true;
        licensesGrid.Bind(Visual.IsVisibleProperty, singleListVisibility);
        licensesGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
        grid.Children.Add(licensesGrid);

        var scrollViewer = new ScrollViewer();
        var splitListVisibility = CreateLicenseConfigurationBinding("DisplayProductsAndExtensions");
        // A fallback of false is the opposite of the single list's, so only one view shows on an
        // unresolved path.
        splitListVisibility.FallbackValue = false;
        scrollViewer.Bind(Visual.IsVisibleProperty, splitListVisibility);
        scrollViewer.HorizontalAlignment = HorizontalAlignment.Stretch;
        grid.Children.Add(scrollViewer);

        var stackPanel = new StackPanel
        {
            Margin = new Thickness(0, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        scrollViewer.Content = stackPanel;

        stackPanel.Children.Add(CreateSectionLabel("Products"));

        var productLicensesGrid = CreateLicensesDataGrid("ProductLicenses");
        productLicensesGrid.Margin = new Thickness(0, 5, 0, 10);
        stackPanel.Children.Add(productLicensesGrid);

        stackPanel.Children.Add(CreateSectionLabel("ProductAddOns"));

        var extensionLicensesGrid = CreateLicensesDataGrid("ExtensionLicenses");
        extensionLicensesGrid.Margin = new Thickness(0, 5, 0, 10);
        stackPanel.Children.Add(extensionLicensesGrid);

        return grid;
    }
}
