/*
 * Turns Ctrl-based keyboard shortcuts and Ctrl plus mouse wheel into zoom calls on the window's
 * MainViewModel, and copies the selected status messages to the clipboard. Both input handlers are
 * attached in the constructor. Each handler first checks for Ctrl and the DataContext type, and
 * does nothing if either check fails.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Views;

public partial class MainWindow : ReactiveWindow<ViewModels.MainViewModel>
{
    public MainWindow()
    {
        InitializeComponent();
        KeyDown += Window_OnKeyDown;
        PointerWheelChanged += Window_OnPointerWheelChanged;
    }

    private void Window_OnKeyDown(object? sender, KeyEventArgs e)
    {
        // Without Ctrl, the key is left unhandled so the focused control still receives it.
        if (!e.KeyModifiers.HasFlag(KeyModifiers.Control))
        {
            return;
        }

        if (DataContext is not ViewModels.MainViewModel viewModel)
        {
            return;
        }

        switch (e.Key)
        {
            // Main-keyboard and numpad keys share an action; Handled is set only for matched keys,
            // so other Ctrl shortcuts keep routing.
            case Key.OemPlus:
            case Key.Add:
                viewModel.ZoomIn();
                e.Handled = true;
                break;

            case Key.OemMinus:
            case Key.Subtract:
                viewModel.ZoomOut();
                e.Handled = true;
                break;

            case Key.D0:
            case Key.NumPad0:
                viewModel.ResetZoom();
                e.Handled = true;
                break;
        }
    }

    private void Window_OnPointerWheelChanged(object? sender, PointerWheelEventArgs e)
    {
        if (!e.KeyModifiers.HasFlag(KeyModifiers.Control))
        {
            return;
        }

        if (DataContext is not ViewModels.MainViewModel viewModel)
        {
            return;
        }

        // A zero Y delta, such as a purely horizontal scroll, changes no zoom but is still marked
        // handled.
        if (e.Delta.Y > 0)
        {
            viewModel.ZoomIn();
        }
        else if (e.Delta.Y < 0)
        {
            viewModel.ZoomOut();
        }
        e.Handled = true;
    }

    private async void CopyMenuItem_Click(object? sender, RoutedEventArgs e)
    {
        var listBox = this.FindControl<ListBox>("StatusListBox");
        if (listBox?.SelectedItems is not { Count: > 0 })
        {
            return;
        }

        // Every selected item must be a string for Cast to succeed; messages are joined one per
        // line.
        var selectedMessages = listBox.SelectedItems.Cast<string>().ToList();
        var combinedText = string.Join("\n", selectedMessages);

        var topLevel = TopLevel.GetTopLevel(this);
        // With no clipboard available, the copy does nothing.
        if (topLevel?.Clipboard is null)
        {
            return;
        }

        await topLevel.Clipboard.SetTextAsync(combinedText);
    }

    private void CloseButton_Click(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
