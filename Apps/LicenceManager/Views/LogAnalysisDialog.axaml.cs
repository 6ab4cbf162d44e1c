/*
 * Shows a view model's report as text in which feature names and two fixed keywords are bold.
 * Setting the data context subscribes to the view model's change events and renders once. Later
 * changes to Report or FeatureNames render again. Escape or the close button closes the window,
 * and the copy button puts the plain report text on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Views;

/// <summary>
/// A <see cref="Window"/> that shows a log-analysis report as a scrollable,
/// selectable text view with copy-to-clipboard and close buttons.
/// </summary>
public partial class LogAnalysisDialog : Window
{
    public LogAnalysisDialog()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
        KeyDown += OnKeyDown;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (DataContext is not LogAnalysisDialogViewModel vm)
        {
            return;
        }

        // Removing the handler before adding it keeps a view model that is assigned again from
        // getting the handler twice.
        vm.PropertyChanged -= OnViewModelPropertyChanged;
        vm.PropertyChanged += OnViewModelPropertyChanged;

        RenderReport(vm);
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (sender is not LogAnalysisDialogViewModel vm)
        {
            return;
        }

        if (e.PropertyName == nameof(LogAnalysisDialogViewModel.Report) ||
            e.PropertyName == nameof(LogAnalysisDialogViewModel.FeatureNames))
        {
            RenderReport(vm);
        }
    }

    private void RenderReport(LogAnalysisDialogViewModel viewModel)
    {
        if (ReportTextBlock == null)
        {
            return;
        }

        ReportTextBlock.Inlines?.Clear();
        // The collection can be null, so a new one is created and assigned to the text block
        // before runs are added.
        var inlines = ReportTextBlock.Inlines ?? (ReportTextBlock.Inlines = new Avalonia.Controls.Documents.InlineCollection());

        var text = viewModel.Report ?? string.Empty;
        // Blank names are dropped, and names that differ only in case are kept once.
        var featureNames = viewModel.FeatureNames?
            .Where(n => !string.IsNullOrWhiteSpace(n))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderByDescending(n => n.Length)
            .ToList() ?? new List<string>();

        var keywords = new[] { "Registration token", "expired" };
        // Longest-first order matters because regex alternation takes the first alternative that
        // fits. With "Pro" listed before "Pro Max", the text "Pro Max" would bold only "Pro",
        // since a word boundary follows it.
        var allMatches = featureNames
            .Concat(keywords)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderByDescending(n => n.Length)
            .ToList();

        if (allMatches.Count == 0)
        {
            inlines.Add(new Avalonia.Controls.Documents.Run(text));
            return;
        }

        // Escaping makes every term match literally, and the \b anchors stop a term from matching
        // inside a longer word.
        var pattern = @"\b(" + string.Join("|", allMatches.Select(Regex.Escape)) + @")\b";
        var regex = new Regex(pattern, RegexOptions.IgnoreCase);

        // lastIndex marks the end of the text already emitted. Gaps between matches become plain
        // runs and matches become bold runs, so the runs join back into the exact report text.
        var lastIndex = 0;
        foreach (Match m in regex.Matches(text))
        {
            if (m.Index > lastIndex)
            {
                inlines.Add(new Avalonia.Controls.Documents.Run(text.Substring(lastIndex, m.Index - lastIndex)));
            }

            inlines.Add(new Avalonia.Controls.Documents.Run(m.Value) { FontWeight = Avalonia.Media.FontWeight.Bold });
            lastIndex = m.Index + m.Length;
        }

        if (lastIndex < text.Length)
        {
            inlines.Add(new Avalonia.Controls.Documents.Run(text.Substring(lastIndex)));
        }
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            Close();
        }
    }

    private async void CopyButton_Click(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not LogAnalysisDialogViewModel vm)
        {
            return;
        }

        var clipboard = TopLevel.GetTopLevel(this)?.Clipboard;
        if (clipboard != null)
        {
            // Only the unformatted Report string is copied. If there is no clipboard, nothing
            // happens.
            await clipboard.SetTextAsync(vm.Report);
        }
    }

    private void CloseButton_Click(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
