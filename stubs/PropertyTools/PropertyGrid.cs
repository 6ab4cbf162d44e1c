// Stand-in for PropertyTools.Wpf's property grid (see PropertyTools.csproj), written from its callers:
// the operator turns an object's properties into tabs, groups and property items; the control factory
// makes a control for each item, bound to the item's property.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using PropertyTools.DataAnnotations;

namespace PropertyTools.Wpf
{
    /// <summary>One property of the object the grid shows.</summary>
    public class PropertyItem : INotifyPropertyChanged
    {
        public PropertyItem(PropertyDescriptor propertyDescriptor, PropertyDescriptorCollection propertyDescriptors)
        {
            Descriptor = propertyDescriptor;
            Properties = propertyDescriptors;
            PropertyName = propertyDescriptor?.Name;
            DisplayName = propertyDescriptor?.DisplayName;
            Description = propertyDescriptor?.Description;
            Category = propertyDescriptor?.Category;
            IsReadOnly = propertyDescriptor?.IsReadOnly ?? false;
            ActualPropertyType = propertyDescriptor == null ? typeof(object) : Nullable.GetUnderlyingType(propertyDescriptor.PropertyType) ?? propertyDescriptor.PropertyType;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public PropertyDescriptor Descriptor { get; }
        public PropertyDescriptorCollection Properties { get; }
        public string PropertyName { get; set; }
        public Type ActualPropertyType { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string Tab { get; set; }
        public int SortIndex { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsEditable { get; set; }
        public bool IsOptional { get; set; }
        public bool IsComment { get; set; }
        public bool IsSlidable { get; set; }
        public double SliderMinimum { get; set; }
        public double SliderMaximum { get; set; }
        public bool IsFilePath { get; set; }
        public bool IsFileOpenDialog { get; set; }
        public bool IsDirectoryPath { get; set; }
        public string FilePathFilter { get; set; }
        public string FilePathDefaultExtension { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string FormatString { get; set; }
        public IEnumerable ItemsSource { get; set; }
        public PropertyDescriptor ItemsSourceDescriptor { get; set; }
        public PropertyDescriptor RelativePathDescriptor { get; set; }
        public PropertyDescriptor FilterDescriptor { get; set; }
        public PropertyDescriptor DefaultExtensionDescriptor { get; set; }
        public PropertyDescriptor IsEnabledDescriptor { get; set; }
        public object IsEnabledValue { get; set; }
        public PropertyDescriptor IsVisibleDescriptor { get; set; }
        public object IsVisibleValue { get; set; }
        public PropertyDescriptor OptionalDescriptor { get; set; }
        public string SelectedValuePath { get; set; }
        public int IndentationLevel { get; set; }
        public double Height { get; set; } = double.NaN;
        public bool FillTab { get; set; }
        public string FontFamily { get; set; }
        public double FontSize { get; set; } = double.NaN;
        public bool AutoUpdateText { get; set; }
        public bool AcceptsReturn { get; set; }
        public int MaxLength { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public HeaderPlacement HeaderPlacement { get; set; }
        public SelectorStyle SelectorStyle { get; set; }
        public Type InnerType { get; set; }
        public List<ColumnDefinition> Columns { get; } = new();
        public IEnumerable ListItemItemsSource { get; set; }
        public bool ListCanAdd { get; set; } = true;
        public bool ListCanRemove { get; set; } = true;
        public InputDirection InputDirection { get; set; }
        public ICollection<System.ComponentModel.DataAnnotations.DataType> DataTypes { get; } = new List<System.ComponentModel.DataAnnotations.DataType>();

        public PropertyDescriptor GetDescriptor(string name) => name == null ? null : Properties?.Find(name, false);

        public T GetAttribute<T>() where T : Attribute => Descriptor?.Attributes.OfType<T>().FirstOrDefault();

        /// <summary>A two-way binding to the property, through the item's converter.</summary>
        public virtual Binding CreateBinding(UpdateSourceTrigger trigger = UpdateSourceTrigger.Default, bool applyFormat = true)
        {
            var binding = new Binding(Descriptor.Name)
            {
                Mode = IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay,
                Converter = Converter,
                ConverterParameter = ConverterParameter,
                UpdateSourceTrigger = trigger,
                ValidatesOnDataErrors = true,
                ValidatesOnExceptions = true
            };
            if (applyFormat && FormatString != null)
            {
                binding.StringFormat = FormatString.Contains('{') ? FormatString : "{0:" + FormatString + "}";
            }
            return binding;
        }
    }

    public class Group
    {
        public string Header { get; set; }
        public string Description { get; set; }
        public IList<PropertyItem> Properties { get; } = new List<PropertyItem>();
    }

    public class Tab : INotifyPropertyChanged
    {
        private bool hasErrors;
        private bool hasWarnings;
        public event PropertyChangedEventHandler PropertyChanged;
        public string Header { get; set; }
        public string Description { get; set; }
        public string Id { get; set; }
        public object Icon { get; set; }
        public IList<Group> Groups { get; } = new List<Group>();
        public bool HasErrors { get => hasErrors; set { hasErrors = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasErrors))); } }

        /// <summary>Sets HasErrors from the instance's errors on this tab's properties.</summary>
        public void UpdateHasErrors(IDataErrorInfo instance) =>
            HasErrors = Groups.SelectMany(g => g.Properties).Any(p => !string.IsNullOrEmpty(instance[p.PropertyName]));

        public bool HasWarnings { get => hasWarnings; set { hasWarnings = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasWarnings))); } }
    }

    public interface IPropertyGridOptions
    {
        bool ShowReadOnlyProperties { get; }
        bool ShowDeclaredOnly { get; }
    }

    public interface IPropertyGridOperator
    {
        IEnumerable<Tab> CreateModel(object instance, bool isEnumerable, IPropertyGridOptions options);
    }

    /// <summary>Reads an object's browsable properties into tabs (by category) with their items.</summary>
    public class PropertyGridOperator : IPropertyGridOperator
    {
        public string DefaultTabName { get; set; } = "Properties";
        public string DefaultCategoryName { get; set; } = "Misc";

        /// <summary>Forgets what the previous instance's model left behind.</summary>
        protected virtual void Reset()
        {
        }

        /// <summary>
        /// This stub ignores isEnumerable and options.ShowDeclaredOnly, and keeps properties in the
        /// order TypeDescriptor returns them. The library's operator uses these arguments and
        /// orders items by their sort index.
        /// </summary>
        public virtual IEnumerable<Tab> CreateModel(object instance, bool isEnumerable, IPropertyGridOptions options)
        {
            Reset();
            if (instance == null) return Enumerable.Empty<Tab>();
            var properties = TypeDescriptor.GetProperties(instance);
            var tabs = new List<Tab>();
            foreach (PropertyDescriptor pd in properties)
            {
                if (!pd.IsBrowsable || pd.Attributes.OfType<DataAnnotations.BrowsableAttribute>().Any(a => !a.Browsable)) continue;
                if (options != null && !options.ShowReadOnlyProperties && pd.IsReadOnly) continue;
                var pi = CreatePropertyItem(pd, properties, instance);
                var tabName = pi.Tab ?? DefaultTabName;
                var tab = tabs.FirstOrDefault(t => t.Header == tabName);
                if (tab == null) tabs.Add(tab = new Tab { Header = tabName });
                var groupName = pi.Category ?? DefaultCategoryName;
                var group = tab.Groups.FirstOrDefault(g => g.Header == groupName);
                if (group == null) tab.Groups.Add(group = new Group { Header = groupName });
                group.Properties.Add(pi);
            }
            return tabs;
        }

        public virtual PropertyItem CreatePropertyItem(PropertyDescriptor pd, PropertyDescriptorCollection properties, object instance)
        {
            var pi = CreateCore(pd, properties);
            SetProperties(pi, instance);
            return pi;
        }

        protected virtual PropertyItem CreateCore(PropertyDescriptor pd, PropertyDescriptorCollection properties) => new PropertyItem(pd, properties);

        protected virtual void SetProperties(PropertyItem pi, object instance)
        {
            foreach (Attribute attribute in pi.Descriptor.Attributes)
            {
                SetAttribute(attribute, pi, instance);
            }
        }

        /// <summary>
        /// Only four standard attributes are read here. Tab, SortIndex, the slider, file-path,
        /// converter and other item settings stay at their defaults unless a derived operator sets
        /// them. The library's operator fills these from its own data annotations.
        /// </summary>
        protected virtual void SetAttribute(Attribute attribute, PropertyItem pi, object instance)
        {
            switch (attribute)
            {
                case CategoryAttribute c: pi.Category = c.Category; break;
                case DisplayNameAttribute d: pi.DisplayName = d.DisplayName; break;
                case DescriptionAttribute d: pi.Description = d.Description; break;
                case ReadOnlyAttribute r: pi.IsReadOnly |= r.IsReadOnly; break;
            }
        }
    }

    public class PropertyControlFactoryOptions
    {
        public DataTemplate ValidationErrorTemplate { get; set; }
        public Style ValidationErrorStyle { get; set; }
        public bool EnumAsRadioButtonsLimit { get; set; }
    }

    public interface IPropertyGridControlFactory
    {
        FrameworkElement CreateControl(PropertyItem pi, PropertyControlFactoryOptions options);
        ContentControl CreateErrorControl(PropertyItem pi, object instance, Tab tab, PropertyControlFactoryOptions options);
        void SetValidationErrorStyle(FrameworkElement control, PropertyControlFactoryOptions options);
        void UpdateTabForValidationResults(Tab tab, object instance);
    }

    /// <summary>Makes the editing control of a property item, by its type and attributes.</summary>
    public class PropertyGridControlFactory : IPropertyGridControlFactory
    {
        /// <summary>
        /// Only comments, bools, enums, items-source properties, lists and plain text are handled.
        /// A property marked as a file path, directory, slider or colour still gets a text box
        /// here, where the library's factory makes a dedicated control.
        /// </summary>
        public virtual FrameworkElement CreateControl(PropertyItem property, PropertyControlFactoryOptions options)
        {
            if (property.IsComment) return CreateCommentControl(property);
            var type = property.ActualPropertyType;
            if (type == typeof(bool)) return CreateBoolControl(property);
            if (type.IsEnum) return CreateEnumControl(property, options);
            if (property.ItemsSource != null || property.ItemsSourceDescriptor != null) return CreateComboBoxControl(property);
            if (typeof(IList).IsAssignableFrom(type) && type != typeof(string)) return CreateGridControl(property);
            return CreateDefaultControl(property);
        }

        protected virtual FrameworkElement CreateBoolControl(PropertyItem property)
        {
            var c = new CheckBox { IsEnabled = !property.IsReadOnly };
            c.SetBinding(ToggleButton.IsCheckedProperty, property.CreateBinding());
            return c;
        }

        protected virtual IEnumerable<object> GetEnumValues(Type enumType) => Enum.GetValues(enumType).Cast<object>();

        protected virtual FrameworkElement CreateEnumControl(PropertyItem property, PropertyControlFactoryOptions options)
        {
            var values = GetEnumValues(property.ActualPropertyType).ToList();
            if (property.SelectorStyle == SelectorStyle.RadioButtons)
            {
                var list = new RadioButtonList { ItemsSource = values, IsEnabled = !property.IsReadOnly };
                list.SetBinding(RadioButtonList.ValueProperty, property.CreateBinding());
                return list;
            }
            var c = new ComboBox { ItemsSource = values, IsEnabled = !property.IsReadOnly };
            c.SetBinding(Selector.SelectedValueProperty, property.CreateBinding());
            return c;
        }

        protected virtual FrameworkElement CreateComboBoxControl(PropertyItem property)
        {
            var c = new ComboBox { IsEditable = property.IsEditable, ItemsSource = property.ItemsSource, SelectedValuePath = property.SelectedValuePath };
            if (property.ItemsSourceDescriptor != null) c.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(property.ItemsSourceDescriptor.Name));
            c.SetBinding(Selector.SelectedValueProperty, property.CreateBinding());
            return c;
        }

        protected virtual FrameworkElement CreateGridControl(PropertyItem property)
        {
            var grid = new DataGrid();
            foreach (var c in property.Columns) grid.ColumnDefinitions.Add(c);
            grid.SetBinding(DataGrid.ItemsSourceProperty, property.CreateBinding());
            return grid;
        }

        protected virtual FrameworkElement CreateCommentControl(PropertyItem property)
        {
            var c = new TextBlock { TextWrapping = TextWrapping.Wrap };
            c.SetBinding(TextBlock.TextProperty, property.CreateBinding());
            return c;
        }

        protected virtual FrameworkElement CreateDefaultControl(PropertyItem property)
        {
            var c = new TextBox { IsReadOnly = property.IsReadOnly, AcceptsReturn = property.AcceptsReturn };
            c.SetBinding(TextBox.TextProperty, property.CreateBinding(property.AutoUpdateText ? UpdateSourceTrigger.PropertyChanged : UpdateSourceTrigger.LostFocus));
            return c;
        }

        public virtual ContentControl CreateErrorControl(PropertyItem pi, object instance, Tab tab, PropertyControlFactoryOptions options)
        {
            var c = new ContentControl { ContentTemplate = options.ValidationErrorTemplate, Focusable = false };
            c.SetBinding(ContentControl.ContentProperty, new Binding($"[{pi.PropertyName}]"));
            return c;
        }

        public virtual void SetValidationErrorStyle(FrameworkElement control, PropertyControlFactoryOptions options)
        {
            if (options.ValidationErrorStyle != null) control.Style = options.ValidationErrorStyle;
        }

        public virtual void UpdateTabForValidationResults(Tab tab, object instance)
        {
            if (instance is IDataErrorInfo info) tab.UpdateHasErrors(info);
        }
    }

    /// <summary>The property grid control: shows the tabs the operator makes for SelectedObject.</summary>
    public class PropertyGrid : Control
    {
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register(nameof(SelectedObject), typeof(object), typeof(PropertyGrid), new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).UpdateControls()));
        public static readonly DependencyProperty OperatorProperty =
            DependencyProperty.Register(nameof(Operator), typeof(IPropertyGridOperator), typeof(PropertyGrid), new PropertyMetadata(new PropertyGridOperator(), (d, e) => ((PropertyGrid)d).UpdateControls()));
        public static readonly DependencyProperty ControlFactoryProperty =
            DependencyProperty.Register(nameof(ControlFactory), typeof(IPropertyGridControlFactory), typeof(PropertyGrid), new PropertyMetadata(new PropertyGridControlFactory(), (d, e) => ((PropertyGrid)d).UpdateControls()));

        private readonly ContentPresenter presenter = new();

        public PropertyGrid()
        {
            Template = new ControlTemplate(typeof(PropertyGrid)) { VisualTree = new FrameworkElementFactory(typeof(ContentPresenter), "PART_Content") };
        }

        public object SelectedObject { get => GetValue(SelectedObjectProperty); set => SetValue(SelectedObjectProperty, value); }
        public IPropertyGridOperator Operator { get => (IPropertyGridOperator)GetValue(OperatorProperty); set => SetValue(OperatorProperty, value); }
        public IPropertyGridControlFactory ControlFactory { get => (IPropertyGridControlFactory)GetValue(ControlFactoryProperty); set => SetValue(ControlFactoryProperty, value); }
        public PropertyControlFactoryOptions Options { get; } = new();

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Content") is ContentPresenter cp) cp.Content = presenter;
            UpdateControls();
        }

        /// <summary>
        /// Every call rebuilds the whole TabControl, so the selected tab and scroll position are
        /// lost. CreateModel gets no options, so read-only properties always show. The library's
        /// grid passes its own ShowReadOnlyProperties and ShowDeclaredOnly settings.
        /// </summary>
        public void UpdateControls()
        {
            var instance = SelectedObject;
            var tabs = new TabControl();
            if (instance != null && Operator != null)
            {
                foreach (var tab in Operator.CreateModel(instance, false, null))
                {
                    var panel = new StackPanel { DataContext = instance };
                    foreach (var group in tab.Groups)
                    {
                        var box = new GroupBox { Header = group.Header };
                        var items = new Grid();
                        items.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = GridLength.Auto });
                        items.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
                        foreach (var pi in group.Properties)
                        {
                            var row = items.RowDefinitions.Count;
                            items.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = GridLength.Auto });
                            var label = new Label { Content = pi.DisplayName, ToolTip = pi.Description };
                            var control = ControlFactory.CreateControl(pi, Options);
                            Grid.SetRow(label, row);
                            Grid.SetRow(control, row);
                            Grid.SetColumn(control, 1);
                            items.Children.Add(label);
                            items.Children.Add(control);
                        }
                        box.Content = items;
                        panel.Children.Add(box);
                    }
                    ControlFactory.UpdateTabForValidationResults(tab, instance);
                    tabs.Items.Add(new TabItem { Header = tab.Header, Content = new ScrollViewer { Content = panel } });
                }
            }
            presenter.Content = tabs;
        }
    }

    /// <summary>The objects the grid edits together; the grid shows the properties of their biggest common type.</summary>
    public class ItemsBag(IEnumerable items)
    {
        public IList Items { get; } = items.Cast<object>().ToList();
        public Type BiggestType { get; } = TypeHelper.FindBiggestCommonType(items) ?? typeof(object);
    }

    /// <summary>One radio button a value; Value is the checked one.</summary>
    public class RadioButtonList : ItemsControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(object), typeof(RadioButtonList), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RadioButtonList)d).Check()));

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public IValueConverter DescriptionConverter { get; set; }

        protected override DependencyObject GetContainerForItemOverride() => new RadioButton();

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            var button = (RadioButton)element;
            button.Content = DescriptionConverter?.Convert(item, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture) ?? item;
            button.IsChecked = Equals(item, Value);
            button.Checked += (_, _) => Value = item;
        }

        private void Check()
        {
            foreach (var item in Items)
            {
                if (ItemContainerGenerator.ContainerFromItem(item) is RadioButton b) b.IsChecked = Equals(item, Value);
            }
        }
    }

    public static class PropertyDescriptorExtensions
    {
        public static T GetFirstAttributeOrDefault<T>(this PropertyDescriptor descriptor) where T : Attribute =>
            descriptor.Attributes.OfType<T>().FirstOrDefault();
    }
}
