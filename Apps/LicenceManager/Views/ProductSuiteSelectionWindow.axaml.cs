/*
 * Lets the user pick one product suite from a given list, binding the window to itself and
 * preselecting the first entry. The Select button, Enter and a list double-tap store the current
 * selection in Result and close the window. Cancel and Escape close it with Result left null. The
 * caller reads Result after the window has closed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Views;

public partial class ProductSuiteSelectionWindow : Window, INotifyPropertyChanged
{
    /// <summary>
    /// Stays null when the list is empty, because nothing is preselected.
    /// </summary>
    private string _selectedProductSuite;

    public ProductSuiteSelectionWindow(List<string> availableProductSuites)
    {
        AvailableProductSuites = availableProductSuites;
        // Bindings created by InitializeComponent resolve against this window's own properties.
        DataContext = this;
        InitializeComponent();

        // Add keyboard handlers for Enter (select) and Escape (cancel)
        AddHandler(KeyDownEvent, OnWindowKeyDown, RoutingStrategies.Bubble);

        // Select the first item by default if available
        if (availableProductSuites.Count > 0)
            SelectedProductSuite = availableProductSuites[0];
    }

    public List<string> AvailableProductSuites { get; }

    public string SelectedProductSuite
    {
        get => _selectedProductSuite;
        set
        {
            _selectedProductSuite = value;
            OnPropertyChanged(nameof(SelectedProductSuite));
            // HasSelection is computed from the selection, so its change has to be raised by hand
            // on every set.
            OnPropertyChanged(nameof(HasSelection));
        }
    }

    public bool HasSelection => !string.IsNullOrEmpty(SelectedProductSuite);

    public string? Result { get; private set; }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void OnSelectClick(object? sender, RoutedEventArgs e)
    {
        // Takes the selection as is, without the HasSelection check that Enter and double-tap
        // apply.
        Result = SelectedProductSuite;
        Close();
    }

    private void OnCancelClick(object? sender, RoutedEventArgs e)
    {
        Result = null;
        Close();
    }

    private void OnWindowKeyDown(object? sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            // Enter key - Select
            case Key.Enter when HasSelection:
                Result = SelectedProductSuite;
                Close();
                // Marks the key as handled so it does not bubble further after the window closes.
                e.Handled = true;
                break;

            // Escape key - Cancel
            case Key.Escape:
                Result = null;
                Close();
                e.Handled = true;
                break;
        }
    }

    private void OnListBoxDoubleTapped(object? sender, TappedEventArgs e)
    {
        // With no selection, a double-tap does nothing and the window stays open.
        if (HasSelection)
        {
            Result = SelectedProductSuite;
            Close();
        }
    }
}
