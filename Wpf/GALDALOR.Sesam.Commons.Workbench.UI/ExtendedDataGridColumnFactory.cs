/*
 * Builds WPF DataGrid columns from column definitions by picking a column kind from the bound
 * property's type. The constructor creates one set of converters, and every column made by the
 * same instance shares them. Each template builder writes its converter into the definition's
 * Converter before calling CreateBinding, which copies that value into the new binding. The
 * definition is therefore changed by these calls and keeps whichever converter was written last.
 * Editing templates bind with an explicit update trigger, and display templates use the default
 * trigger.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.Quantities;
using GALDALOR.Sesam.Commons.ApplicationCore;
using Microsoft.Xaml.Behaviors;
using PropertyTools.Wpf;
using QuantityTypes;
using static GALDALOR.Sesam.Commons.Workbench.UI.ExtendedDataGridHelpers;
using Binding = System.Windows.Data.Binding;
using Color = GALDALOR.Sesam.Commons.ConceptCore.Color;
using Pen = System.Windows.Media.Pen;
using PropertyDefinition = PropertyTools.Wpf.PropertyDefinition;
using TextBox = System.Windows.Controls.TextBox;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  /// <summary>
  /// A factory responsible for creating columns and templates for the ExtendedDataGrid.  
  /// Converters are constructed in the constructor based on passed arguments.
  /// </summary>
  internal class ExtendedDataGridColumnFactory
  {
    /// <summary>
    /// Has no DoubleFormatter of its own, so edited quantities are not shaped by the constructor's
    /// thresholds or digits.
    /// </summary>
    private readonly IValueConverter editQuantityConverter;
    /// <summary>
    /// Formats quantities for display using the constructor's thresholds and digit count.
    /// </summary>
    private readonly IValueConverter quantityConverter;
    /// <summary>
    /// Formats plain numeric columns and gets its own DoubleFormatter built from the same three
    /// arguments as the quantity display formatter.
    /// </summary>
    private readonly IValueConverter numberConverter;
    private readonly IValueConverter direction3DConverter;
    private readonly IValueConverter position3DConverter;
    private readonly IValueConverter rectangle3DConverter;
    private readonly ColorToMediaColorConverter colorToMediaColorConverter;

    /// <summary>
    /// Static, so every factory instance shares this one converter for turning definition widths
    /// into DataGridLength values.
    /// </summary>
    private static readonly GridLengthToDataGridLengthConverter WidthConverter = new GridLengthToDataGridLengthConverter();

    /// <summary>
    /// Initializes the factory with converters based on digits.
    /// </summary>
    public ExtendedDataGridColumnFactory(double? prependLargeValuesWithZeroAboveThreshold = null, double? appendSmallValuesWithZeroUnderThreshold = null, int? numberOfDigits = null)
    {
      editQuantityConverter = new QuantityConverter();
      // The two formatters are separate objects that are built from identical arguments, so
      // display quantities and plain numbers follow the same rounding rules.
      quantityConverter = new QuantityConverter { DoubleFormatter = new DoubleFormatter(prependLargeValuesWithZeroAboveThreshold, appendSmallValuesWithZeroUnderThreshold, numberOfDigits) };
      numberConverter = new PossibleNumberConverter
      {
        DoubleFormatter = new DoubleFormatter(prependLargeValuesWithZeroAboveThreshold, appendSmallValuesWithZeroUnderThreshold, numberOfDigits)
      };
      direction3DConverter = new Direction3DConverter();
      position3DConverter = new Position3DConverter();
      rectangle3DConverter = new Rectangle3DConverter();
      colorToMediaColorConverter = new ColorToMediaColorConverter();
    }

    /// <summary>
    /// Creates a DataGridColumn according to the column definition.
    /// </summary>
    internal DataGridColumn CreateColumn(LocalColumnDefinition columnDefinition)
    {
      DataGridColumn column;
      // The branches below compare this exact type, so a nullable int or double, or a long,
      // matches no numeric branch and gets a string column.
      var propertyType = columnDefinition.PropertyType;

      // Order matters: quantity, vector, colour and command checks run before the generic enum,
      // number, bool and string cases, so a type matching several checks gets the earliest column
      // kind.
      if (typeof(IQuantity).IsAssignableFrom(propertyType))
      {
        column = CreateQuantityColumn(columnDefinition);
      }
      else if (propertyType == typeof(Direction3D))
      {
        column = CreateDirection3DColumn(columnDefinition);
      }
      else if (propertyType == typeof(Position3D))
      {
        column = CreatePosition3DColumn(columnDefinition);
      }
      else if (propertyType == typeof(Rectangle3D))
      {
        column = CreateRectangle3DColumn(columnDefinition);
      }
      else if (propertyType == typeof(Color))
      {
        column = CreateColorColumn(columnDefinition);
      }
      else if (typeof(ICommand).IsAssignableFrom(propertyType))
      {
        column = CreateHyperlinkColumn(columnDefinition);
      }
      else if ((Nullable.GetUnderlyingType(propertyType) ?? propertyType).IsEnum)
      {
        column = CreateEnumColumn(columnDefinition);
      }
      else if (propertyType == typeof(int) || propertyType == typeof(double) ||
               propertyType == typeof(float) || propertyType == typeof(decimal))
      {
        column = CreateNumericColumn(columnDefinition);
      }
      else if (propertyType == typeof(bool) || propertyType == typeof(bool?))
      {
        column = CreateCheckboxColumn(columnDefinition);
      }
      else if (propertyType == typeof(string))
      {
        column = CreateStringColumn(columnDefinition);
      }
      else
      {
        // Any type not matched above is shown through a text column bound by property name, the
        // same way as a string column.
        column = CreateStringColumn(columnDefinition);
      }

      return column;
    }

    /// <summary>
    /// The object initializer runs in written order: the display template is built first with the
    /// display converter, then the edit template with the edit converter. Each binding keeps the
    /// converter it had when it was created, so later changes to the definition do not affect it.
    /// Afterwards the definition holds the edit converter.
    /// </summary>
    private DataGridColumn CreateQuantityColumn(LocalColumnDefinition cd)
    {
      var col = new DataGridTemplateColumn
      {
        Header = cd.Header,
        CellTemplate = CreateQuantityDisplayTemplate(cd),
        CellEditingTemplate = CreateQuantityEditTemplate(cd),
        IsReadOnly = cd.IsReadOnly,
        Width = WidthConverter.Convert(cd.Width)
      };
      return col;
    }

    /// <summary>
    /// Sets only a display template, and the hyperlink in it runs the bound command when clicked.
    /// </summary>
    private DataGridColumn CreateHyperlinkColumn(LocalColumnDefinition cd)
    {
      var templateColumn = new DataGridTemplateColumn
      {
        Header = cd.Header,
        CellTemplate = CreateHyperlinkTemplate(cd),
        IsReadOnly = cd.IsReadOnly,
        Width = WidthConverter.Convert(cd.Width)
      };
      return templateColumn;
    }

    private DataTemplate CreateQuantityEditTemplate(LocalColumnDefinition cd)
    {
      var factory = new FrameworkElementFactory(typeof(TextBox));
      // The edit template uses a converter without the display formatter, so editing shows the
      // value unrounded while display uses the bounds and digits given to the factory.
      cd.Converter = editQuantityConverter;
      // Explicit trigger means the value is written only when the validator commits the cell on
      // edit end.
      factory.SetBinding(TextBox.TextProperty, CreateBinding(cd, UpdateSourceTrigger.Explicit));
      // ToTextAlignment maps Stretch to Center, so a stretched column shows centred text.
      factory.SetValue(TextBox.TextAlignmentProperty, ToTextAlignment(cd.HorizontalAlignment));
      return new DataTemplate { VisualTree = factory };
    }

    private DataTemplate CreateQuantityDisplayTemplate(LocalColumnDefinition cd)
    {
      var factory = new FrameworkElementFactory(typeof(TextBlock));
      cd.Converter = quantityConverter;
      factory.SetBinding(TextBlock.TextProperty, CreateBinding(cd));
      factory.SetValue(TextBlock.TextAlignmentProperty, ToTextAlignment(cd.HorizontalAlignment));
      return new DataTemplate { VisualTree = factory };
    }

    private DataTemplate CreateHyperlinkTemplate(LocalColumnDefinition cd)
    {
      // Hyperlink is an inline element, so it is placed in a TextBlock, and its caption is a Run
      // inside it.
      var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
      var hyperlinkFactory = new FrameworkElementFactory(typeof(Hyperlink));
      // Command and caption come from separate item properties named by the column definition;
      // both are one-way, so the cell never writes back.
      hyperlinkFactory.SetBinding(Hyperlink.CommandProperty, new Binding(cd.CommandName) { Mode = BindingMode.OneWay });

      var runFactory = new FrameworkElementFactory(typeof(Run));
      runFactory.SetBinding(Run.TextProperty, new Binding(cd.CommandDisplayName) { Mode = BindingMode.OneWay });

      hyperlinkFactory.AppendChild(runFactory);
      textBlockFactory.AppendChild(hyperlinkFactory);

      return new DataTemplate { VisualTree = textBlockFactory };
    }

    /// <summary>
    /// Shared by the direction, position and rectangle columns. Each of these passes the same
    /// converter for display and edit, so text is formatted and parsed by one converter.
    /// </summary>
    private DataTemplate CreateDisplayTemplate(LocalColumnDefinition cd, IValueConverter converter)
    {
      var factory = new FrameworkElementFactory(typeof(TextBlock));
      cd.Converter = converter;
      factory.SetBinding(TextBlock.TextProperty, CreateBinding(cd));
      factory.SetValue(TextBlock.TextAlignmentProperty, ToTextAlignment(cd.HorizontalAlignment));
      return new DataTemplate { VisualTree = factory };
    }

    /// <summary>
    /// Same as the display builder but uses a TextBox with an explicit trigger, so validation flags
    /// are off and the value is written only when the edit is committed.
    /// </summary>
    private DataTemplate CreateEditTemplate(LocalColumnDefinition cd, IValueConverter converter)
    {
      var factory = new FrameworkElementFactory(typeof(TextBox));
      cd.Converter = converter;
      factory.SetBinding(TextBox.TextProperty, CreateBinding(cd, UpdateSourceTrigger.Explicit));
      factory.SetValue(TextBox.TextAlignmentProperty, ToTextAlignment(cd.HorizontalAlignment));
      return new DataTemplate { VisualTree = factory };
    }

    private DataGridColumn CreateDirection3DColumn(LocalColumnDefinition cd)
    {
      var col = new DataGridTemplateColumn
      {
        Header = cd.Header,
        CellTemplate = CreateDisplayTemplate(cd, direction3DConverter),
        CellEditingTemplate = CreateEditTemplate(cd, direction3DConverter),
        IsReadOnly = cd.IsReadOnly,
        Width = WidthConverter.Convert(cd.Width)
      };
      return col;
    }

    private DataGridColumn CreatePosition3DColumn(LocalColumnDefinition cd)
    {
      var col = new DataGridTemplateColumn
      {
        Header = cd.Header,
        CellTemplate = CreateDisplayTemplate(cd, position3DConverter),
        CellEditingTemplate = CreateEditTemplate(cd, position3DConverter),
        IsReadOnly = cd.IsReadOnly,
        Width = WidthConverter.Convert(cd.Width)
      };
      return col;
    }

    private DataGridColumn CreateRectangle3DColumn(LocalColumnDefinition cd)
    {
      var col = new DataGridTemplateColumn
      {
        Header = cd.Header,
        CellTemplate = CreateDisplayTemplate(cd, rectangle3DConverter),
        CellEditingTemplate = CreateEditTemplate(cd, rectangle3DConverter),
        IsReadOnly = cd.IsReadOnly,
        Width = WidthConverter.Convert(cd.Width)
      };
      return col;
    }

    /// <summary>
    /// Template columns get no sort path or clipboard value from a cell template. Both are set
    /// here: the clipboard binding converts the colour to and from a string, and sorting uses the
    /// raw property.
    /// </summary>
    private DataGridColumn CreateColorColumn(LocalColumnDefinition cd)
    {
      var col = new DataGridTemplateColumn
      {
        Header = cd.Header,
        CellTemplate = CreateColorDisplayTemplate(cd),
        CellEditingTemplate = CreateColorEditTemplate(cd),
        ClipboardContentBinding = new Binding(cd.PropertyName)
        {
          Mode = BindingMode.TwoWay,
          Converter = new ConceptCoreColorToStringConverter()
        },
        IsReadOnly = cd.IsReadOnly,
        Width = WidthConverter.Convert(cd.Width),
        SortMemberPath = cd.PropertyName
      };
      return col;
    }

    private DataTemplate CreateColorDisplayTemplate(LocalColumnDefinition cd)
    {
      // Draws a 12 by 12 swatch with a one-pixel black border. Snapping keeps that border sharp at
      // fractional pixel positions.
      var rectangleFactory = new FrameworkElementFactory(typeof(System.Windows.Shapes.Rectangle));
      rectangleFactory.SetValue(Shape.StrokeProperty, Brushes.Black);
      rectangleFactory.SetValue(Shape.StrokeThicknessProperty, 1.0);
      rectangleFactory.SetValue(UIElement.SnapsToDevicePixelsProperty, true);
      rectangleFactory.SetValue(FrameworkElement.WidthProperty, 12.0);
      rectangleFactory.SetValue(FrameworkElement.HeightProperty, 12.0);

      var bindingCol = CreateBinding(cd);
      // Replaces the converter only on this binding. Unlike the other builders, it leaves the
      // definition's Converter unchanged.
      bindingCol.Converter = colorToMediaColorConverter;
      // The converted media colour becomes the rectangle's DataContext, so the Fill binding below,
      // which has no path, converts that colour to a brush.
      rectangleFactory.SetBinding(FrameworkElement.DataContextProperty, bindingCol);

      var bindingBrush = new Binding
      {
        Converter = new ColorToBrushConverter()
      };
      // Because this binding has no path, it reads the rectangle's DataContext, which is the media
      // colour set above.
      rectangleFactory.SetBinding(Shape.FillProperty, bindingBrush);

      // The grid centres the fixed-size swatch in the cell instead of stretching it.
      var containerFactory = new FrameworkElementFactory(typeof(Grid));
      containerFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
      containerFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
      containerFactory.AppendChild(rectangleFactory);

      return new DataTemplate { VisualTree = containerFactory };
    }

    private DataTemplate CreateColorEditTemplate(LocalColumnDefinition cd)
    {
      var cpFactory = new FrameworkElementFactory(typeof(ColorPicker));
      cpFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
      cpFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);

      // The edit template assigns the shared converter on the definition. It reuses the same
      // converter instance as the display swatch, so both convert between the concept colour and a
      // media colour.
      cd.Converter = colorToMediaColorConverter;
      // Uses the default trigger, so the picked colour is written back to the item as soon as the
      // selection changes.
      cpFactory.SetBinding(ColorPicker.SelectedColorProperty, CreateBinding(cd));

      var dataTemplate = new DataTemplate
      {
        VisualTree = cpFactory
      };

      return dataTemplate;
    }

    /// <summary>
    /// Does not assign a converter, so the binding uses whatever converter the definition already
    /// holds, if any.
    /// </summary>
    private DataGridColumn CreateStringColumn(LocalColumnDefinition cd)
    {
      return new DataGridTextColumn
      {
        Header = cd.Header,
        Binding = CreateBinding(cd),
        IsReadOnly = cd.IsReadOnly,
        Width = WidthConverter.Convert(cd.Width),
        ElementStyle = CreateTextBlockAlignmentStyle(cd.HorizontalAlignment),
        EditingElementStyle = CreateTextBoxAlignmentStyle(cd.HorizontalAlignment)
      };
    }

    private DataGridColumn CreateNumericColumn(LocalColumnDefinition cd)
    {
      // Set before CreateBinding, which reads the converter from the definition.
      cd.Converter = numberConverter;
      return new DataGridTextColumn
      {
        Header = cd.Header,
        Binding = CreateBinding(cd),
        IsReadOnly = cd.IsReadOnly,
        Width = WidthConverter.Convert(cd.Width),
        ElementStyle = CreateTextBlockAlignmentStyle(cd.HorizontalAlignment),
        EditingElementStyle = CreateTextBoxAlignmentStyle(cd.HorizontalAlignment)
      };
    }

    private DataGridColumn CreateCheckboxColumn(LocalColumnDefinition cd)
    {
      // Like the string column, it reads the definition's current Converter instead of setting
      // one.
      return new DataGridCheckBoxColumn
      {
        Header = cd.Header,
        Binding = CreateBinding(cd),
        IsReadOnly = cd.IsReadOnly,
        Width = WidthConverter.Convert(cd.Width)
      };
    }

    private DataGridColumn CreateEnumColumn(LocalColumnDefinition cd)
    {
      // The combo box lists values in the order EnumHelper gives, and the selection is bound
      // straight to the property.
      var ordered = EnumHelper.GetOrderedValues(cd.PropertyType);
      var comboBoxColumn = new DataGridComboBoxColumn
      {
        Header = cd.Header,
        IsReadOnly = cd.IsReadOnly,
        Width = WidthConverter.Convert(cd.Width),
        ItemsSource = ordered
      };
      var binding = CreateBinding(cd);
      // The combo box writes the selected enum value directly to the property through the
      // definition's current Converter. Its Mode comes from IsReadOnly.
      comboBoxColumn.SelectedValueBinding = binding;
      return comboBoxColumn;
    }

    /// <summary>
    /// Creates a binding based on the PropertyDefinition.
    /// </summary>
    private static Binding CreateBinding(LocalColumnDefinition cd, UpdateSourceTrigger trigger = UpdateSourceTrigger.Default)
    {
      // A read-only definition gets OneWay, so the cell never writes to the source. Otherwise the
      // binding is TwoWay. With the Default trigger, data-error and exception validation are on.
      // An edit template passes Explicit, which turns both off, for example: CreateBinding(cd,
      // Explicit) gives ValidatesOnDataErrors = false.
      return new Binding(cd.PropertyName)
      {
        Mode = cd.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay,
        Converter = cd.Converter,
        UpdateSourceTrigger = trigger,
        ValidatesOnDataErrors = trigger != UpdateSourceTrigger.Explicit,
        ValidatesOnExceptions = trigger != UpdateSourceTrigger.Explicit
      };
    }

    /// <summary>
    /// Converts an HorizontalAlignment to a TextAlignment.
    /// </summary>
    private static TextAlignment ToTextAlignment(HorizontalAlignment alignment)
    {
      // Left and Right map directly. Center and Stretch both fall to the default arm, so Stretch
      // gives TextAlignment.Center.
      return alignment switch
      {
        HorizontalAlignment.Left => TextAlignment.Left,
        HorizontalAlignment.Right => TextAlignment.Right,
        _ => TextAlignment.Center,
      };
    }

    /// <summary>
    /// Creates a Style specifying TextBlock alignment.
    /// </summary>
    private static Style CreateTextBlockAlignmentStyle(HorizontalAlignment alignment)
    {
      // Used as ElementStyle, this applies to the read-only TextBlock that a text column shows
      // when a cell is not being edited.
      Style style = new Style(typeof(TextBlock));
      style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, ToTextAlignment(alignment)));
      return style;
    }

    /// <summary>
    /// Creates a Style specifying TextBox alignment.
    /// </summary>
    private static Style CreateTextBoxAlignmentStyle(HorizontalAlignment alignment)
    {
      // Used as EditingElementStyle, this keeps the TextBox alignment the same as the display text
      // while a cell is being edited.
      Style style = new Style(typeof(TextBox));
      style.Setters.Add(new Setter(TextBox.TextAlignmentProperty, ToTextAlignment(alignment)));
      return style;
    }
  }
}
