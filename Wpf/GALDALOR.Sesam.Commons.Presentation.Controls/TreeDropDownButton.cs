/*
 * A ComboTreeView that acts as a command source. A double click on a selected tree item, or a tree
 * item selection raised inside it, runs Command with CommandParameter when CanExecute allows it.
 * The static constructor sets the default style key and registers a class handler for
 * TreeViewItem.SelectedEvent on ComboTreeView, including events already handled. DropDownHeader
 * and DropDownHeaderTemplate are plain stored properties with no logic in this class.
 */
#region usings

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace GALDALOR.Sesam.Commons.Presentation.Controls;

public class TreeDropDownButton : ComboTreeView, ICommandSource
{
    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.Register("CommandParameter", typeof(object), typeof(TreeDropDownButton),
            new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command",
        typeof(ICommand), typeof(TreeDropDownButton),
        new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty CommandTargetProperty =
        DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(TreeDropDownButton),
            new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty DropDownHeaderProperty =
        DependencyProperty.Register("DropDownHeader", typeof(object), typeof(TreeDropDownButton),
            new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty DropDownHeaderTemplateProperty =
        DependencyProperty.Register("DropDownHeaderTemplate", typeof(DataTemplate), typeof(TreeDropDownButton),
            new FrameworkPropertyMetadata(null));

    static TreeDropDownButton()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeDropDownButton),
            new FrameworkPropertyMetadata(typeof(TreeDropDownButton)));

        // Registered on ComboTreeView, so the handler runs for every ComboTreeView instance and
        // then filters to TreeDropDownButton senders. The final true makes it run even when the
        // selection event was already handled.
        EventManager.RegisterClassHandler(typeof(ComboTreeView), TreeViewItem.SelectedEvent,
            new RoutedEventHandler(OnTreeViewItemSelected), true);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public IInputElement CommandTarget
    {
        get => (IInputElement)GetValue(CommandTargetProperty);
        set => SetValue(CommandTargetProperty, value);
    }

    public object DropDownHeader
    {
        get => GetValue(DropDownHeaderProperty);
        set => SetValue(DropDownHeaderProperty, value);
    }

    public DataTemplate DropDownHeaderTemplate
    {
        get => (DataTemplate)GetValue(DropDownHeaderTemplateProperty);
        set => SetValue(DropDownHeaderTemplateProperty, value);
    }

    protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
    {
        base.OnMouseDoubleClick(e);
        var originalSource = e.OriginalSource;
        // A double click finds the item under the pointer, and the command runs only if that item
        // is currently selected.
        var currentSelectedItem = GetParent(originalSource);
        if (currentSelectedItem != null) {
            var isSelected = currentSelectedItem.IsSelected;
            var command = Command;
            if (isSelected && command != null && command.CanExecute(CommandParameter)) {
                command.Execute(CommandParameter);
            }
        }
    }

    /// <summary>
    /// Resolves the clicked element to its item: the element itself if it is a TreeViewItem,
    /// otherwise its TemplatedParent when that is a TreeViewItem, else null. An element nested
    /// deeper in the item's template, whose templated parent is not the item, yields null.
    /// </summary>
    private static TreeViewItem GetParent(object originalSource)
    {
        if (originalSource is TreeViewItem) {
            return originalSource as TreeViewItem;
        }

        if (originalSource is FrameworkElement frameworkElement) {
            return frameworkElement.TemplatedParent as TreeViewItem;
        }

        return null;
    }

    /// <summary>
    /// The sender is the element the class handler is attached to, so for a plain ComboTreeView the
    /// cast gives null and nothing runs. CommandParameter is read twice, once for CanExecute and
    /// once for Execute.
    /// </summary>
    private static void OnTreeViewItemSelected(object sender, RoutedEventArgs args)
    {
        var button = sender as TreeDropDownButton;
        if (button != null) {
            var command = button.Command;
            if (command != null && command.CanExecute(button.CommandParameter)) {
                command.Execute(button.CommandParameter);
            }
        }
    }
}
