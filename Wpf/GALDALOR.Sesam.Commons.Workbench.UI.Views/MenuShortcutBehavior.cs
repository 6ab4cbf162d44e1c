/*
 * Turns the keyboard gestures of a BrowserViewModel's context menu items into KeyBindings on any
 * element that carries the attached RegisterMenuShortcuts flag. Setting the flag to true hooks
 * Loaded and Unloaded. The first load reads the element's DataContext, registers the bindings and
 * listens for ContextMenuItems changes so it can rebuild them. A static dictionary keyed by
 * element holds the bindings each element received, so a rebuild or an unload removes exactly
 * those. Unload drops the entry, and a later load sees that the entry is missing and registers
 * again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views;

/// <summary>
/// Behavior to activate keyboard shortcuts based on ContextMenuItems in BrowserViewModel.
/// </summary>
public static class MenuShortcutBehavior
{
    /// <summary>
    /// Maps each element to the InputBindings this class added to it; the entry exists only between
    /// a registration and the next unload of that element.
    /// </summary>
    private static readonly Dictionary<FrameworkElement, List<InputBinding>> RegisteredShortcuts = new();

    /// <summary>
    /// Dependency property to register menu shortcuts.
    /// </summary>
    public static readonly DependencyProperty RegisterMenuShortcutsProperty =
        DependencyProperty.RegisterAttached(
            "RegisterMenuShortcuts",
            typeof(bool),
            typeof(MenuShortcutBehavior),
            new PropertyMetadata(false, OnRegisterMenuShortcutsChanged));

    public static bool GetRegisterMenuShortcuts(UIElement element)
    {
        return (bool)element.GetValue(RegisterMenuShortcutsProperty);
    }

    public static void SetRegisterMenuShortcuts(UIElement element, bool value)
    {
        element.SetValue(RegisterMenuShortcutsProperty, value);
    }

    private static void OnRegisterMenuShortcutsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only a change to true on a FrameworkElement wires the handlers; false and other
        // DependencyObjects return here without touching bindings that already exist.
        if (d is not FrameworkElement element || (bool)e.NewValue is false)
        {
            return;
        }

        // Element_Loaded is added before the lambda below, so on the first load it registers
        // first, and the lambda then finds the dictionary entry and does nothing.
        element.Loaded += Element_Loaded;
        element.Unloaded += (s, _) =>
        {
            // The InputBindings already added are removed from the element together with the
            // dictionary entry.
            if (s is FrameworkElement fe && RegisteredShortcuts.TryGetValue(fe, out List<InputBinding> shortcuts))
            {
                foreach (InputBinding binding in shortcuts)
                {
                    fe.InputBindings.Remove(binding);
                }

                RegisteredShortcuts.Remove(fe);
            }
        };
        element.Loaded += (s, _) =>
        {
            // Restores the shortcuts removed at unload when the element is loaded again.
            if (s is FrameworkElement fe && !RegisteredShortcuts.ContainsKey(fe) && fe.DataContext is BrowserViewModel vm)
            {
                RegisterShortcuts(fe, vm);
            }
        };
    }

    private static void Element_Loaded(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement element)
        {
            return;
        }

        // Detaching itself keeps the ViewModel's PropertyChanged subscription to one per wiring,
        // even though the element can be loaded many times.
        element.Loaded -= Element_Loaded;

        object dataContext = element.DataContext;
        if (dataContext is BrowserViewModel viewModel)
        {
            RegisterShortcuts(element, viewModel);
            viewModel.PropertyChanged += (_, args) =>
            {
                if (args.PropertyName == nameof(BrowserViewModel.ContextMenuItems))
                {
                    // A replaced ContextMenuItems collection rebuilds all bindings for the element
                    // from scratch.
                    RegisterShortcuts(element, viewModel);
                }
            };
        }
    }

    private static void RegisterShortcuts(FrameworkElement element, BrowserViewModel viewModel)
    {
        // Remove previous shortcuts
        if (RegisteredShortcuts.TryGetValue(element, out List<InputBinding> oldShortcuts))
        {
            foreach (InputBinding binding in oldShortcuts)
            {
                element.InputBindings.Remove(binding);
            }
        }

        List<InputBinding> newShortcuts = [];
        // The entry is replaced before the walk, so this new list is what the next rebuild or
        // unload removes.
        RegisteredShortcuts[element] = newShortcuts;

        foreach (MenuItemViewModel menuItem in viewModel.ContextMenuItems)
        {
            ProcessMenuItem(element, menuItem, newShortcuts);
        }
    }

    private static void ProcessMenuItem(FrameworkElement element, MenuItemViewModel menuItem, List<InputBinding> shortcuts)
    {
        if (menuItem is MenuSeparatorViewModel)
        {
            return;
        }

        // We process the current item even if it HAS sub-items.
        if (menuItem.Command is not null)
        {
            // Only a KeyGesture with a real key becomes a binding; for example Ctrl+S yields Key=S
            // and Modifiers=Control bound to the item's Command, while other gesture types or
            // Key.None add nothing.
            if (menuItem.InputGesture is KeyGesture {Key: not Key.None } gesture)
            {
                var binding = new KeyBinding
                {
                    Key = gesture.Key,
                    Modifiers = gesture.Modifiers,
                    Command = menuItem.Command
                };
                    
                element.InputBindings.Add(binding);
                // Tracking the binding here is what lets RegisterShortcuts and the Unloaded
                // handler remove it later.
                shortcuts.Add(binding);
            }
        }

        // Recursive call
        foreach (MenuItemViewModel child in menuItem.Items)
        {
            ProcessMenuItem(element, child, shortcuts);
        }
    }
}
