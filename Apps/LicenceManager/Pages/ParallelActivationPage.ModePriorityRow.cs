/*
 * Builds, in code, the visual row for one licence mode entry in a priority list: a round badge
 * showing the entry's Priority, its Name, and two arrow buttons. Plain bindings read from the
 * row's own data context, which is the entry. The move commands and the visibility flag come
 * through CreatePageBinding, which reads from the DataContext of the nearest UserControl ancestor.
 * Theme colours are bound through BindResource to resource observables, so they update when the
 * resource changes after the row is built. The brushes are static, so every row built shares the
 * same instances.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using ReflectionBinding = Avalonia.Data.Binding; // Avalonia 11 names the reflection binding Binding
using Avalonia.Layout;
using Avalonia.Media;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Pages
{
    public partial class ParallelActivationPage : WizardPageBase
    {
        private static readonly IBrush WhiteBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
        /// <summary>
        /// An alpha of 0x33 out of 0xFF gives white at about 20 percent opacity, a faint disc
        /// behind each arrow button.
        /// </summary>
        private static readonly IBrush MoveButtonBackgroundBrush = new SolidColorBrush(Color.FromArgb(0x33, 0xFF, 0xFF, 0xFF));
        /// <summary>
        /// Fully transparent, so the button itself paints nothing and the holder's tinted disc
        /// shows through.
        /// </summary>
        private static readonly IBrush TransparentWhiteBrush = new SolidColorBrush(Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF));

        /// <summary>
        /// Builds the row for a licence mode entry: a priority badge, the mode name and the buttons that
        /// move the entry up or down in priority.
        /// </summary>
        internal static Control BuildModePriorityRow()
        {
            var priorityText = new TextBlock
            {
                FontWeight = FontWeight.Bold,
                FontSize = 11,
                TextAlignment = TextAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            // Reflection binding: the entry type must expose a Priority member, and nothing checks
            // this at compile time.
            priorityText.Bind(TextBlock.TextProperty, new ReflectionBinding("Priority"));
            // Uses the background resource colour so the number contrasts with the white badge.
            BindResource(priorityText, TextBlock.ForegroundProperty, "MelvenixBackgroundColor");

            // A width and height of 22 with a corner radius of 11, half the size, turn the border
            // into a circle.
            var priorityBadge = new Border
            {
                Width = 22,
                Height = 22,
                Margin = new Thickness(4, 0, 4, 0),
                CornerRadius = new CornerRadius(11),
                Background = WhiteBrush,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Child = priorityText
            };

            var nameText = new TextBlock
            {
                Foreground = WhiteBrush,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(2, 0, 10, 0)
            };
            nameText.Bind(TextBlock.TextProperty, new ReflectionBinding("Name"));

            var row = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center
            };
            row.Children.Add(priorityBadge);
            row.Children.Add(nameText);
            // The left arrow raises the priority. Binding IsEnabled to the negation of IsFirst
            // disables it on the first entry, and the right arrow is disabled on the last entry in
            // the same way.
            row.Children.Add(CreateMoveButton("◄", "DataContext.MoveModeUpForEntryCommand", "MoveModeUpTooltip", "!IsFirst", new Thickness(0, 0, 4, 0)));
            row.Children.Add(CreateMoveButton("►", "DataContext.MoveModeDownForEntryCommand", "MoveModeDownTooltip", "!IsLast", new Thickness(0, 0, 6, 0)));

            // A height of 30 with a corner radius of 15 gives a pill shape.
            var container = new Border
            {
                CornerRadius = new CornerRadius(15),
                Padding = new Thickness(0),
                BorderThickness = new Thickness(1),
                Height = 30,
                Child = row
            };
            BindResource(container, Border.BackgroundProperty, "MelvenixBackgroundColor");
            // The border brush matches the background, so the one-unit border blends into the
            // fill.
            BindResource(container, Border.BorderBrushProperty, "MelvenixBackgroundColor");

            return container;
        }

        private static Border CreateMoveButton(string content, string commandPath, string toolTipKey, string isEnabledPath, Thickness margin)
        {
            var button = new Button
            {
                Content = content,
                Background = TransparentWhiteBrush,
                Foreground = WhiteBrush,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(0),
                MinWidth = 0,
                MinHeight = 0,
                Width = 20,
                Height = 20,
                FontSize = 10,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            // The command lives on the page's data context, not on the entry, so it is found
            // through the ancestor control.
            button.Bind(Button.CommandProperty, CreatePageBinding(commandPath));
            // A binding with no path passes the row's own data context, the entry, so the page
            // command knows which entry to move.
            button.Bind(Button.CommandParameterProperty, new ReflectionBinding());
            BindResource(button, ToolTip.TipProperty, toolTipKey);
            button.Bind(InputElement.IsEnabledProperty, new ReflectionBinding(isEnabledPath));

            var holder = new Border
            {
                Background = MoveButtonBackgroundBrush,
                CornerRadius = new CornerRadius(10),
                Width = 20,
                Height = 20,
                Margin = margin,
                VerticalAlignment = VerticalAlignment.Center,
                Child = button
            };
            // Binding visibility on the holder hides both the button and its disc when priority
            // changes are not allowed.
            holder.Bind(Visual.IsVisibleProperty, CreatePageBinding("DataContext.AllowChangeModePriority"));

            return holder;
        }

        private static ReflectionBinding CreatePageBinding(string path)
        {
            // FindAncestor stops at the nearest UserControl, so commandPath strings start with
            // "DataContext." to reach that control's view model.
            return new ReflectionBinding(path)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(UserControl)
                }
            };
        }

        private static void BindResource<T>(Control control, StyledProperty<T> property, string resourceKey)
        {
            // Binds to the observable rather than a one-time lookup, so the property follows later
            // changes to the resource.
            control.Bind(property, control.GetResourceObservable(resourceKey));
        }
    }
}
