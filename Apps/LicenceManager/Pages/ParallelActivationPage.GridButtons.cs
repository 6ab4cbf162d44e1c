/*
 * Builds, in code, the controls placed in a DataGrid's rows: a button that removes an access key,
 * a horizontal panel of server buttons, and a text label. Every button goes through
 * BindGridCommand, which takes its command from the data context of the enclosing DataGrid, passes
 * the row's own item as the parameter and takes its tooltip from a resource key. Icons come from
 * CreateIcon as resource-driven vector paths. Each method builds new controls on every call and no
 * state is shared between calls.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Path = Avalonia.Controls.Shapes.Path;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Pages
{
    /// <summary>
    /// Custom page for MELVENIX Product Suite Activation/Deactivation
    /// </summary>
    public partial class ParallelActivationPage : WizardPageBase
    {
        /// <summary>
        /// Uses the same 26x22 size and "server-remove" style class as the remove button in
        /// CreateServerActionsPanel, so both removal buttons look alike.
        /// </summary>
        private static Control CreateRemoveAccessKeyButton()
        {
            var button = new Button();
            button.Classes.Add("server-remove");
            button.Width = 26;
            button.Height = 22;
            BindGridCommand(button, "RemoveAccessKeyCommand", "RemoveKeyTooltip");
            button.VerticalAlignment = VerticalAlignment.Center;
            button.Margin = new Thickness(2, 2, 2, 2);
            button.Content = CreateIcon("RemoveIcon", 14, 1.7);
            return button;
        }

        /// <summary>
        /// The order of the Children.Add calls sets the order on screen, left to right: refresh,
        /// move up, move down, remove, with 4 units of spacing between them.
        /// </summary>
        private static Control CreateServerActionsPanel()
        {
            var panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 4,
                Margin = new Thickness(2, 2, 2, 2)
            };

            var refreshButton = new Button
            {
                Width = 26,
                Height = 22
            };
            panel.Children.Add(refreshButton);
            BindGridCommand(refreshButton, "RefreshServerForEntryCommand", "RefreshServerTooltip");
            refreshButton.HorizontalContentAlignment = HorizontalAlignment.Center;
            refreshButton.VerticalContentAlignment = VerticalAlignment.Center;
            refreshButton.VerticalAlignment = VerticalAlignment.Center;
            // Zero padding and centred content let the 16-unit icon sit in the middle of the 26x22
            // button.
            refreshButton.Padding = new Thickness(0, 0, 0, 0);
            var refreshIcon = CreateIcon("RefreshIcon", 16, 1.6);
            // The colour's alpha byte is zero, so the fill is transparent and only the stroke is
            // drawn. Stretch.Uniform then scales the geometry to 16x16 and keeps its aspect ratio.
            refreshIcon.Fill = new ImmutableSolidColorBrush(0x00FFFFFF);
            refreshIcon.Stretch = Stretch.Uniform;
            refreshIcon.HorizontalAlignment = HorizontalAlignment.Center;
            refreshIcon.VerticalAlignment = VerticalAlignment.Center;
            refreshButton.Content = refreshIcon;

            var moveUpButton = new Button();
            panel.Children.Add(moveUpButton);
            // The arrows are plain text glyphs, not resource icons.
            moveUpButton.Content = "▲";
            moveUpButton.Width = 26;
            moveUpButton.Height = 22;
            BindGridCommand(moveUpButton, "MoveServerUpForEntryCommand", "MoveUpTooltip");
            moveUpButton.HorizontalContentAlignment = HorizontalAlignment.Center;
            moveUpButton.VerticalAlignment = VerticalAlignment.Center;

            var moveDownButton = new Button();
            panel.Children.Add(moveDownButton);
            moveDownButton.Content = "▼";
            moveDownButton.Width = 26;
            moveDownButton.Height = 22;
            BindGridCommand(moveDownButton, "MoveServerDownForEntryCommand", "MoveDownTooltip");
            moveDownButton.HorizontalContentAlignment = HorizontalAlignment.Center;
            moveDownButton.VerticalAlignment = VerticalAlignment.Center;

            var removeButton = new Button();
            panel.Children.Add(removeButton);
            removeButton.Classes.Add("server-remove");
            removeButton.Width = 26;
            removeButton.Height = 22;
            BindGridCommand(removeButton, "RemoveServerForEntryCommand", "RemoveServerTooltip");
            removeButton.VerticalAlignment = VerticalAlignment.Center;
            removeButton.Content = CreateIcon("RemoveIcon", 14, 1.7);

            return panel;
        }

        /// <summary>
        /// The text shows DisplayLabel from the row item and stays empty until the row's
        /// DataContext is set.
        /// </summary>
        private static Control CreateDisplayLabel()
        {
            var textBlock = new TextBlock();
            textBlock.Bind(TextBlock.TextProperty, new Binding("DisplayLabel"));
            return textBlock;
        }

        /// <summary>
        /// Binds the button to a command of the view model behind the enclosing DataGrid,
        /// passes the row item as parameter and sets the tooltip from resources.
        /// </summary>
        private static void BindGridCommand(Button button, string commandName, string tooltipKey)
        {
            // The row's DataContext is the item itself, so the binding climbs to the nearest
            // DataGrid and reads the command from that grid's DataContext. For example,
            // "RemoveAccessKeyCommand" becomes the path "DataContext.RemoveAccessKeyCommand".
            button.Bind(Button.CommandProperty, new Binding("DataContext." + commandName)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(DataGrid)
                }
            });
            // An empty Binding resolves to the button's own DataContext, the row item, so the
            // command receives the entry to act on.
            button.Bind(Button.CommandParameterProperty, new Binding());
            // Binding to the resource observable keeps the tooltip in step with later changes to
            // that resource.
            button.Bind(ToolTip.TipProperty, button.GetResourceObservable(tooltipKey));
        }

        private static Path CreateIcon(string iconKey, double size, double strokeThickness)
        {
            var path = new Path();
            path.Bind(Path.DataProperty, path.GetResourceObservable(iconKey));
            path.Width = size;
            path.Height = size;
            // Stroke needs a brush, so a Color resource is wrapped in one; any other value passes
            // through unchanged.
            path.Bind(Shape.StrokeProperty, path.GetResourceObservable("MelvenixBackgroundColor",
                value => value is Color color ? new ImmutableSolidColorBrush(color) : value));
            path.StrokeThickness = strokeThickness;
            // Round caps and joins smooth the ends and corners of the stroked icon.
            path.StrokeLineCap = PenLineCap.Round;
            path.StrokeJoin = PenLineJoin.Round;
            return path;
        }
    }
}
