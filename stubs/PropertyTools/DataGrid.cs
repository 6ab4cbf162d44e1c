// Stand-in for PropertyTools.Wpf's data grid (see PropertyTools.csproj), written from its callers: a grid of
// cells over a list (items in rows) or a list of lists, each cell made by the control factory from the cell
// definition that the cell definition factory picks for the cell's type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PropertyTools.DataAnnotations;

namespace PropertyTools.Wpf
{
    /// <summary>A cell of the grid.</summary>
    public struct CellRef(int row, int column) : IEquatable<CellRef>
    {
        public int Row { get; } = row;
        public int Column { get; } = column;
        public bool Equals(CellRef other) => Row == other.Row && Column == other.Column;
        public override bool Equals(object obj) => obj is CellRef c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(Row, Column);
        public override string ToString() => $"({Row},{Column})";
    }

    /// <summary>The rectangle between two cells.</summary>
    public class CellRange(CellRef a, CellRef b)
    {
        public int TopRow { get; } = Math.Min(a.Row, b.Row);
        public int BottomRow { get; } = Math.Max(a.Row, b.Row);
        public int LeftColumn { get; } = Math.Min(a.Column, b.Column);
        public int RightColumn { get; } = Math.Max(a.Column, b.Column);
        public int Rows => BottomRow - TopRow + 1;
        public int Columns => RightColumn - LeftColumn + 1;
    }

    /// <summary>A row or column of the grid: which property it shows and how.</summary>
    public abstract class PropertyDefinition
    {
        public string PropertyName { get; set; }
        public object Header { get; set; }
        public string FormatString { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsEditable { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public CultureInfo ConverterCulture { get; set; }
        public int MaxLength { get; set; }
        public bool CanSort { get; set; } = true;
        public string IsEnabledByProperty { get; set; }
        public IEnumerable ItemsSource { get; set; }
        public string ItemsSourceProperty { get; set; }
        public string SelectedValuePath { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Left;
        public Type PropertyDefinitionType { get; set; }
    }

    public class ColumnDefinition : PropertyDefinition
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Auto);
    }

    public class RowDefinition : PropertyDefinition
    {
        public GridLength Height { get; set; } = GridLength.Auto;
    }

    /// <summary>What the cell definition factory knows about a cell.</summary>
    public class CellDescriptor
    {
        public PropertyDefinition PropertyDefinition { get; set; }
        public PropertyDescriptor Descriptor { get; set; }
        public object Item { get; set; }
        public Type PropertyType { get; set; }
        public string BindingPath { get; set; }
        public object BindingSource { get; set; }
        public IEnumerable<Attribute> Attributes => Descriptor?.Attributes.OfType<Attribute>() ?? Enumerable.Empty<Attribute>();
    }

    public class CellDefinition
    {
        public string BindingPath { get; set; }
        public object BindingSource { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public CultureInfo ConverterCulture { get; set; }
        public string FormatString { get; set; }
        public bool IsReadOnly { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public object Tag { get; set; }
    }

    public class TextCellDefinition : CellDefinition { }

    public class CheckCellDefinition : CellDefinition { }

    public class ColorCellDefinition : CellDefinition { }

    public class SelectorCellDefinition : CellDefinition
    {
        public IEnumerable ItemsSource { get; set; }
        public string ItemsSourceProperty { get; set; }
        public string SelectedValuePath { get; set; }
        public string DisplayMemberPath { get; set; }
        public bool IsEditable { get; set; }
    }

    public interface ICellDefinitionFactory
    {
        CellDefinition CreateCellDefinition(CellDescriptor d);
    }

    /// <summary>Picks the cell definition for a cell's type and copies the row/column settings onto it.</summary>
    public class CellDefinitionFactory : ICellDefinitionFactory
    {
        public CellDefinition CreateCellDefinition(CellDescriptor d)
        {
            var cd = CreateCellDefinitionOverride(d);
            ApplyProperties(cd, d);
            return cd;
        }

        protected virtual CellDefinition CreateCellDefinitionOverride(CellDescriptor d)
        {
            var type = d.PropertyType ?? typeof(object);
            if (type == typeof(bool)) return new CheckCellDefinition();
            if (type.IsEnum) return new SelectorCellDefinition { ItemsSource = Enum.GetValues(type) };
            if (d.PropertyDefinition?.ItemsSource != null || d.PropertyDefinition?.ItemsSourceProperty != null)
                return new SelectorCellDefinition { ItemsSource = d.PropertyDefinition.ItemsSource, ItemsSourceProperty = d.PropertyDefinition.ItemsSourceProperty, IsEditable = d.PropertyDefinition.IsEditable };
            // Unlike PropertyTools' factory, which gives colour properties a colour cell, this
            // stub never returns a ColorCellDefinition. Any type other than bool, an enum or a
            // definition with an items source gets a text cell.
            return new TextCellDefinition();
        }

        protected virtual void ApplyProperties(CellDefinition cd, CellDescriptor d)
        {
            cd.BindingPath = d.BindingPath;
            cd.BindingSource = d.BindingSource;
            var pd = d.PropertyDefinition;
            if (pd == null) return;
            cd.Converter = pd.Converter;
            cd.ConverterParameter = pd.ConverterParameter;
            cd.FormatString = pd.FormatString;
            cd.IsReadOnly = pd.IsReadOnly || (d.Descriptor?.IsReadOnly ?? false);
            cd.HorizontalAlignment = pd.HorizontalAlignment;
            if (cd is SelectorCellDefinition s) s.SelectedValuePath ??= pd.SelectedValuePath;
        }
    }

    public interface IDataGridControlFactory
    {
        FrameworkElement CreateDisplayControl(CellDefinition d);
        FrameworkElement CreateEditControl(CellDefinition d);
    }

    /// <summary>Makes a cell's display control (text) and edit control (text box, combo box, check box).</summary>
    public class DataGridControlFactory : IDataGridControlFactory
    {
        public FrameworkElement CreateDisplayControl(CellDefinition d) => CreateDisplayControlOverride(d);
        public FrameworkElement CreateEditControl(CellDefinition d) => CreateEditControlOverride(d);

        protected virtual FrameworkElement CreateDisplayControlOverride(CellDefinition d)
        {
            if (d is CheckCellDefinition) return CreateCheckBoxControl(d);
            if (d is SelectorCellDefinition s) return CreateTextBlockControl(s);
            // Any other definition, a ColorCellDefinition included, shows as plain text here. The
            // library's control factory shows a colour cell with a colour control rather than
            // text.
            return CreateTextBlockControl(d);
        }

        protected virtual FrameworkElement CreateEditControlOverride(CellDefinition d)
        {
            if (d.IsReadOnly || d is CheckCellDefinition) return null;
            if (d is SelectorCellDefinition s) return CreateComboBox(s);
            if (d is TextCellDefinition t) return CreateTextBox(t);
            // A ColorCellDefinition ends here with no edit control, so colour cells cannot be
            // edited in this stub. The library edits them with its colour picker.
            return null;
        }

        protected virtual FrameworkElement CreateCheckBoxControl(CellDefinition d)
        {
            var c = new CheckBox { IsEnabled = !d.IsReadOnly, HorizontalAlignment = HorizontalAlignment.Center };
            c.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, CreateBinding(d));
            return c;
        }

        protected virtual FrameworkElement CreateTextBlockControl(CellDefinition d)
        {
            var c = new TextBlock { HorizontalAlignment = d.HorizontalAlignment, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
            c.SetBinding(TextBlock.TextProperty, CreateOneWayBinding(d));
            return c;
        }

        protected virtual FrameworkElement CreateTextBlockControl(SelectorCellDefinition d) => CreateTextBlockControl((CellDefinition)d);

        protected virtual FrameworkElement CreateTextBox(TextCellDefinition d)
        {
            var c = new TextBox { HorizontalContentAlignment = d.HorizontalAlignment, IsReadOnly = d.IsReadOnly };
            var binding = CreateBinding(d);
            binding.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;
            c.SetBinding(TextBox.TextProperty, binding);
            return c;
        }

        protected virtual FrameworkElement CreateComboBox(SelectorCellDefinition d)
        {
            var c = new ComboBox { IsEditable = d.IsEditable, ItemsSource = d.ItemsSource, SelectedValuePath = d.SelectedValuePath, DisplayMemberPath = d.DisplayMemberPath };
            if (d.ItemsSourceProperty != null) c.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(d.ItemsSourceProperty) { Source = d.BindingSource });
            c.SetBinding(d.SelectedValuePath != null ? System.Windows.Controls.Primitives.Selector.SelectedValueProperty : System.Windows.Controls.Primitives.Selector.SelectedItemProperty, CreateBinding(d));
            return c;
        }

        protected virtual Binding CreateBinding(CellDefinition d) => new Binding(d.BindingPath)
        {
            Source = d.BindingSource,
            Mode = d.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay,
            Converter = d.Converter,
            ConverterParameter = d.ConverterParameter,
            ConverterCulture = d.ConverterCulture,
            ValidatesOnDataErrors = true,
            ValidatesOnExceptions = true
        };

        protected virtual Binding CreateOneWayBinding(CellDefinition d)
        {
            var b = CreateBinding(d);
            b.Mode = BindingMode.OneWay;
            if (d.FormatString != null) b.StringFormat = d.FormatString.Contains('{') ? d.FormatString : "{0:" + d.FormatString + "}";
            return b;
        }
    }

    /// <summary>How the grid reads and changes its items source.</summary>
    public interface IDataGridOperator
    {
        int InsertItem(int index);
        bool DeleteItem(int index);
        object GetCellValue(CellRef cell);
        bool TrySetCellValue(CellRef cell, object value);
        CellDescriptor CreateCellDescriptor(CellRef cell);
        Type GetPropertyType(CellRef cell);
        int GetItemsSourceIndex(int index);
        int GetCollectionViewIndex(int index);
    }

    /// <summary>The grid's items source is a list of items (a row or column per item, a property per column or row).</summary>
    public class DataGridOperator(DataGrid owner) : IDataGridOperator
    {
        public DataGrid Owner { get; } = owner;

        protected IList List => Owner.ItemsSource;

        protected virtual int GetItemIndex(CellRef cell) => GetItemsSourceIndex(Owner.ItemsInRows ? cell.Row : cell.Column);

        protected virtual PropertyDefinition GetDefinition(CellRef cell)
        {
            if (Owner.ItemsInRows) return cell.Column < Owner.ColumnDefinitions.Count ? Owner.ColumnDefinitions[cell.Column] : null;
            return cell.Row < Owner.RowDefinitions.Count ? Owner.RowDefinitions[cell.Row] : null;
        }

        public virtual CellDescriptor CreateCellDescriptor(CellRef cell)
        {
            var index = GetItemIndex(cell);
            var item = List != null && index < List.Count ? List[index] : null;
            var pd = GetDefinition(cell);
            var descriptor = item == null || string.IsNullOrEmpty(pd?.PropertyName) ? null : TypeDescriptor.GetProperties(item)[pd.PropertyName];
            return new CellDescriptor
            {
                PropertyDefinition = pd,
                Descriptor = descriptor,
                Item = item,
                PropertyType = descriptor?.PropertyType ?? item?.GetType() ?? typeof(object),
                BindingPath = descriptor != null ? pd.PropertyName : $"[{index}]",
                BindingSource = descriptor != null ? item : List
            };
        }

        public virtual Type GetPropertyType(CellRef cell) => CreateCellDescriptor(cell).PropertyType;

        /// <summary>The items source index of the item shown at a row (or column) of the sorted view.</summary>
        public virtual int GetItemsSourceIndex(int index)
        {
            if (Owner.CollectionView == null || List == null) return index;
            var item = Owner.CollectionView.Cast<object>().ElementAtOrDefault(index);
            return item == null ? index : List.IndexOf(item);
        }

        /// <summary>The row (or column) of the sorted view that shows an items source index.</summary>
        public virtual int GetCollectionViewIndex(int index)
        {
            if (Owner.CollectionView == null || List == null || index < 0 || index >= List.Count) return index;
            var item = List[index];
            var i = 0;
            foreach (var o in Owner.CollectionView)
            {
                if (Equals(o, item)) return i;
                i++;
            }
            return index;
        }

        public virtual object GetCellValue(CellRef cell)
        {
            var d = CreateCellDescriptor(cell);
            return d.Descriptor != null ? d.Descriptor.GetValue(d.Item) : d.Item;
        }

        public virtual bool TrySetCellValue(CellRef cell, object value)
        {
            var d = CreateCellDescriptor(cell);
            try
            {
                if (d.Descriptor != null)
                {
                    if (d.Descriptor.IsReadOnly) return false;
                    d.Descriptor.SetValue(d.Item, ConvertValue(value, d.PropertyType));
                }
                else if (List != null && !List.IsReadOnly)
                {
                    List[GetItemIndex(cell)] = ConvertValue(value, GetItemType(List));
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected static object ConvertValue(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            var converter = TypeDescriptor.GetConverter(type);
            return value is string s && converter.CanConvertFrom(typeof(string)) ? converter.ConvertFromString(null, CultureInfo.CurrentCulture, s) : Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }

        public virtual int InsertItem(int index)
        {
            if (List == null) return -1;
            var item = CreateItem(GetItemType(List));
            if (index < 0) return List.Add(item);
            List.Insert(index, item);
            return index;
        }

        public virtual bool DeleteItem(int index)
        {
            if (List == null || index < 0 || index >= List.Count) return false;
            List.RemoveAt(index);
            return true;
        }

        protected virtual Type GetItemType(IList list) => TypeHelper.GetItemType(list) ?? typeof(object);

        protected virtual object CreateItem(Type itemType) =>
            Owner.CreateItem != null ? Owner.CreateItem() : itemType == typeof(string) ? string.Empty : itemType.IsAbstract || itemType.IsInterface ? null : Activator.CreateInstance(itemType);
    }

    /// <summary>The grid's items source is a list of lists (a row or column per inner list).</summary>
    public class ListListOperator(DataGrid owner) : DataGridOperator(owner)
    {
        public override CellDescriptor CreateCellDescriptor(CellRef cell)
        {
            var inner = (Owner.ItemsInRows ? cell.Row : cell.Column) < List?.Count ? List[Owner.ItemsInRows ? cell.Row : cell.Column] as IList : null;
            var index = Owner.ItemsInRows ? cell.Column : cell.Row;
            return new CellDescriptor
            {
                PropertyDefinition = GetDefinition(cell),
                Item = inner != null && index < inner.Count ? inner[index] : null,
                PropertyType = inner == null ? typeof(object) : TypeHelper.GetItemType(inner) ?? typeof(object),
                BindingPath = $"[{index}]",
                BindingSource = inner
            };
        }

        public override object GetCellValue(CellRef cell) => CreateCellDescriptor(cell).Item;

        public override bool TrySetCellValue(CellRef cell, object value)
        {
            var d = CreateCellDescriptor(cell);
            if (d.BindingSource is not IList inner || inner.IsReadOnly) return false;
            try
            {
                inner[Owner.ItemsInRows ? cell.Column : cell.Row] = ConvertValue(value, d.PropertyType);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>Type tests the grids use.</summary>
    public static class TypeHelper
    {
        public static bool Is(Type type, Type baseType) => type != null && baseType.IsAssignableFrom(Nullable.GetUnderlyingType(type) ?? type);

        public static Type GetItemType(IEnumerable list)
        {
            var type = list?.GetType();
            if (type == null) return null;
            if (type.IsArray) return type.GetElementType();
            var e = type.GetInterfaces().Append(type).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return e?.GetGenericArguments()[0] ?? FindBiggestCommonType(list);
        }

        public static Type GetItemType(Type listType) =>
            listType.IsArray ? listType.GetElementType() : listType.GetInterfaces().Append(listType).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];

        public static bool IsIListIList(IList list) => list != null && IsIListIList(list.GetType());

        public static Type FindBiggestCommonType(IEnumerable items)
        {
            Type type = null;
            foreach (var item in items ?? Array.Empty<object>())
            {
                if (item == null) continue;
                var t = item.GetType();
                if (type == null) type = t;
                while (type != null && !type.IsAssignableFrom(t)) type = type.BaseType;
            }
            return type;
        }

        public static bool IsIListIList(Type type) => typeof(IList).IsAssignableFrom(type) && GetListItemType(type) is { } inner && typeof(IList).IsAssignableFrom(inner);

        private static Type GetListItemType(Type type) =>
            type.IsArray ? type.GetElementType() : type.GetInterfaces().Append(type).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>))?.GetGenericArguments()[0];
    }
}
