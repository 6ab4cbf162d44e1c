/*
 * Builds PropertyTools.Wpf property-grid tabs from localized view definitions and fills each
 * property item from the model's attributes. The public CreateModel picks a view definition by
 * view type (properties, results or tools), and the private CreateModel walks its tabs, groups and
 * properties, turning each entry into a button, table, concept-table or ordinary item. CreateCore
 * special-cases reference properties, multiple selection and unit lists. SetAttribute maps model
 * attributes onto item settings, several of them by resolving another property's descriptor. Table
 * items get their columns from the definition's TableColumn entries, typed from the collection's
 * element type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.Localization;
using GALDALOR.Sesam.Commons.Quantities;
using OBBEBEX.One.Geometry;
using OBBEBEX.Sigma.ConceptCore.Localization;
using PropertyTools.Wpf;
using QuantityTypes;
using Tab = PropertyTools.Wpf.Tab;
using Group = PropertyTools.Wpf.Group;
using HeaderPlacement = PropertyTools.DataAnnotations.HeaderPlacement;
using InputDirection = PropertyTools.DataAnnotations.InputDirection;
using SelectorStyle = PropertyTools.DataAnnotations.SelectorStyle;
using Concepts = GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{

  /// <summary>
  /// A special implementation of the operator (PropertyGrid) that supports references in proper way.
  /// </summary>
  public class LocalPropertyGridOperator : PropertyGridOperator
  {
    /// <summary>
    /// Optional and may be null; it is passed to reference items and read when a property carries a
    /// UnitListAttribute.
    /// </summary>
    protected readonly IWorkspaceService WorkspaceService;
    private readonly PropertyViewType viewType;
    private readonly ILocalizationService localizationService;
    /// <summary>
    /// Property types assignable to this interface become ReferencePropertyItem instances in
    /// CreateCore.
    /// </summary>
    protected readonly Type ReferenceInterface = typeof(IReference);

    public LocalPropertyGridOperator(ILocalizationService localizationService,
      IWorkspaceService workspaceService = null, PropertyViewType viewType = PropertyViewType.PropertiesView)
    {
      this.viewType = viewType;
      this.localizationService = localizationService;
      this.WorkspaceService = workspaceService;
    }

    public override IEnumerable<Tab> CreateModel(object instance, bool isEnumerable, IPropertyGridOptions options)
    {
      // With no instance there is nothing to show, and the caller gets null rather than an empty
      // list.
      if (instance == null) {
        return null;
      }
      // For an ItemsBag, its BiggestType selects the view definition, while the descriptors still
      // come from the instance passed in.
      var itemsBag = instance as ItemsBag;
      var descriptors = TypeDescriptor.GetProperties(instance);
      Reset();

      Type instanceType = itemsBag != null ? itemsBag.BiggestType : instance.GetType();

      switch (viewType)
      {
        case PropertyViewType.PropertiesView:
          // Both sources can contribute: static tabs for the type come first, then the instance's
          // own dynamic tabs, so the list is empty when neither applies.
          var convertedTabs = new List<Tab>();
          if (localizationService is IPropertiesViewProvider staticPropertiesViewProvider) {
            // IPropertiesViewProvider provides stack panel based tabs which are defined statically for every instanceType.
            var view = staticPropertiesViewProvider.GetPropertiesView(instanceType);
            convertedTabs.AddRange(CreateModel(view.Tabs, descriptors, instance));
          }
          if (instance is IHaveDynamicPropertiesView dynamicPropertiesViewProvider) {
            // IHaveDynamicPropertiesView provides the views dynamically, even for single instance.
            var view = dynamicPropertiesViewProvider.GetPropertiesView();
            convertedTabs.AddRange(CreateModel(view.Tabs, descriptors, instance));
          }
          return convertedTabs;
        // The results and tools views fall through to null when the localization service does not
        // provide that kind of view.
        case PropertyViewType.ResultsView:
          if (localizationService is IResultsViewProvider resultsViewProvider) {
            ResultsView resultsView = resultsViewProvider.GetResultsView(instanceType);
            return CreateModel(resultsView.Tabs, descriptors, instance);
          }
          break;
        case PropertyViewType.ToolsView:
          if (localizationService is IToolsViewProvider toolsViewProvider) {
            ToolsView toolsView = toolsViewProvider.GetToolsView(instanceType);
            return CreateModel(toolsView.Tabs, descriptors, instance);
          }
          break;
      }
      return null;
    }

    protected override PropertyItem CreateCore(PropertyDescriptor pd, PropertyDescriptorCollection properties)
    {
      var type = pd.PropertyType;
      // Reference-typed properties get their own item carrying the workspace service and skip the
      // base creation and unit handling below.
      if (ReferenceInterface.IsAssignableFrom(type)) {
        return new ReferencePropertyItem(pd, properties, WorkspaceService);
      }

      // A property with any MultipleSelectionAttribute gets the plain
      // MultipleSelectionPropertyItem subclass instead of the base item.
      var descriptions = pd.Attributes.OfType<MultipleSelectionAttribute>();
      if (descriptions.Any()) {
        return new MultipleSelectionPropertyItem(pd, properties);
      }
      var pi = base.CreateCore(pd, properties);

      // Model-specific: create unit converters as needed.
      var unitListAttribute = pi.GetAttribute<UnitListAttribute>();
      if (unitListAttribute != null) {
        // Units come from the current workspace; with no workspace the item keeps whatever items
        // source base creation gave it. The direct cast throws if the current workspace is not a
        // WorkspaceBase.
        var workspace = (WorkspaceBase)WorkspaceService.GetCurrentWorkspace();
        if (workspace != null) {
          pi.ItemsSource = workspace.GetUnits(unitListAttribute.UnitType);
        }
      }

      return pi;
    }

    protected override void SetProperties(PropertyItem pi, object instance)
    {
      // A null item is ignored, so nothing is passed on to the base class.
      if (pi == null) {
        return;
      }
      base.SetProperties(pi, instance);
    }

    protected override void SetAttribute(Attribute attribute, PropertyItem pi, object instance)
    {
      // Base handling runs first, so each check below can overwrite what the base set from the
      // same attribute.
      base.SetAttribute(attribute, pi, instance);

      // A slidable property gets the attribute's range and a QuantityConverter whose source type
      // is the property's actual type.
      if (attribute is SlidableAttribute visibleReferencesAttribute)
      {
        pi.SliderMinimum = visibleReferencesAttribute.Minimum;
        pi.SliderMaximum = visibleReferencesAttribute.Maximum;
        pi.IsSlidable = true;
        pi.Converter = new QuantityConverter {SourceType = pi.ActualPropertyType};
      }
      var itemsSourcePropertyAttribute = attribute as ItemsSourcePropertyAttribute;
      if (itemsSourcePropertyAttribute != null) {
        // Attributes naming another property are resolved to that property's descriptor through
        // the item; the same holds below for base path, filter, default extension, enabling,
        // visibility and optional.
        pi.ItemsSourceDescriptor = pi.GetDescriptor(itemsSourcePropertyAttribute.PropertyName);
      }
      var inputFileAttribute = attribute as InputFilePathAttribute;
      // Input and output file attributes set the same fields and differ only in IsFileOpenDialog,
      // so whichever is handled later wins.
      if (inputFileAttribute != null) {
        pi.IsFilePath = true;
        pi.IsFileOpenDialog = true;
        pi.FilePathFilter = inputFileAttribute.Filter;
        pi.FilePathDefaultExtension = inputFileAttribute.DefaultExtension;
      }
      var outputFileAttribute = attribute as OutputFilePathAttribute;
      if (outputFileAttribute != null) {
        pi.IsFilePath = true;
        pi.IsFileOpenDialog = false;
        pi.FilePathFilter = outputFileAttribute.Filter;
        pi.FilePathDefaultExtension = outputFileAttribute.DefaultExtension;
      }

      var directoryAttribute = attribute as DirectoryPathAttribute;
      if (directoryAttribute != null) {
        pi.IsDirectoryPath = true;
      }
      var basePathPropertyAttribute = attribute as BasePathPropertyAttribute;
      if (basePathPropertyAttribute != null) {
        pi.RelativePathDescriptor = pi.GetDescriptor(basePathPropertyAttribute.BasePathPropertyName);
      }

      var filterPropertyAttribute = attribute as FilterPropertyAttribute;
      if (filterPropertyAttribute != null) {
        pi.FilterDescriptor = pi.GetDescriptor(filterPropertyAttribute.PropertyName);
      }
      
      var defaultExtensionPropertyAttribute = attribute as DefaultExtensionPropertyAttribute;
      if (defaultExtensionPropertyAttribute != null) {
        pi.DefaultExtensionDescriptor = pi.GetDescriptor(defaultExtensionPropertyAttribute.PropertyName);
      }

      var selectedValuePathAttribute = attribute as SelectedValuePathAttribute;
      if (selectedValuePathAttribute != null) {
        pi.SelectedValuePath = selectedValuePathAttribute.Path;
      }

      // IMPORTANT: EnableBy and OptionalProperty can NOT point to the same property.. but seem to work with the updated PropertyTools.Wpf
      // EnableBy and VisibleBy CAN point to the same
      var enableByAttribute = attribute as EnableByAttribute;
      if (enableByAttribute != null)
      {
        // The item is enabled only while the named property holds the given value.
        pi.IsEnabledDescriptor = pi.GetDescriptor(enableByAttribute.PropertyName);
        pi.IsEnabledValue = enableByAttribute.PropertyValue;

        // If the optional descriptor already points at the enabling property, it is cleared so
        // that property drives only enabling; an OptionalAttribute handled after this call can
        // still set it again.
        if (pi.OptionalDescriptor?.Name == enableByAttribute.PropertyName)
        {
          // If at some point it would be neater to check if the OptionalDescriptor is used to set Enabled or visible,
          // then not set the OtpionalDescriptor to null.Currently this works for how its used.
          pi.OptionalDescriptor = null;
        }
      }

      // EnableBy and VisibleBy CAN point to the same
      var visibleProperty = attribute as VisibleByAttribute;
      if (visibleProperty != null)
      {
        pi.IsVisibleDescriptor = pi.GetDescriptor(visibleProperty.PropertyName);
        pi.IsVisibleValue = visibleProperty.PropertyValue;
      }

      var optionalPropertyAttribute = attribute as OptionalAttribute;
      if (optionalPropertyAttribute != null) {
        pi.IsOptional = true;
        // With no property name the item is just marked optional, and any existing optional
        // descriptor is kept.
        if (optionalPropertyAttribute.PropertyName != null) {
          pi.OptionalDescriptor = pi.GetDescriptor(optionalPropertyAttribute.PropertyName);
        }
      }
    }

    /// <summary>
    /// Shared converter instances, reused by every column this class builds.
    /// </summary>
    private static readonly OneVector3DConverter OneVector3DConverter = new OneVector3DConverter();
    private static readonly GridLengthConverter GridLengthConverter = new GridLengthConverter();

    private static void AddTableColumns(TableProperty property, DataGridPropertyItem pi, object instance)
    {
      // With no declared columns nothing is added, and the collection value is not even read.
      if (property.TableColumns.Count == 0)
        return;
      
      // We have a list (probably) so we need the element type for all the columns.
      var collection = pi.Descriptor.GetValue(instance);
      // The element type is taken from the collection's current value, so a null collection yields
      // no element type and no columns.
      var elementType = collection?.GetType().GetListElementType();

      // Create the columns based on the annotations
      LocalColumnDefinition CreateLocalColumnDefinition(Concepts.Localization.TableColumn tc)
      {
        // Dynamic columns carry their own type and need no lookup on the element type.
        if (tc is DynamicTableColumn dynamicTableColumn) {
          return CreateColumnDefinition(dynamicTableColumn);
        }
        
        // A column without a name takes the element type itself as its type and gets no
        // descriptor; a name not found on the element type throws.
        var columnPropertyType = GetColumnPropertyType(elementType, tc.Name);
        PropertyDescriptor propertyDescriptor = string.IsNullOrEmpty(tc.Name) ? null : GetPropertyDescriptor(elementType, tc.Name);
        return CreateColumnDefinition(tc, columnPropertyType, propertyDescriptor);
      }

      // Checked before any column is created, because the local function relies on the element
      // type.
      if (elementType == null)
        return;
    
      foreach (var tc in property.TableColumns) {
        pi.Columns.Add(CreateLocalColumnDefinition(tc));
      }
    }

    private static LocalColumnDefinition CreateColumnDefinition(Concepts.Localization.TableColumn tc, Type propertyType, PropertyDescriptor propertyDescriptor) 
    {
      // Column settings come straight from the definition, while the converter, items-source and
      // enable-by settings come from the property type and the element property's attributes.
      var cd = new LocalColumnDefinition
      {
        PropertyName = tc.Name,
        Header = GetColumnHeader(tc, propertyType),
        FormatString = tc.FormatString,
        Width = ConvertStringToGridLength(tc.Width),
        CanSort = tc.CanSort,
        HorizontalAlignment = ToHorizontalAlignment(tc.Alignment),
        IsReadOnly = tc.IsReadOnly,
        IsMultiEditable =  tc.IsMultiEditable,
        CommandName = tc.CommandName,
        CommandDisplayName = tc.CommandDisplayName,
        PropertyType = propertyType,
        Converter = GetTableContentConverter(propertyType),
        ItemsSourceProperty = GetItemsSourceProperty(propertyDescriptor),
        IsEnabledByProperty = GetEnableByProperty(propertyDescriptor)
      };
      return cd;
    }

    private static LocalColumnDefinition CreateColumnDefinition(DynamicTableColumn tc) 
    {
      var type = tc.ColumnType;
      // Dynamic columns get no items-source, enable-by or command settings.
      var cd = new LocalColumnDefinition {
        PropertyName = tc.Name,
        Header = GetColumnHeader(tc, type),
        FormatString = tc.FormatString,
        Width = ConvertStringToGridLength(tc.Width),
        CanSort = tc.CanSort,
        HorizontalAlignment = ToHorizontalAlignment(tc.Alignment),
        IsReadOnly = tc.IsReadOnly,
        IsMultiEditable =  tc.IsMultiEditable,
        PropertyType = type,
        Converter = GetTableContentConverter(type),
        ItemsSourceProperty = null,
        IsEnabledByProperty = null,
      };
      return cd;
    }


    private static HorizontalAlignment ToHorizontalAlignment(string alignment)
    {
      // Anything but "Left" or "Right", including null and unknown strings, centers the column.
      switch (alignment) {
        case "Left":
          return HorizontalAlignment.Left;
        case "Right":
          return HorizontalAlignment.Right;
        case "Center":
        case null:
          return HorizontalAlignment.Center;
        default:
          return HorizontalAlignment.Center;
      }
    }

    private static string GetItemsSourceProperty(PropertyDescriptor pd)
    {      
      // A null descriptor and a missing attribute both give null.
      var itemsSourcePropertyAttribute = pd?.GetFirstAttributeOrDefault<ItemsSourcePropertyAttribute>();
      if (itemsSourcePropertyAttribute == null) {
        return null;
      }
      return itemsSourcePropertyAttribute.PropertyName;
    }

    private static string GetEnableByProperty(PropertyDescriptor pd)
    {      
      if (pd == null) {
        return null;
      }
      return pd.GetFirstAttributeOrDefault<EnableByAttribute>()?.PropertyName;
    }

    private static string GetColumnHeader(Concepts.Localization.TableColumn tc, Type propertyType)
    {
      // Add unit to header if one of the values is Quantity or Position3D
      var header = tc.Header;
      // Units are added only when the format string ends with "[]"; for example, a quantity column
      // headed "Depth" whose display unit is "m" becomes "Depth [m]".
      if (tc.FormatString == null || !tc.FormatString.EndsWith("[]")) {
        return header;
      }

      if (typeof(IQuantity).IsAssignableFrom(propertyType))
      {
        var unit = UnitProvider.Default.GetDisplayUnit(propertyType);
        if (!string.IsNullOrWhiteSpace(unit)) {
          header = $"{header} [{unit}]";
        }
      }

      // A Position3D column repeats the Length display unit once per coordinate, so "Position"
      // becomes "Position [m, m, m]" when that unit is "m".
      if (typeof(Position3D).IsAssignableFrom(propertyType))
      {
        var unit = UnitProvider.Default.GetDisplayUnit(typeof(Length));
        if (!string.IsNullOrWhiteSpace(unit)) {
          header = $"{header} [{unit}, {unit}, {unit}]";
        }
      }
      return header;
    }

    private static PropertyDescriptor GetPropertyDescriptor(Type elementType, string name)
    {
      // Case-sensitive lookup; gives null when the element type has no such property.
      return TypeDescriptor.GetProperties(elementType).Find(name, false);
    }

    private static Type GetColumnPropertyType(Type elementType, string name)
    {
      var propertyType = elementType;
      if (!string.IsNullOrEmpty(name)) {
        var pd = GetPropertyDescriptor(elementType, name);
        if (pd != null) {
          propertyType = pd.PropertyType;
        }
        else {
          throw new InvalidOperationException("Property " + name + " not found in " + elementType);
        }
      }

      // get the underlying type, if the type is nullable.
      propertyType = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
      return propertyType;
    }

    private static IValueConverter GetTableContentConverter(Type propertyType)
    {
      // Only OBBEBEX Vector3D columns get a converter; all others bind without one.
      if (propertyType == typeof(OBBEBEX.One.Geometry.Vector3D))
      {
        return OneVector3DConverter;
      }
      return null;
    }

    private static GridLength ConvertStringToGridLength(string width)
    {
      // A null width means "Auto", and a null conversion result also falls back to Auto; "2*", for
      // instance, gives a star width of 2.
      return (GridLength)(GridLengthConverter.ConvertFromInvariantString(width ?? "Auto") ?? GridLength.Auto);
    }


    private IEnumerable<Tab> CreateModel(IEnumerable<Concepts.Localization.Tab> sourceTabs,
      PropertyDescriptorCollection properties, object instance)
    {
      var tabs = new List<Tab>();
      // Rebuilds the PropertyTools tab, group and property tree from the localized definition,
      // trimming every header, description and id through XmlLocalizationService.
      foreach (var sourceTab in sourceTabs)
      {
        var tab = new Tab
        {
          Header = XmlLocalizationService.Trim(sourceTab.Header),
          Description = XmlLocalizationService.Trim(sourceTab.Description),
          Id = XmlLocalizationService.Trim(sourceTab.Id),
        };
        tabs.Add(tab);
        foreach (var sourceGroup in sourceTab.Groups)
        {
          var group = new Group
          {
            Header = XmlLocalizationService.Trim(sourceGroup.Header),
            Description = XmlLocalizationService.Trim(sourceGroup.Description),
          };
          tab.Groups.Add(group);

          foreach (var property in sourceGroup.Properties)
          {
            PropertyItem propertyItem;
            if (property is ButtonProperty buttonProperty)
            {
              // Button entries are not backed by a property, so they skip the descriptor lookup.
              propertyItem = new ButtonPropertyItem(buttonProperty.Name, buttonProperty.ActionHandler, buttonProperty.ButtonText);
            }
            else
            {
              // Every other entry must name a property of the instance; a missing name throws,
              // giving the instance type and the property name.
              var pd = properties[property.Name];
              if (pd == null) {
                throw new InvalidOperationException($"Invalid property name {instance.GetType()}.{property.Name}");
              }

              // Checked before TableProperty, so expandable tables also get IsExpandable and
              // DefaultExpanded; neither table branch applies the entry's IsReadOnly flag.
              if (property is ExpandableTableProperty et) {
                var dgpi = CreateDataGridPropertyItem(instance, et, pd, properties);
                if (!string.IsNullOrEmpty(et.ItemHeaderProperty)) {
                  dgpi.RowHeaderPath = et.ItemHeaderProperty;
                }
                dgpi.IsExpandable = true;
                dgpi.DefaultExpanded = et.DefaultExpanded;
                propertyItem = dgpi;
              }
              else if (property is TableProperty tableProperty) {
                var dgpi = CreateDataGridPropertyItem(instance, tableProperty, pd, properties);
                if (!string.IsNullOrEmpty(tableProperty.ItemHeaderProperty)) {
                  dgpi.RowHeaderPath = tableProperty.ItemHeaderProperty;
                }
                propertyItem = dgpi;
              }
              else if (property is ConceptTableProperty conceptTableProperty) {
                propertyItem = CreateConceptTablePropertyItem(instance, conceptTableProperty, pd, properties);
                // The item is read-only if either the definition entry or the descriptor says so.
                propertyItem.IsReadOnly = property.IsReadOnly || pd.IsReadOnly;
              }
              else {
                propertyItem = CreatePropertyItem(pd, properties, instance);
                propertyItem.IsReadOnly = property.IsReadOnly || pd.IsReadOnly;
              }
            }

            if (propertyItem != null)
            {
              propertyItem.DisplayName = XmlLocalizationService.Trim(property.Header);
              propertyItem.Description = XmlLocalizationService.Trim(property.Description);
              propertyItem.IndentationLevel = property.IndentationLevel;
              propertyItem.Height = property.Height;
              propertyItem.FillTab = property.FillTab;
              propertyItem.FormatString = property.FormatString;
              propertyItem.IsComment = property.IsComment;
              if (!string.IsNullOrEmpty(property.Font))
              {
                propertyItem.FontFamily = property.Font;
              }
              // An entry without a header collapses the header area entirely.
              if (string.IsNullOrEmpty(property.Header))
              {
                propertyItem.HeaderPlacement = HeaderPlacement.Collapsed;
              }
              // VisibleBy from the view definition shows the item while the named property is true
              // and replaces any visibility the item already had; an unknown name is ignored.
              if (!string.IsNullOrEmpty(property.VisibleBy))
              {
                var descriptor = properties[property.VisibleBy];
                if (descriptor != null)
                {
                  propertyItem.IsVisibleDescriptor = descriptor;
                  propertyItem.IsVisibleValue = true;
                }
              }

              // The definition's selector style is used only when creation left the style at None;
              // styles other than the three mapped ones leave it at None.
              if (propertyItem.SelectorStyle == SelectorStyle.None) {
                propertyItem.SelectorStyle =
                  property.SelectorStyle == Concepts.Localization.SelectorStyle.ContextMenu
                    ? SelectorStyle.ContextMenu
                    : property.SelectorStyle == Concepts.Localization.SelectorStyle.ComboBox
                      ? SelectorStyle.ComboBox
                      : property.SelectorStyle == Concepts.Localization.SelectorStyle.VisualSelector
                        ? SelectorStyle.VisualSelector
                        : propertyItem.SelectorStyle;
              }

              // The "MultilineText" data type marks the item as multiline and lets it accept
              // Enter.
              if (property.DataType == "MultilineText")
              {
                propertyItem.DataTypes.Add(System.ComponentModel.DataAnnotations.DataType.MultilineText);
                propertyItem.AcceptsReturn = true;
              }
              
              group.Properties.Add(propertyItem);
            }
          }
        }
      }
      return tabs;
    }

    private ConceptTablePropertyItem CreateConceptTablePropertyItem(object instance,
      ConceptTableProperty property,
      PropertyDescriptor descriptor,
      PropertyDescriptorCollection descriptors)
    {
      var item = new ConceptTablePropertyItem(descriptor, descriptors);
      // SetProperties runs first, so the table settings below overwrite anything the attributes
      // set on the same fields.
      SetProperties(item, instance);

      item.RowHeaderPath = XmlLocalizationService.Trim(property.RowHeaderSource);
      item.ColumnHeaderPath = XmlLocalizationService.Trim(property.ColumnHeaderSource);
      item.RowHeaderFormatString = property.RowHeaderFormatString;
      item.ColumnHeaderFormatString = property.ColumnHeaderFormatString;
      item.InputDirection = InputDirection.None;

      // Columns are typed from the element type of the declared property type rather than from the
      // current value, and every column is built as a static TableColumn.
      Type elementType = item.Descriptor.PropertyType.GetListElementType();
      var columns = property.TableColumns.Select(c => CreateColumnDefinition(c, GetColumnPropertyType(elementType, c.Name), GetPropertyDescriptor(elementType, c.Name)));
      item.Columns.AddRange(columns);
      return item;
    }

    private DataGridPropertyItem CreateDataGridPropertyItem(object instance, Concepts.Localization.TableProperty tableProperty, PropertyDescriptor descriptor, PropertyDescriptorCollection descriptors)
    {
      var item = new DataGridPropertyItem(descriptor, descriptors);
      SetProperties(item, instance);
      // Table items always put their header above the grid.
      item.HeaderPlacement = HeaderPlacement.Top;

      item.RowHeaderPath = XmlLocalizationService.Trim(tableProperty.RowHeaderSource);
      item.ColumnHeaderPath = XmlLocalizationService.Trim(tableProperty.ColumnHeaderSource);
      item.RowHeaderFormatString = tableProperty.RowHeaderFormatString;
      item.ColumnHeaderFormatString = tableProperty.ColumnHeaderFormatString;
      item.ListCanAdd = tableProperty.CanInsert;
      item.ListCanRemove = tableProperty.CanDelete;
      item.CanMultipleEdit = tableProperty.CanMultipleEdit;
      item.CanEditByGroup = tableProperty.CanEditByGroup;
      // Any input direction other than None maps to Other.
      item.InputDirection = tableProperty.InputDirection == Concepts.Localization.TableInputDirection.None ? InputDirection.None : InputDirection.Other;
      // Items wrap when no column names a property, which includes a table with no columns at all.
      item.WrapItems = tableProperty.TableColumns.All(tc => string.IsNullOrEmpty(tc.Name));
      item.RefreshTriggers = tableProperty.RefreshTriggers;

      // Columns are added last, after SetProperties has applied the item's attribute settings for
      // this instance.
      AddTableColumns(tableProperty, item, instance);
      return item;
    }
  }

  /// <summary>
  /// Adds nothing to PropertyItem; CreateCore returns it for properties that carry
  /// MultipleSelectionAttribute, so its type alone marks them.
  /// </summary>
  public class MultipleSelectionPropertyItem : PropertyItem
  {
    public MultipleSelectionPropertyItem(PropertyDescriptor propertyDescriptor, PropertyDescriptorCollection propertyDescriptors) : base(propertyDescriptor, propertyDescriptors)
    {
    }
  }
}
