#region usings

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace GALDALOR.Sesam.Commons.Presentation.Controls;

/// <summary>
///     Interaction logic for UserDialog.xaml
/// </summary>
public partial class UserDialog : Window
{
    /// <summary>
    ///     Maps a string key onto a the UIElement that edits the key.
    /// </summary>
    private readonly Dictionary<string, UIElement> editors = [];

    /// <summary>
    /// Keys added through AddStringProperty are marked here.
    /// </summary>
    private readonly Dictionary<string, bool> isString = [];
    /// <summary>
    /// Holds the value as passed in, before editing.
    /// </summary>
    private readonly Dictionary<string, object> originalValues = [];
    private Grid currentGroupGrid;
    private Panel currentPanel;

    /// <summary>
    ///     Creates a new UserDialog.
    /// </summary>
    public UserDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    ///     Gets the value of the given user value.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns>The value of the property.</returns>
    public object this[string key] => GetValue(key);

    /// <summary>
    ///     Adds a new group.
    /// </summary>
    /// <param name="header">The group header.</param>
    public void AddGroup(string header)
    {
        // AddTab must be called first; currentPanel is null until then.
        var groupBox = new GroupBox { Header = header };
        currentPanel.Children.Add(groupBox);
        var grid = new Grid();
        var column1 = new ColumnDefinition();
        var column2 = new ColumnDefinition();
        column1.Width = GridLength.Auto;
        column2.Width = new GridLength(1, GridUnitType.Star);
        grid.ColumnDefinitions.Add(column1);
        grid.ColumnDefinitions.Add(column2);
        groupBox.Content = grid;
        groupBox.Padding = new Thickness(2);
        groupBox.Margin = new Thickness(4);
        // Later AddProperty calls go into this group until the next AddGroup.
        currentGroupGrid = grid;
    }

    /// <summary>
    ///     Adds a new user setting.
    /// </summary>
    /// <param name="key">The key for the setting.</param>
    /// <param name="value">The value for the setting.</param>
    public void AddProperty(string key, object value)
    {
        AddProperty(key, value, key, null);
    }

    /// <summary>
    ///     Adds a new user setting.
    /// </summary>
    /// <param name="key">The key for the setting.</param>
    /// <param name="value">The value for the setting.</param>
    /// <param name="caption">The text shown beside the editor.</param>
    /// <param name="tooltip">The ToolTip for the setting.</param>
    public void AddProperty(string key, object value, string caption, string tooltip)
    {
        if (caption == null) {
            caption = key;
        }

        Label label = null;
        UIElement control = null;
        // A bool becomes a check box that carries its own caption, so it gets no separate label.
        // Every other value, null included, is edited as text.
        if (value is bool val) {
            control = CreateEditor(val, caption, tooltip);
        }

        if (control == null) {
            label = CreateCaption(caption, tooltip);
            // A null value yields an empty text box.
            control = CreateEditor(value?.ToString());
        }

        // Each setting gets its own auto-height row, appended after the rows already in the
        // current group.
        currentGroupGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        var index = currentGroupGrid.RowDefinitions.Count - 1;
        if (label != null) {
            Grid.SetColumn(label, 0);
            Grid.SetRow(label, index);
            Grid.SetColumn(control, 1);
            Grid.SetRow(control, index);
        } else {
            Grid.SetColumn(control, 0);
            // Without a label the check box spans both columns.
            Grid.SetColumnSpan(control, 2);
            Grid.SetRow(control, index);
        }

        if (label != null) {
            currentGroupGrid.Children.Add(label);
        }

        currentGroupGrid.Children.Add(control);
        // Dictionary.Add throws for a duplicate key, so keys must be unique across the whole
        // dialog, not only per group.
        editors.Add(key, control);
        originalValues.Add(key, value);
    }

    /// <summary>
    ///     Adds a new user setting that is always to be treated as
    ///     a string.
    /// </summary>
    /// <param name="key">The key for the setting.</param>
    /// <param name="value">The value for the setting.</param>
    public void AddStringProperty(string key, object value)
    {
        // Uses the key as the caption. A bool still gets a check box here.
        AddProperty(key, value, key, null);
        isString[key] = true;
    }

    /// <summary>
    ///     Adds a new tab.
    /// </summary>
    /// <param name="header">The tab header.</param>
    public void AddTab(string header)
    {
        var tabItem = new TabItem { Header = header };
        Tabs.Items.Add(tabItem);
        var scrollViewer = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Focusable = false
        };
        var stackPanel = new StackPanel { Orientation = Orientation.Vertical };
        scrollViewer.Content = stackPanel;
        tabItem.Content = scrollViewer;
        // Groups added later land in this tab.
        currentPanel = stackPanel;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private Label CreateCaption(string caption, string tooltip)
    {
        var label = new Label { Content = caption, ToolTip = tooltip, VerticalAlignment = VerticalAlignment.Top };
        return label;
    }

    private UIElement CreateEditor(string value)
    {
        var result = new TextBox();
        if (value != null) {
            result.Text = value;
        }

        result.Margin = new Thickness(2);
        return result;
    }

    private UIElement CreateEditor(bool value, string caption, string tooltip)
    {
        var result = new CheckBox
        {
            Content = caption,
            ToolTip = tooltip,
            VerticalAlignment = VerticalAlignment.Top,
            IsChecked = value,
            Margin = new Thickness(8, 4, 4, 4)
        };
        // Not focusable, so keyboard navigation skips check boxes.
        result.Focusable = false;
        return result;
    }

    /// <summary>
    ///     Gets the value associated with the given key.
    /// </summary>
    /// <param name="key">The key.</param>
    private object GetValue(string key)
    {
        // Unknown keys throw instead of returning null.
        if (!editors.ContainsKey(key)) {
            throw new InvalidOperationException(string.Format("Property {0} is unknown.", key));
        }

        if (editors[key] is TextBox) {
            // Text editors always return a string, whatever type was passed to AddProperty.
            return ((TextBox)editors[key]).Text;
        }

        if (editors[key] is CheckBox) {
            // Check boxes return a nullable bool, or its text for keys added as strings.
            if (isString.ContainsKey(key)) {
                return ((CheckBox)editors[key]).IsChecked?.ToString();
            }

            return ((CheckBox)editors[key]).IsChecked;
        }

        return null;
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }
}
