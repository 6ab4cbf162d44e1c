/*
 * Code-behind that connects the shell window to its ShellViewModel. When the DataContext is set,
 * the view model receives the dock site, this window as its binding updater, its command bindings
 * and the initial size. Loaded lets the view model react and then restores the quick access
 * toolbar from its saved state. Closing asks the view model whether closing may proceed and stores
 * the toolbar state, and Closed notifies it. Ribbon button clicks are reported to telemetry, and
 * Shift plus the mouse wheel scales the window.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;
using GALDALOR.Sesam.Commons.PresentationCore.Actipro;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell;

/// <summary>Interaction logic for ShellWindow.xaml.</summary>
public partial class ShellWindow : IBindingUpdater
{
    public ShellWindow()
    {
        InitializeComponent();
        DataContextChanged += ShellWindowDataContextChanged;

        // Passing true means clicks that the ribbon button already marked handled still reach the
        // telemetry handler.
        RibbonBar.AddHandler(ControlBase.ClickEvent, new RoutedEventHandler(this.RibbonBar_ClickHandler), true);

        Loaded += ShellWindowLoaded;
        Closing += ShellWindowClosing;
        Closed += ShellWindowClosed;
    }

    public void RibbonBar_ClickHandler(object sender, RoutedEventArgs e)
    {
        if (e.OriginalSource is Button button)
        {
            if (DataContext is ShellViewModel viewModel)
            {
                // Uses the label, then the control name, then the runtime type name. For example,
                // a blank label and Name "SaveButton" give "SaveButton".
                var action = FirstNotWhiteSpace(button.Label, button.Name) ?? button.GetType().Name;
                viewModel.TelemetryLogger?.LogButtonClicked(action, TelemetryEventSources.Shell);
            }
        }
    }

    /// <summary>
    /// The view model gets this window through AttachBindingUpdater and can call this to push the
    /// focused control's pending values to their sources.
    /// </summary>
    void IBindingUpdater.UpdateBindings()
    {
        UpdateAllBindingsOfFocusedElement(this);
    }

    protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
    {
        base.OnPreviewMouseWheel(e);

        //handle SHIFT and MouseWheel up/down events. 
        var shiftKeyDown = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

        if (!shiftKeyDown)
            return;

        var model = (ShellViewModel)DataContext;

        // The factor compounds per notch: Delta 120 gives 1 + 0.012 = 1.012, and Delta -120 gives
        // 0.988.
        if (model is not null)
            model.WindowScale *= 1 + (e.Delta * 0.0001);

        // Only set when Shift is held, so the plain wheel keeps scrolling.
        e.Handled = true;
    }

    private static void UpdateAllBindingsOfFocusedElement(DependencyObject element)
    {
        var focusedElement = FocusManager.GetFocusedElement(element);

        if (focusedElement is FrameworkElement focusedFrameworkElement)
        {
            // Collects every public static DependencyProperty field on the focused element's type,
            // inherited ones included, such as a text box's Text property.
            var properties = from input in focusedElement.GetType().GetFields(
                    BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.Static)
                where input.FieldType == typeof(DependencyProperty)
                select input.GetValue(null) as DependencyProperty;

            foreach (var property in properties)
                if (property is not null)
                    focusedFrameworkElement.GetBindingExpression(property)?.UpdateSource();
        }
    }

    private void ShellWindowClosed(object sender, EventArgs e)
    {
        var viewModel = (ShellViewModel?)DataContext;
        viewModel?.OnClosed();
    }

    private void ShellWindowClosing(object sender, CancelEventArgs e)
    {
        var viewModel = (ShellViewModel?)DataContext;

        // Saving the toolbar state below still runs even when the close is cancelled.
        if (viewModel is not null && !viewModel.CanClose())
            e.Cancel = true;

        if (viewModel is not null)
        {
            var state = RibbonBar.SaveQuickAccessBarToString();
            viewModel.SetQuickAccessToolbarState(state);
        }
    }

    private void ShellWindowLoaded(object sender, RoutedEventArgs e)
    {
        // Hard cast, so the DataContext must already be a ShellViewModel when the window loads.
        var viewModel = (ShellViewModel)DataContext;
        viewModel.HandleViewLoaded();

        var state = viewModel.GetQuickAccessToolbarState();
        RibbonBar.LoadQuickAccessToolBarFromString(state);
    }

    private void ShellWindowDataContextChanged(
        object sender,
        DependencyPropertyChangedEventArgs e)
    {
        // Expects a non-null ShellViewModel; clearing the DataContext or setting another type
        // throws here.
        var viewModel = (ShellViewModel)e.NewValue;
        viewModel.Attach(DockSite);
        viewModel.AttachBindingUpdater(this);
        CommandBindings.AddRange(viewModel.CommandBindings);

        Width = viewModel.Width;
        Height = viewModel.Height;
    }

    /// <summary>
    /// Returns null when every value is null, empty or whitespace.
    /// </summary>
    internal static string FirstNotWhiteSpace(params string[] values)
    {
        return values.FirstOrDefault(value => !string.IsNullOrWhiteSpace(value));
    }
}
