/*
 * Inspects a data source's items by reflection. It finds their element type and their property
 * descriptors, which it can filter by IgnoreInDataSourceAttribute and order by
 * TableColumnOrderAttribute. It also picks the field names that can be plotted on the X and Y
 * axes. Descriptors come from the first item when items implement ICustomTypeDescriptor, so
 * per-instance properties are seen; otherwise they come from the static element type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public static class DataSourceExtensions
    {
        public static Type GetItemsType(this DataSource ds)
        {
            if (ds == null)
            {
                return null;
            }

            return ds.Items.GetItemsType();
        }

        public static Type GetItemsType(this IEnumerable items)
        {
            if (items == null)
            {
                return null;
            }

            // AsQueryable finds the IEnumerable<T> the collection implements, so a
            // List<List<string>> from CsvDataSource reports List<string>. A collection with no
            // generic element type makes AsQueryable throw ArgumentException.
            return items.AsQueryable().ElementType;
        }

        public static IEnumerable<PropertyDescriptor> GetPropertyDescriptors(this DataSource dataSource)
        {
            return dataSource != null
                ? dataSource.Items.GetPropertyDescriptors()
                : Array.Empty<PropertyDescriptor>();
        }

        public static IEnumerable<PropertyDescriptor> GetPropertyDescriptors(this IList items)
        {
            if (items == null)
            {
                return Array.Empty<PropertyDescriptor>();
            }

            var itemsType = items.AsQueryable().ElementType;
            // The Any check requires at least one item before the first one is asked for its
            // properties; an empty list falls back to the element type's descriptors.
            if (typeof(ICustomTypeDescriptor).IsAssignableFrom(itemsType) && items.Cast<ICustomTypeDescriptor>().Any())
            {
                return items.Cast<ICustomTypeDescriptor>().First().GetProperties().Cast<PropertyDescriptor>();
            }

            return TypeDescriptor.GetProperties(itemsType).Cast<PropertyDescriptor>();
        }

        public static IEnumerable<PropertyDescriptor> GetDataSourceProperties(this DataSource dataSource)
        {
            // Contains matches any attribute equal to a fresh IgnoreInDataSourceAttribute. The
            // remaining descriptors are sorted by the key TableColumnOrderAttribute.GetOrder gives
            // each one. A null source yields an empty sequence through GetPropertyDescriptors.
            return dataSource.GetPropertyDescriptors()
                .Where(p => !p.Attributes.Contains(new IgnoreInDataSourceAttribute()))
                .OrderBy(TableColumnOrderAttribute.GetOrder);
        }

        /// <summary>
        /// Applies the same filter and order as GetDataSourceProperties, but takes any sequence of
        /// items rather than a DataSource.
        /// </summary>
        public static IEnumerable<PropertyDescriptor> GetDataSourcePropertyDescriptors(this IEnumerable items)
        {
            if (items == null)
            {
                return Array.Empty<PropertyDescriptor>();
            }

            var itemsType = items.AsQueryable().ElementType;
            if (typeof(ICustomTypeDescriptor).IsAssignableFrom(itemsType) && items.Cast<ICustomTypeDescriptor>().Any())
            {
                return items.Cast<ICustomTypeDescriptor>().First().GetProperties().Cast<PropertyDescriptor>()
                    .Where(p => !p.Attributes.Contains(new IgnoreInDataSourceAttribute()))
                    .OrderBy(TableColumnOrderAttribute.GetOrder);
            }

            return TypeDescriptor.GetProperties(itemsType).Cast<PropertyDescriptor>()
                .Where(p => !p.Attributes.Contains(new IgnoreInDataSourceAttribute()))
                .OrderBy(TableColumnOrderAttribute.GetOrder);
        }

        public static IList<string> GetPlotDataFieldsX(this DataSource dataSource)
        {
            return GetPlotDataFieldNames(dataSource, includeOnXAxis: true, includeOnYAxis: false);
        }

        public static IList<string> GetPlotDataFieldsY(this DataSource dataSource)
        {
            return GetPlotDataFieldNames(dataSource, includeOnXAxis: false, includeOnYAxis: true);
        }

        /// <summary>
        /// Keeps numeric properties only. If any descriptor, numeric or not, has an X or Y axis
        /// attribute, only those tagged for the requested axis stay, in descriptor order. For
        /// example, with Time tagged X, Depth tagged Y and an untagged int Count, X gives Time and
        /// Y gives Depth, and Count appears in neither. Without tags, every numeric property is
        /// kept and sorted by name.
        /// </summary>
        private static IList<string> GetPlotDataFieldNames(DataSource dataSource, bool includeOnXAxis, bool includeOnYAxis)
        {
            if (dataSource == null)
            {
                return new List<string>();
            }

            // Explicit DataFields, such as CsvDataSource's columns, win: every field name is
            // returned for both axes, and the axis flags and numeric filter are not applied.
            if (dataSource.DataFields != null) {
                return dataSource.DataFields.Select(f => f.Name).ToList();
            }

            // Extract all property descriptors
            var items = dataSource.Items.GetDataSourcePropertyDescriptors().ToArray();

            // Check if data source contains any axis specific data fields
            var hasAxisSpecificFields = items.Any(HasAxisSpecificPlotDataField);

            // Create properties and apply filters
            var fields = items
                .Where(propertyDescriptor => propertyDescriptor.PropertyType.TypeHasNumericValue())
                .Where(p => !hasAxisSpecificFields || (includeOnXAxis && HasXAxisDataField(p)) || (includeOnYAxis && HasYAxisDataField(p))).Select(p => p.Name);

            // Without axis specific data fields, the fields are sorted by name
            if (!hasAxisSpecificFields)
            {
                fields = fields.OrderBy(p => p);
            }

            return fields.ToReadOnlyCollection();
        }

        private static bool HasAxisSpecificPlotDataField(PropertyDescriptor propertyDescriptor) => HasXAxisDataField(propertyDescriptor) || HasYAxisDataField(propertyDescriptor);

        private static bool HasXAxisDataField(PropertyDescriptor propertyDescriptor) => propertyDescriptor.Attributes.OfType<XAxisDataFieldAttribute>().Any();

        private static bool HasYAxisDataField(PropertyDescriptor propertyDescriptor) => propertyDescriptor.Attributes.OfType<YAxisDataFieldAttribute>().Any();
    }
}
