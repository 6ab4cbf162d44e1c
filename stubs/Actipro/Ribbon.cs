// Stand-in for the Actipro ribbon for WPF (see Actipro.csproj), written from its callers.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon")]
[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon.Controls")]
[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives
{
    /// <summary>The properties every ribbon control carries.</summary>
    public class ControlBase : ContentControl
    {
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ControlBase));
        public static readonly DependencyProperty IdProperty = DependencyProperty.Register("Id", typeof(string), typeof(ControlBase));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(ControlBase),
            new PropertyMetadata(null, (d, e) => ((ControlBase)d).Content = e.NewValue));
        public static readonly DependencyProperty ImageSourceLargeProperty = DependencyProperty.Register("ImageSourceLarge", typeof(ImageSource), typeof(ControlBase));
        public static readonly DependencyProperty ImageSourceSmallProperty = DependencyProperty.Register("ImageSourceSmall", typeof(ImageSource), typeof(ControlBase));
        public static readonly DependencyProperty KeyTipAccessTextProperty = DependencyProperty.Register("KeyTipAccessText", typeof(string), typeof(ControlBase));
        public static readonly DependencyProperty ScreenTipHeaderProperty = DependencyProperty.Register("ScreenTipHeader", typeof(object), typeof(ControlBase),
            new PropertyMetadata(null, (d, e) => ((ControlBase)d).ToolTip = e.NewValue));
        public static readonly DependencyProperty ScreenTipDescriptionProperty = DependencyProperty.Register("ScreenTipDescription", typeof(object), typeof(ControlBase));
        public static readonly DependencyProperty ScreenTipFooterProperty = DependencyProperty.Register("ScreenTipFooter", typeof(object), typeof(ControlBase));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ControlBase));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ControlBase));

        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public ImageSource ImageSourceLarge { get => (ImageSource)GetValue(ImageSourceLargeProperty); set => SetValue(ImageSourceLargeProperty, value); }
        public ImageSource ImageSourceSmall { get => (ImageSource)GetValue(ImageSourceSmallProperty); set => SetValue(ImageSourceSmallProperty, value); }
        public string KeyTipAccessText { get => (string)GetValue(KeyTipAccessTextProperty); set => SetValue(KeyTipAccessTextProperty, value); }
        public object ScreenTipHeader { get => GetValue(ScreenTipHeaderProperty); set => SetValue(ScreenTipHeaderProperty, value); }
        public object ScreenTipDescription { get => GetValue(ScreenTipDescriptionProperty); set => SetValue(ScreenTipDescriptionProperty, value); }
        public object ScreenTipFooter { get => GetValue(ScreenTipFooterProperty); set => SetValue(ScreenTipFooterProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    }

    /// <summary>A clickable ribbon control: a click runs its Command with its CommandParameter.</summary>
    public class ButtonBase : ControlBase
    {
        public static readonly DependencyProperty InputGestureTextProperty = DependencyProperty.Register("InputGestureText", typeof(string), typeof(ButtonBase));

        public string InputGestureText { get => (string)GetValue(InputGestureTextProperty); set => SetValue(InputGestureTextProperty, value); }

        public event RoutedEventHandler Click;

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Click?.Invoke(this, new RoutedEventArgs());
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
            if (Command is RoutedCommand routed)
            {
                if (routed.CanExecute(CommandParameter, this)) routed.Execute(CommandParameter, this);
            }
            else if (Command?.CanExecute(CommandParameter) == true)
            {
                Command.Execute(CommandParameter);
            }
        }
    }

    /// <summary>A ribbon control holding other controls.</summary>
    public class ItemsControlBase : ItemsControl
    {
        public static readonly DependencyProperty IdProperty = DependencyProperty.Register("Id", typeof(string), typeof(ItemsControlBase));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(ItemsControlBase));
        public static readonly DependencyProperty ImageSourceLargeProperty = DependencyProperty.Register("ImageSourceLarge", typeof(ImageSource), typeof(ItemsControlBase));
        public static readonly DependencyProperty ImageSourceSmallProperty = DependencyProperty.Register("ImageSourceSmall", typeof(ImageSource), typeof(ItemsControlBase));
        public static readonly DependencyProperty ScreenTipHeaderProperty = DependencyProperty.Register("ScreenTipHeader", typeof(object), typeof(ItemsControlBase));
        public static readonly DependencyProperty ScreenTipDescriptionProperty = DependencyProperty.Register("ScreenTipDescription", typeof(object), typeof(ItemsControlBase));
        public static readonly DependencyProperty ScreenTipFooterProperty = DependencyProperty.Register("ScreenTipFooter", typeof(object), typeof(ItemsControlBase));
        public static readonly DependencyProperty KeyTipAccessTextProperty = DependencyProperty.Register("KeyTipAccessText", typeof(string), typeof(ItemsControlBase));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ItemsControlBase));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ItemsControlBase));

        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    }

    public class MenuItem : ButtonBase
    {
    }
}

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;

    public class Button : ButtonBase
    {
    }

    public class ToggleMinimizationButton : ButtonBase
    {
    }

    public class ComboBox : System.Windows.Controls.ComboBox
    {
        public object ScreenTipHeader { get => ToolTip; set => ToolTip = value; }
        public object ScreenTipDescription { get; set; }

        public static readonly DependencyProperty IdProperty = ControlBase.IdProperty.AddOwner(typeof(ComboBox));
        public static readonly DependencyProperty LabelProperty = ControlBase.LabelProperty.AddOwner(typeof(ComboBox));

        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
    }

    /// <summary>A button that drops down its popup content (a Menu or any control).</summary>
    public class PopupButton : ButtonBase
    {
        public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register("PopupContent", typeof(object), typeof(PopupButton));

        public object PopupContent { get => GetValue(PopupContentProperty); set => SetValue(PopupContentProperty, value); }

        /// <summary>
        /// This is a plain stored value, so setting it opens or closes nothing in this stub. In
        /// Actipro, setting IsPopupOpen shows or hides the button's popup.
        /// </summary>
        public bool IsPopupOpen { get; set; }
    }

    public class Menu : ItemsControlBase
    {
    }

    public enum VariantSize
    {
        Collapsed,
        Small,
        Medium,
        Large,
    }

    public class Group : ItemsControlBase
    {
        public VariantSize VariantSize { get; set; } = VariantSize.Large;
    }

    /// <summary>A ribbon tab; its Items are its groups.</summary>
    public class Tab : ItemsControlBase
    {
        public Tab()
        {
            ItemsSource = Items;
        }

        public new System.Collections.ObjectModel.ObservableCollection<Group> Items { get; } = new System.Collections.ObjectModel.ObservableCollection<Group>();
    }

    public class ContextualTabGroup : ItemsControlBase
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ContextualTabGroup));
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(ContextualTabGroup));

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }
    }

    public class BackstageTab : ControlBase
    {
    }

    /// <summary>The application menu shown full-window over the ribbon.</summary>
    public class Backstage : ItemsControlBase
    {
    }
}

namespace ActiproSoftware.Windows.Controls.Ribbon.Input
{
    /// <summary>A routed command of the ribbon; CheckableCommandParameter carries a toggle's state.</summary>
    public class RibbonCommand : RoutedUICommand
    {
    }

    public class CheckableCommandParameter
    {
        public bool Handled { get; set; }
        public bool? IsChecked { get; set; }
        public object Tag { get; set; }
    }
}

namespace ActiproSoftware.Windows.Controls.Ribbon.UI
{
    public static class CloneService
    {
        /// <summary>A copy of a ribbon control (its type and its ribbon properties), for a second place in the ribbon.</summary>
        public static object CreateClone(object source)
        {
            var clone = (DependencyObject)Activator.CreateInstance(source.GetType());
            foreach (var property in new[] { Controls.Primitives.ControlBase.IdProperty, Controls.Primitives.ControlBase.LabelProperty,
                         Controls.Primitives.ControlBase.ImageSourceSmallProperty, Controls.Primitives.ControlBase.ImageSourceLargeProperty,
                         Controls.Primitives.ControlBase.CommandProperty, Controls.Primitives.ControlBase.CommandParameterProperty })
            {
                if (source is Controls.Primitives.ControlBase control) clone.SetValue(property, control.GetValue(property));
            }
            return clone;
        }
    }
}

namespace ActiproSoftware.Windows.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>Removes every item that matches; returns how many went.</summary>
        public static int RemoveAll<T>(this IList<T> list, Func<T, bool> match)
        {
            var removed = 0;
            for (var i = list.Count - 1; i >= 0; i--)
            {
                if (match(list[i]))
                {
                    list.RemoveAt(i);
                    removed++;
                }
            }
            return removed;
        }
    }
}

namespace ActiproSoftware.Windows.Controls.Ribbon
{
    /// <summary>The ribbon bar: its tabs, contextual tab groups, application menu and quick access toolbar.</summary>
    public class Ribbon : ItemsControl
    {
        public ObservableCollection<Tab> Tabs { get; } = new ObservableCollection<Tab>();
        public ObservableCollection<ContextualTabGroup> ContextualTabGroups { get; } = new ObservableCollection<ContextualTabGroup>();
        public ObservableCollection<UIElement> QuickAccessToolBarItems { get; } = new ObservableCollection<UIElement>();
        public ObservableCollection<UIElement> QuickAccessToolBarCommonItems { get; } = new ObservableCollection<UIElement>();

        /// <summary>The controls shown beside the tab headers.</summary>
        public ObservableCollection<object> TabPanelItems { get; } = new ObservableCollection<object>();

        /// <summary>The tabs shown: the plain tabs and those of the active contextual groups.</summary>
        public IEnumerable<Tab> ActiveTabs =>
            Tabs.Concat(ContextualTabGroups.Where(g => g.IsActive).SelectMany(g => g.Items.OfType<Tab>()));

        public Tab SelectedTab { get; set; }
        /// <summary>
        /// IsApplicationMenuOpen and IsMinimized are plain stored values here, so they change
        /// nothing on screen. In Actipro, they open the application menu and collapse the ribbon.
        /// </summary>
        public bool IsApplicationMenuOpen { get; set; }
        public bool IsMinimized { get; set; }
        public object ApplicationMenu { get; set; }

        /// <summary>The ids of the quick access toolbar's controls, comma separated.</summary>
        public string SerializeQuickAccessToolBarItems() =>
            string.Join(",", QuickAccessToolBarItems.Select(i => (i as Controls.Primitives.ControlBase)?.Id).Where(id => id != null));

        /// <summary>Puts back the common items whose ids the text names, in its order.</summary>
        public void DeserializeQuickAccessToolBarItems(string text)
        {
            QuickAccessToolBarItems.Clear();
            foreach (var id in (text ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var item = QuickAccessToolBarCommonItems.OfType<Controls.Primitives.ControlBase>().FirstOrDefault(c => c.Id == id);
                if (item != null) QuickAccessToolBarItems.Add(item);
            }
        }
    }

    public class RibbonWindow : Window
    {
    }
}

namespace ActiproSoftware.Products.Ribbon
{
    /// <summary>The ribbon's own texts, replaceable by the application.</summary>
    public static class SR
    {
        private static readonly Dictionary<string, string> custom = new Dictionary<string, string>();

        public static void SetCustomString(string name, string value) => custom[name] = value;

        public static string GetString(SRName name) => GetString(name.ToString());

        /// <summary>
        /// When no custom text has been set, this stub returns the requested name itself, such as
        /// "RecentDocumentListHeaderText". Actipro instead returns its built-in default wording for
        /// that name.
        /// </summary>
        public static string GetString(string name) => custom.TryGetValue(name, out var value) ? value : name;
    }

    public enum SRName
    {
        ApplicationButtonLabelText,
        ApplicationButtonScreenTipHeaderText,
        ColorPickerGalleryItemShadeDarkerToolTip,
        ColorPickerGalleryItemShadeLighterToolTip,
        CustomizeMenuItemAddToQatText,
        CustomizeMenuItemCustomizeQatText,
        CustomizeMenuItemMinimizeRibbonText,
        CustomizeMenuItemMoreCommandsText,
        CustomizeMenuItemRemoveFromQatText,
        CustomizeMenuItemShowAboveRibbonText,
        CustomizeMenuItemShowBelowRibbonText,
        CustomizeMenuItemShowQatAboveRibbonText,
        CustomizeMenuItemShowQatBelowRibbonText,
        CustomizeQatApplicationMenuText,
        CustomizeQatMenuHeaderText,
        CustomizeQatSeparatorText,
        CustomizeQatTabText,
        PopupGalleryFilterAllText,
        QuickAccessToolBarCustomizeButtonToolTip,
        QuickAccessToolBarOverflowButtonToolTip,
        RecentDocumentListHeaderText,
        RecentDocumentPinButtonPinAutomationName,
        RecentDocumentPinButtonPinToolTip,
        RecentDocumentPinButtonUnpinAutomationName,
        RecentDocumentPinButtonUnpinToolTip,
        ScreenTipPressF1ForMoreHelpText,
        ScreenTipToggleMinimizationDownDescription,
        ScreenTipToggleMinimizationDownHeader,
        ScreenTipToggleMinimizationUpDescription,
        ScreenTipToggleMinimizationUpHeader,
    }
}
