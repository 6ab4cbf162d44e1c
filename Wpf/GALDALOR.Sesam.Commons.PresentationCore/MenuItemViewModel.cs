/*
 * Models one node of a menu tree for data binding. Children are created through the Add overloads,
 * which pass on the parent's string provider, icon source object, localization context and
 * telemetry logger, so a whole tree localizes text and finds icons the same way as its root. Each
 * Add turns a text key into a localized header, an icon and an automation id, wraps any command
 * with telemetry, and appends the child to Items. Separators are MenuSeparatorViewModel entries,
 * and TryAddSeparator keeps them from coming first or twice in a row.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore;

public class MenuItemViewModel : ObservableObject
{
    /// <summary>
    /// Only the runtime type matters: IconProvider looks up icons in that type's assembly, and null
    /// means IconProvider's own assembly.
    /// </summary>
    private readonly object iconProvider;
    /// <summary>
    /// The type passed to the string provider with each key. It defaults to the string provider's
    /// own type.
    /// </summary>
    private readonly Type localizationContext;
    private readonly ILocalizable stringProvider;
    /// <summary>
    /// May be null. It is handed on to every child and every telemetry wrapper.
    /// </summary>
    private readonly ITelemetryLogger telemetryLogger;

    private string header;

    private bool isChecked;

    private InputGesture inputGesture;

    /// <summary>
    /// Constructs a new <see cref="MenuItemViewModel"/>.
    /// </summary>
    /// <param name="stringProvider"></param>
    /// <param name="iconProvider"></param>
    /// <param name="localizationContext"></param>
    public MenuItemViewModel(ILocalizable stringProvider,
                             object iconProvider,
                             Type localizationContext = null,
                             ITelemetryLogger telemetryLogger = null)
    {
        // Items exists from construction, so the Add methods and CommandHelper's recursive walk
        // can rely on it.
        Items = new ObservableCollection<MenuItemViewModel>();
        this.stringProvider = stringProvider;
        this.iconProvider = iconProvider;
        this.localizationContext = localizationContext ?? stringProvider?.GetType();
        this.telemetryLogger = telemetryLogger;
    }

    /// <summary>
    /// Command executed when the menu item is clicked, if any.
    /// </summary>
    public ICommand Command { get; private set; }

    /// <summary>
    /// Command parameters for command executed when the menu item is clicked, if any.
    /// </summary>
    public object CommandParameter { get; set; }

    /// <summary>
    /// Text displayed as the header of the menu item.
    /// </summary>
    public string Header
    {
        get => header;
        set => SetValue(ref header, value);
    }

    /// <summary>
    /// Identifier which can be used for accessing functionality of the menu item programmatically or via UI automation.
    /// </summary>
    public string AutomationId { get; set; }

    /// <summary>
    /// Icon provided as the icon of the menu item, if any.
    /// </summary>
    public ImageSource Icon { get; set; }

    /// <summary>
    /// Input gesture shown for the menu item, if any.
    /// </summary>
	public InputGesture InputGesture
    {
        // A stored gesture wins unless it is null or a KeyGesture with Key.None. In those cases,
        // if the command is a RoutedUICommand after any TelemetryCommandWrapper is unwrapped, that
        // command's first KeyGesture is used. The Add methods always store a KeyGesture with
        // Key.None by default, so an item added without a key shows the routed command's own
        // shortcut, such as Ctrl+C for a copy command; otherwise it keeps the Key.None gesture.
        get
        {
            // Remove keyboardgestures without key and fetch key from command (translation)
            var inputGesture = this.inputGesture as KeyGesture;
            if ((inputGesture != null && inputGesture.Key == Key.None)
                || this.inputGesture == null)
            {
                // First fetch TelemetryCommandWrapper since it is a deceptive RoutedUICommand
                var wrapper = Command as TelemetryCommandWrapper;
                var commandWrapper = (wrapper != null ? wrapper.InnerCommand : Command) as RoutedUICommand;
                if (commandWrapper != null)
                {
                    return commandWrapper.InputGestures.OfType<KeyGesture>().FirstOrDefault() ?? this.inputGesture;
                }
            }

            return this.inputGesture;
        }
        set => this.inputGesture = value;
    }

    /// <summary>
    /// Indicates whether this menu item is checked.
    /// </summary>
    public bool IsChecked
    {
        get { return isChecked; }
        set
        {
            SetValue(ref isChecked, value);
        }
    }

    /// <summary>
    /// Collection of sub-menu items, if any.
    /// </summary>
    public ObservableCollection<MenuItemViewModel> Items { get; private set; }

    /// <summary>
    /// Arbitrary data bound to this menu item.
    /// </summary>
    public Object Tag { get;  set; }
    
    /// <summary>
    /// Header format strings, resolved through the same string provider and context as the item
    /// text, with {0} receiving the item text.
    /// </summary>
    public enum LocalizationKeys
    {
        MenuItemPrefixAdd,
        MenuItemPrefixView
    }

    /// <summary>
    /// With icon true and no iconName, the text key also serves as the icon name, so the key Open
    /// looks for an icon named Open in the icon source's assembly. A command is built only when
    /// execute or canExecute is given. Otherwise the item has no command, and CommandHelper adds no
    /// binding for it.
    /// </summary>
    public MenuItemViewModel Add(object text,
                                 Action execute = null,
                                 Func<bool> canExecute = null,
                                 Key key = Key.None,
                                 ModifierKeys modifierKeys = ModifierKeys.None,
                                 bool localized = true,
                                 bool icon = true,
                                 bool check = false,
                                 object iconName = null)
    {
        if (icon && iconName == null)
        {
            iconName = text;
        }

        var menuItem = new MenuItemViewModel(stringProvider, iconProvider, localizationContext, telemetryLogger)
        {
            Header = GetString(text, localized),
            Icon = GetIcon(iconName),
            Command = execute != null || canExecute != null ? CreateCommand(execute, canExecute, GetString(text, localized)) : null,
            IsChecked = check,
            InputGesture = new KeyGesture(key, modifierKeys),
            AutomationId = CreateAutomationId(localized, text)
        };
        Items.Add(menuItem);
        return menuItem;
    }

    /// <summary>
    /// The given command is passed through WithTelemetry with the localized header as its name, and
    /// the result becomes Command.
    /// </summary>
    public MenuItemViewModel Add(object text,
                                 ICommand command,
                                 Key key = Key.None,
                                 ModifierKeys modifierKeys = ModifierKeys.None,
                                 bool localized = true,
                                 bool icon = true,
                                 bool check = false,
                                 object iconName = null)
    {
        if (icon && iconName == null)
        {
            iconName = text;
        }

        var menuItem = new MenuItemViewModel(stringProvider, iconProvider, localizationContext, telemetryLogger)
        {
            Header = GetString(text, localized),
            Icon = GetIcon(iconName),
            Command = WrapCommand(command, GetString(text, localized)),
            IsChecked = check,
            InputGesture = new KeyGesture(key, modifierKeys),
            AutomationId = CreateAutomationId(localized, text)
        };
        Items.Add(menuItem);
        return menuItem;
    }

    /// <summary>
    /// The header is the localized MenuItemPrefixAdd format with the item text in place of {0}; if
    /// that string were "Add {0}" and the text "Node", the header would be "Add Node". The same
    /// header names the telemetry command. An iconPath takes priority over iconName and goes
    /// through IconProvider.GetIcon(string), meaning the default assembly, or a file when the path
    /// has a backslash. An explicit automationId replaces the generated one.
    /// </summary>
    public MenuItemViewModel Add<T>(object text,
                                 T commandParameter,
                                 Action<T> execute,
                                 Func<T, bool> canExecute = null,
                                 Key key = Key.None,
                                 ModifierKeys modifierKeys = ModifierKeys.None,
                                 bool localized = true,
                                 bool icon = true,
                                 bool check = false,
                                 object iconName = null,
                                 String iconPath = null,
                                 object automationId = null)
    {
        if (icon && iconName == null)
        {
            iconName = text;
        }

        var modelText = string.Format(GetString(LocalizationKeys.MenuItemPrefixAdd), GetString(text, localized));
        var menuItem = new MenuItemViewModel(stringProvider, iconProvider, localizationContext, telemetryLogger)
        {
            Header = modelText,
            Icon = iconPath != null ? IconProvider.GetIcon(iconPath) : GetIcon(iconName),
            Command = (execute != null || canExecute != null) ? CreateCommand(execute, canExecute, modelText) : null,
            CommandParameter = commandParameter,
            IsChecked = check,
            InputGesture = new KeyGesture(key, modifierKeys),
            AutomationId = CreateAutomationId(localized, text, null, automationId)
        };
        Items.Add(menuItem);
        return menuItem;
    }

    /// <summary>
    /// Works like the other generic Add, except that the View prefix format is applied only when
    /// viewFilePefix is true; otherwise the header is the plain text.
    /// </summary>
    public MenuItemViewModel Add<T>(object text,
                                 T commandParameter,
                                 Action<T> execute,
                                 bool viewFilePefix, 
                                 Func<T, bool> canExecute = null,
                                 Key key = Key.None,
                                 ModifierKeys modifierKeys = ModifierKeys.None,
                                 bool localized = true,
                                 bool icon = true,
                                 bool check = false,
                                 object iconName = null,
                                 String iconPath = null,
                                 object automationId = null)
    {
        if (icon && iconName == null)
        {
            iconName = text;
        }

        // Add select prefix or view prefix.
        var modelText = viewFilePefix ? string.Format(GetString(LocalizationKeys.MenuItemPrefixView), GetString(text, localized)) : GetString(text, localized); 
        var menuItem = new MenuItemViewModel(stringProvider, iconProvider, localizationContext, telemetryLogger)
        {
            Header = modelText,
            Icon = iconPath != null ? IconProvider.GetIcon(iconPath) : GetIcon(iconName),
            Command = (execute != null || canExecute != null) ? CreateCommand(execute, canExecute, modelText) : null,
            CommandParameter = commandParameter,
            IsChecked = check,
            InputGesture = new KeyGesture(key, modifierKeys),
            AutomationId = CreateAutomationId(localized, text, null, automationId)
        };
        Items.Add(menuItem);
        return menuItem;
    }

    public void AddSeparator()
    {
        var model = new MenuSeparatorViewModel();
        Items.Add(model);
    }

    public void Clear()
    {
        Items.Clear();
    }

    /// <summary>
    /// An empty list counts as ending in a separator, so TryAddSeparator never puts a separator
    /// first.
    /// </summary>
    public bool IsLastItemSeparator()
    {
        if (Items.Count == 0)
        {
            return true;
        }
        return Items[Items.Count - 1] is MenuSeparatorViewModel;
    }

    /// <summary>
    /// Returns the header, which is null for a separator.
    /// </summary>
    public override string ToString()
    {
        return Header;
    }

    /// <summary>
    /// Adds a separator only after a non-separator item, which also prevents two in a row.
    /// </summary>
    public void TryAddSeparator()
    {
        if (IsLastItemSeparator())
        {
            return;
        }

        AddSeparator();
    }

    /// <summary>
    /// Precedence is automationId, then name, then alternativeName, and it throws only when all
    /// three are null. A localized name is prefixed with its type's full name, so an enum value
    /// Open of type N.Keys gives "N.Keys:Open" and equal texts from different key types stay
    /// distinct. An unlocalized name is used as its plain string.
    /// </summary>
    protected internal static string CreateAutomationId(bool localized, object name, object alternativeName = null, object automationId = null)
    {
        if (name == null && alternativeName == null && automationId == null)
        {
            throw new ArgumentNullException(nameof(alternativeName), "Either 'name' or 'alternativeName' identifier must be specified.");
        }

        if (automationId != null)
        {
            return automationId.ToString();
        }

        if (name != null)
        {
            return localized 
                ? $"{name.GetType()}:{name}" 
                : name.ToString();
        }

        return alternativeName.ToString();
    }

    /// <summary>
    /// Telemetry is tagged with the command name and, unless another source is given, the context
    /// menu item source.
    /// </summary>
    private ICommand CreateCommand(Action execute, Func<bool> canExecute, string commandName,
                                   TelemetryEventSources telemetryEventSource = TelemetryEventSources.ContextMenuItem)
    {
        return new DelegateCommand(execute, canExecute, true).WithTelemetry(commandName, telemetryLogger, telemetryEventSource);
    }

    private ICommand CreateCommand<T>(Action<T> execute, Func<T, bool> canExecute, string commandName,
                                   TelemetryEventSources telemetryEventSource = TelemetryEventSources.ContextMenuItem)
    {
        return new DelegateCommand<T>(execute, canExecute, true).WithTelemetry(commandName, telemetryLogger, telemetryEventSource);
    }

    private ICommand WrapCommand(ICommand command, string commandName,
                                 TelemetryEventSources telemetryEventSource = TelemetryEventSources.ContextMenuItem)
    {
        return command.WithTelemetry(commandName, telemetryLogger, telemetryEventSource);
    }

    /// <summary>
    /// Converts the key to a string and resolves it in the icon source object's assembly, or in the
    /// default assembly when that object is null. A null key gives no icon.
    /// </summary>
    private ImageSource GetIcon(object iconName)
    {
        return iconName == null
                    ? null
                    : IconProvider.GetIcon(iconName.ToString(), iconProvider);
    }

    /// <summary>
    /// Unlocalized keys, and any key when there is no string provider, fall back to ToString, and a
    /// null key gives null. Otherwise the provider translates the key's string form within
    /// localizationContext.
    /// </summary>
    private string GetString(object key, bool localized = true)
    {
        if (!localized)
        {
            return key?.ToString();
        }

        return stringProvider == null || key == null
                    ? key?.ToString()
                    : stringProvider.GetLocalizedString(localizationContext, key.ToString());
    }
}
