/*
 * Builds a shared Avalonia style sheet in code by creating Style objects one after another and
 * appending each to the Styles collection passed in. It covers common input and text controls,
 * then DataGrid parts down to the cell text and row background rectangles. Each style pairs a
 * selector with property setters. Font values come from a static resource looked up through the
 * supplied service provider. The order of the Add calls matters: where several styles match one
 * control and set the same property, the style added later wins.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;

namespace CompiledAvaloniaXaml
{
    public partial class ii
    {
        /// <summary>
        /// Fills rootInstance in place and returns nothing. The provider must be able to resolve
        /// the "DefaultOneDesignFont" resource, because every font-family setter asks it for that
        /// value.
        /// </summary>
        public static void bdy(IServiceProvider provider, Styles rootInstance)
        {
            // Creates a new StaticResourceExtension and resolves it on every call, so each setter
            // gets the value the provider returns at the time this method runs.
            object DefaultFont() => new StaticResourceExtension("DefaultOneDesignFont").ProvideValue(provider);

            // An Or selector matches a control of any of the eight listed types, so all of them
            // share the margin set below. TabItem, DataGrid and the grid parts are not in this
            // list and get no margin from it.
            var common = new Style
            {
                Selector = Selectors.Or(new List<Selector>
                {
                    Selectors.OfType(null, typeof(Label)),
                    Selectors.OfType(null, typeof(RadioButton)),
                    Selectors.OfType(null, typeof(TextBlock)),
                    Selectors.OfType(null, typeof(Image)),
                    Selectors.OfType(null, typeof(Button)),
                    Selectors.OfType(null, typeof(ComboBox)),
                    Selectors.OfType(null, typeof(TextBox)),
                    Selectors.OfType(null, typeof(CheckBox))
                })
            };
            // No later style sets Margin, so this 5-unit margin holds for every listed control,
            // including TextBlocks inside grid cells.
            common.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(5D, 5D, 5D, 5D)));
            rootInstance.Add(common);

            // This matches only Buttons with the Primary class. The plain Button style is added
            // after it and sets Padding, FontFamily and FontSize again. For those three properties
            // the later values take effect, so a Primary button ends up with padding 2 rather than
            // 10/5.
            var primaryButton = new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Button)), "Primary")
            };
            primaryButton.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, new ImmutableSolidColorBrush(4294967295U)));
            // Reuses a brush exposed by OneDesignHelper rather than a color built here, so both
            // button variants share the same value.
            primaryButton.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, OneDesignHelper.AvaloniaColors.DarkBlueBrush));
            primaryButton.Setters.Add(new Setter(TemplatedControl.FontFamilyProperty, DefaultFont()));
            primaryButton.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 14D));
            primaryButton.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(10D, 5D, 10D, 5D)));
            rootInstance.Add(primaryButton);

            // This has the same layout as the Primary style with foreground and background
            // swapped. It sets no font family; one still reaches these buttons through the plain
            // Button style.
            var secondaryButton = new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Button)), "Secondary")
            };
            secondaryButton.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, OneDesignHelper.AvaloniaColors.DarkBlueBrush));
            secondaryButton.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(4294967295U)));
            secondaryButton.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 14D));
            secondaryButton.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(10D, 5D, 10D, 5D)));
            rootInstance.Add(secondaryButton);

            // This applies to every Button, with or without a class. Because it is added after the
            // Primary and Secondary styles, its padding of 2 on all sides replaces their 10
            // horizontal and 5 vertical padding.
            var button = new Style
            {
                Selector = Selectors.OfType(null, typeof(Button))
            };
            // These center alignments act on the button's own placement within its parent, not on
            // its content.
            button.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(2D, 2D, 2D, 2D)));
            button.Setters.Add(new Setter(TemplatedControl.FontFamilyProperty, DefaultFont()));
            button.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 14D));
            button.Setters.Add(new Setter(TemplatedControl.FontWeightProperty, FontWeight.Normal));
            button.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            button.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            rootInstance.Add(button);

            // This applies to every TextBlock, including those inside DataGrid cells. For
            // TextBlocks in cells, the later cellText style replaces the centered horizontal
            // alignment with left alignment.
            var textBlock = new Style
            {
                Selector = Selectors.OfType(null, typeof(TextBlock))
            };
            textBlock.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(2D, 2D, 2D, 2D)));
            textBlock.Setters.Add(new Setter(TextBlock.FontFamilyProperty, DefaultFont()));
            textBlock.Setters.Add(new Setter(TextBlock.FontSizeProperty, 14D));
            textBlock.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeight.Normal));
            textBlock.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            textBlock.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            rootInstance.Add(textBlock);

            // Gives Labels the same padding, font and centered alignment as TextBlocks, but
            // through TemplatedControl properties, because Label is a templated control.
            var label = new Style
            {
                Selector = Selectors.OfType(null, typeof(Label))
            };
            label.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(2D, 2D, 2D, 2D)));
            label.Setters.Add(new Setter(TemplatedControl.FontFamilyProperty, DefaultFont()));
            label.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 14D));
            label.Setters.Add(new Setter(TemplatedControl.FontWeightProperty, FontWeight.Normal));
            label.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            label.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            rootInstance.Add(label);

            // This is added after the plain Label style, so on a Label with the ErrorLabel class
            // its setters win. For example, the font size resolves to 10 rather than 14, while the
            // other setters repeat the plain Label values.
            var errorLabel = new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(Label)), "ErrorLabel")
            };
            errorLabel.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(2D, 2D, 2D, 2D)));
            errorLabel.Setters.Add(new Setter(TemplatedControl.FontFamilyProperty, DefaultFont()));
            errorLabel.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 10D));
            errorLabel.Setters.Add(new Setter(TemplatedControl.FontWeightProperty, FontWeight.Normal));
            errorLabel.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            errorLabel.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            rootInstance.Add(errorLabel);

            // Only font settings are set here; the margin still comes from the shared style at the
            // top.
            var checkBox = new Style
            {
                Selector = Selectors.OfType(null, typeof(CheckBox))
            };
            checkBox.Setters.Add(new Setter(TemplatedControl.FontFamilyProperty, DefaultFont()));
            checkBox.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 14D));
            checkBox.Setters.Add(new Setter(TemplatedControl.FontWeightProperty, FontWeight.Normal));
            rootInstance.Add(checkBox);

            // TabItem is not in the shared margin selector, so only these font settings apply to
            // it.
            var tabItem = new Style
            {
                Selector = Selectors.OfType(null, typeof(TabItem))
            };
            tabItem.Setters.Add(new Setter(TemplatedControl.FontFamilyProperty, DefaultFont()));
            tabItem.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 14D));
            tabItem.Setters.Add(new Setter(TemplatedControl.FontWeightProperty, FontWeight.Normal));
            rootInstance.Add(tabItem);

            var radioButton = new Style
            {
                Selector = Selectors.OfType(null, typeof(RadioButton))
            };
            radioButton.Setters.Add(new Setter(TemplatedControl.FontFamilyProperty, DefaultFont()));
            radioButton.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 14D));
            radioButton.Setters.Add(new Setter(TemplatedControl.FontWeightProperty, FontWeight.Normal));
            rootInstance.Add(radioButton);

            // Styles the grid itself. Row, header and cell appearance are set by the separate
            // styles that follow, which target those parts directly.
            var dataGrid = new Style
            {
                Selector = Selectors.OfType(null, typeof(DataGrid))
            };
            dataGrid.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(4294967295U)));
            dataGrid.Setters.Add(new Setter(DataGrid.RowBackgroundProperty, new ImmutableSolidColorBrush(4294967295U)));
            // The border and vertical grid-line brushes use the same packed color value. The
            // horizontal lines get a different one.
            dataGrid.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(16777215U)));
            dataGrid.Setters.Add(new Setter(DataGrid.HorizontalGridLinesBrushProperty, new ImmutableSolidColorBrush(4292927712U)));
            dataGrid.Setters.Add(new Setter(DataGrid.VerticalGridLinesBrushProperty, new ImmutableSolidColorBrush(16777215U)));
            // Only horizontal grid lines are shown, so the vertical-lines brush above has no
            // visible effect while this setting holds.
            dataGrid.Setters.Add(new Setter(DataGrid.GridLinesVisibilityProperty, DataGridGridLinesVisibility.Horizontal));
            dataGrid.Setters.Add(new Setter(TemplatedControl.FontFamilyProperty, DefaultFont()));
            dataGrid.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 14D));
            rootInstance.Add(dataGrid);

            // Header cells get a fixed minimum height of 40, matching the row minimum set further
            // down, and left-aligned content.
            var columnHeader = new Style
            {
                Selector = Selectors.OfType(null, typeof(DataGridColumnHeader))
            };
            columnHeader.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(4294967295U)));
            columnHeader.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, new ImmutableSolidColorBrush(4279181387U)));
            columnHeader.Setters.Add(new Setter(TemplatedControl.FontWeightProperty, FontWeight.Normal));
            columnHeader.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 14D));
            columnHeader.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(8D, 10D, 8D, 10D)));
            columnHeader.Setters.Add(new Setter(Layoutable.MinHeightProperty, 40D));
            columnHeader.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(16777215U)));
            // A zero border thickness means the header border brush set just above does not draw.
            columnHeader.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0D, 0D, 0D, 0D)));
            columnHeader.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Left));
            columnHeader.Setters.Add(new Setter(DataGridColumnHeader.SeparatorBrushProperty, new ImmutableSolidColorBrush(16777215U)));
            rootInstance.Add(columnHeader);

            // Cell padding and content alignment affect where the cell's content sits. The
            // TextBlock inside the cell is handled by the next style.
            var cell = new Style
            {
                Selector = Selectors.OfType(null, typeof(DataGridCell))
            };
            cell.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(8D, 6D, 8D, 6D)));
            cell.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 14D));
            cell.Setters.Add(new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center));
            cell.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Left));
            rootInstance.Add(cell);

            // The descendant selector matches TextBlocks at any depth inside a DataGridCell. It is
            // added after the general TextBlock style, so it overrides that style's centered
            // alignment for cell text only.
            var cellText = new Style
            {
                Selector = Selectors.OfType(Selectors.Descendant(Selectors.OfType(null, typeof(DataGridCell))), typeof(TextBlock))
            };
            cellText.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left));
            cellText.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
            rootInstance.Add(cellText);

            // With a minimum height of 40 here and on the column headers, header and body rows
            // line up at the same minimum height.
            var row = new Style
            {
                Selector = Selectors.OfType(null, typeof(DataGridRow))
            };
            row.Setters.Add(new Setter(Layoutable.MinHeightProperty, 40D));
            rootInstance.Add(row);

            // The template selector reaches into the row's control template to a Rectangle named
            // BackgroundRectangle, and applies only while the row has the :pointerover
            // pseudo-class. If the template has no element with that name and type, the style
            // matches nothing.
            var rowPointerOver = new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(DataGridRow)), ":pointerover")), typeof(Rectangle)), "BackgroundRectangle")
            };
            rowPointerOver.Setters.Add(new Setter(Shape.FillProperty, new ImmutableSolidColorBrush(4293980400U)));
            rootInstance.Add(rowPointerOver);

            // This targets the same template rectangle as the hover style but is added after it. A
            // row that is both selected and under the pointer therefore shows this fill.
            var rowSelected = new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(DataGridRow)), ":selected")), typeof(Rectangle)), "BackgroundRectangle")
            };
            rowSelected.Setters.Add(new Setter(Shape.FillProperty, new ImmutableSolidColorBrush(4291881208U)));
            rootInstance.Add(rowSelected);

            // This is opt-in by class, so only TextBlocks marked ProductLink get this foreground.
            var productLink = new Style
            {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(TextBlock)), "ProductLink")
            };
            productLink.Setters.Add(new Setter(TextBlock.ForegroundProperty, new ImmutableSolidColorBrush(4278216396U)));
            // The hand cursor shows on hover only. Nothing in these styles handles clicks; any
            // link behavior must come from elsewhere.
            productLink.Setters.Add(new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)));
            rootInstance.Add(productLink);
        }
    }
}
