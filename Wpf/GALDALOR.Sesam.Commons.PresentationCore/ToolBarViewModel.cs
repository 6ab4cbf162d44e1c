/*
 * Builds a toolbar as an observable list of item view models that a view binds to. Each Add method
 * resolves text through the localizer and the icon through IconProvider, then adds a key gesture
 * and an automation id. It wraps any command with telemetry under the toolbar event source,
 * appends the item and returns it for further setup. Toggle, radio and combo items carry no
 * command. Instead they hold a data context and member names taken from expressions, so the view
 * can bind to them.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Media;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// View model for tool bar.
   /// </summary>
   public class ToolBarViewModel
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="ToolBarViewModel"/> class.
      /// </summary>
      /// <param name="stringProvider">The string provider.</param>
      /// <param name="iconProvider">The icon provider.</param>
      /// <param name="telemetryLogger">The telemetry logger used to trace toolbar usage (optional).</param>
      public ToolBarViewModel(ILocalizable stringProvider, object iconProvider, ITelemetryLogger? telemetryLogger = null)
      {
         this.stringProvider = stringProvider;
         this.iconProvider = iconProvider;
         this.telemetryLogger = telemetryLogger;
            
         // Items is created once here and never replaced, since its setter is private. Clear
         // empties the same collection instead of swapping it.
         this.Items = new ObservableCollection<ToolBarItemViewModel>();
      }

      #region Public Properties

      public ObservableCollection<ToolBarItemViewModel> Items { get; private set; }

      #endregion

      #region Public Methods

      /// <summary>
      /// A null execute leaves the button with no command. The telemetry name is the text key's
      /// string form or, failing that, the execute method's name: text null with execute this.Save
      /// gives "Save".
      /// </summary>
      public ToolBarButtonViewModel AddButton(object icon, Action execute, Func<bool>? canExecute = null,
         Key key = Key.None, ModifierKeys modifierKeys = ModifierKeys.None,
         object? text = null, object? description = null,
         bool localized = true, object? automationId = null)
      {
         var button = new ToolBarButtonViewModel
         {
            Text = this.GetString(text, localized),
            Description = this.GetString(description, localized),
            Icon = this.GetIcon(icon),
            Command = execute is null ? null :
               new DelegateCommand(execute, canExecute).WithTelemetry(text?.ToString() ?? execute.Method.Name, this.telemetryLogger, TelemetryEventSources.ToolBar),
            InputGesture = new KeyGesture(key, modifierKeys),
            AutomationId = MenuItemViewModel.CreateAutomationId(localized, text ?? description, icon, automationId)
         };

         this.Items.Add(button);

         return button;
      }

      /// <summary>
      /// The given command is wrapped for telemetry under the text's string form, or "unknown" when
      /// no text is given.
      /// </summary>
      public ToolBarButtonViewModel AddButton(object icon, ICommand? command,
         Key key = Key.None, ModifierKeys modifierKeys = ModifierKeys.None,
         object? text = null, object? description = null,
         bool localized = true, object? automationId = null)
      {
         var button = new ToolBarButtonViewModel
         {
            Text = this.GetString(text, localized),
            Description = this.GetString(description, localized),
            Icon = this.GetIcon(icon),
            Command = command.WithTelemetry(text?.ToString() ?? "unknown", this.telemetryLogger, TelemetryEventSources.ToolBar),
            InputGesture = new KeyGesture(key, modifierKeys),
            AutomationId = MenuItemViewModel.CreateAutomationId(localized, text ?? description, icon, automationId)
         };

         this.Items.Add(button);

         return button;
      }

      /// <summary>
      /// Unlike the other overloads, automationId precedes iconPath and localized comes last, so
      /// positional callers must follow this order. A non-null iconPath overrides icon when the
      /// image is resolved. The parameter is stored on the item next to the typed command.
      /// </summary>
      public ToolBarButtonViewModel AddButton<T>(object icon, T commandParameter,
         Action<T>? execute, Func<T, bool>? canExecute = null,
         Key key = Key.None, ModifierKeys modifierKeys = ModifierKeys.None,
         object? text = null, object? description = null, string? automationId = null, string? iconPath = null,
         bool localized = true)
      {
         var button = new ToolBarButtonViewModel
         {
            Text = this.GetString(text, localized),
            Description = this.GetString(description, localized),
            Icon = this.GetIcon(icon, iconPath),
            Command = execute is null ? null :
               new DelegateCommand<T>(execute, canExecute).WithTelemetry(text?.ToString() ?? execute.Method.Name, this.telemetryLogger, TelemetryEventSources.ToolBar),
            CommandParameter = commandParameter,
            InputGesture = new KeyGesture(key, modifierKeys),
            AutomationId = MenuItemViewModel.CreateAutomationId(localized, text ?? description, icon, automationId)
         };

         this.Items.Add(button);

         return button;
      }

      public ToolBarRadioButtonViewModel AddRadioButton<T1, T2>(object icon, T1 instance,
         Expression<Func<T1, T2>> memberAccessExpression, T2 checkedValue, string groupName,
         Key key = Key.None, ModifierKeys modifierKeys = ModifierKeys.None,
         object? text = null, object? description = null, string? iconPath = null,
         object? automationId = null,
         bool localized = true)
      {
         // No command is created. The item instead holds instance as its data context, the member
         // name from the expression, the value that member must hold for the button to be checked,
         // and the group name.
         var memberName = ExpressionUtilities.GetName(memberAccessExpression);

         var radioButton = new ToolBarRadioButtonViewModel
         {
            Text = this.GetString(text, localized),
            Description = this.GetString(description, localized),
            Icon = this.GetIcon(icon, iconPath),
            DataContext = instance,
            IsCheckedPath = memberName,
            CheckedValue = checkedValue,
            GroupName = groupName,
            InputGesture = new KeyGesture(key, modifierKeys),
            AutomationId = MenuItemViewModel.CreateAutomationId(localized, text ?? description, icon, automationId)
         };

         this.Items.Add(radioButton);

         return radioButton;
      }

      public ToolBarSeparatorViewModel AddSeparator()
      {
         var separator = new ToolBarSeparatorViewModel();
         this.Items.Add(separator);
         return separator;
      }

      public ToolBarToggleButtonViewModel AddToggleButton<T>(object icon, T instance,
         Expression<Func<T, bool>> memberAccessExpression,
         Key key = Key.None, ModifierKeys modifierKeys = ModifierKeys.None,
         object? text = null, object? description = null,
         bool localized = true, object? automationId = null)
      {
         // Works like the radio button, but the member is a bool, so its own value is the checked
         // state. The icon is resolved without an icon path.
         var memberName = ExpressionUtilities.GetName(memberAccessExpression);

         var toggleButton = new ToolBarToggleButtonViewModel
         {
            Text = this.GetString(text, localized),
            Description = this.GetString(description, localized),
            Icon = this.GetIcon(icon),
            DataContext = instance,
            IsCheckedPath = memberName,
            InputGesture = new KeyGesture(key, modifierKeys),
            AutomationId = MenuItemViewModel.CreateAutomationId(localized, text ?? description, icon, automationId)
         };

         this.Items.Add(toggleButton);

         return toggleButton;
      }

      public ToolBarComboBoxViewModel AddComboBox<T, TI>(T instance,
         Expression<Func<T, TI>> selectedItemExpression,
         Expression<Func<T, IEnumerable<TI>>> itemsSourceExpression,
         object? description = null,
         bool localized = true,
         object? automationId = null)
      {
         // Both member names come from the expressions. The combo box gets no text or icon, so its
         // automation id is built from the description alone, with null in place of the icon.
         var selectedItemMemberName = ExpressionUtilities.GetName(selectedItemExpression);
         var itemsMemberName = ExpressionUtilities.GetName(itemsSourceExpression);

         var comboBox = new ToolBarComboBoxViewModel
         {
            Description = this.GetString(description, localized),
            DataContext = instance,
            SelectedItemPath = selectedItemMemberName,
            ItemsSourcePath = itemsMemberName,
            AutomationId = MenuItemViewModel.CreateAutomationId(localized, description, null, automationId)
         };

         this.Items.Add(comboBox);

         return comboBox;
      }

      public void Clear()
      {
         this.Items.Clear();
      }

      public bool IsLastItemSeparator()
      {
         // An empty toolbar counts as ending in a separator, so TryAddSeparator neither starts a
         // toolbar with one nor doubles one. [] and [button, separator] give true; [button] gives
         // false.
         return (this.Items.Count == 0) || this.Items[^1] is ToolBarSeparatorViewModel;
      }

      /// <summary>
      /// Tries to add a separator to the tool bar, only if the last item is not a separator.
      /// </summary>
      public ToolBarSeparatorViewModel? TryAddSeparator()
      {
         if (this.IsLastItemSeparator())
         {
            return null;
         }
            
         return this.AddSeparator();
      }

      /// <summary>
      /// Unlocalized keys come back as their string form. Localized keys are looked up by their
      /// string form, so an enum value is looked up by its name. A null key or a missing localizer
      /// gives null.
      /// </summary>
      private string? GetString(object? key, bool localized = true)
      {
         if (!localized)
         {
            return key?.ToString();
         }

         if (this.stringProvider is null || key == null)
         {
            return null;
         }

         return this.stringProvider.GetLocalizedString(key.ToString()!);
      }

      private ImageSource? GetIcon(object? icon, string? iconPath = null)
      {
         // An explicit icon path takes precedence over the icon argument, even when icon is null.
         if (iconPath != null)
         {
            return IconProvider.GetIcon(iconPath);
         }

         if (icon is null)
         {
            return null;
         }

         string? iconKey = icon.ToString();

         // A key containing a backslash, or a missing icon provider, uses the one-argument lookup.
         // For example, "Icons\Save.png" skips the provider even when one is set.
         if (this.iconProvider is null || iconKey!.Contains(@"\"))
         {
            return IconProvider.GetIcon(iconKey!);
         }

         return IconProvider.GetIcon(iconKey!, this.iconProvider);
      }

      #endregion

      /// <summary>
      /// These are declared nullable, so GetString and GetIcon check them for null before use.
      /// </summary>
      private readonly ILocalizable? stringProvider;
      private readonly object? iconProvider;
      private readonly ITelemetryLogger? telemetryLogger;
   }
}
