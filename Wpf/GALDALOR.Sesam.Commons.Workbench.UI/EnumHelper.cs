using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using OBBEBEX.Sigma.ConceptCore.DataAnnotations;
using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Helper class for coordinating around Enum's.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// Keyed by the non-nullable enum type. Callers get copies, so changing a returned list
        /// never alters the cache.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, List<object>> OrderedValuesCache = new();

        /// <summary>
        /// Returns a IEnumerable of enum values in the defined order.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static IEnumerable<T> GetOrderedValues<T>() where T : struct, System.Enum
        {
            return GetOrderedValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Returns a List of enum values (as objects) in the defined order.
        /// For nullable types, appends a null value to the end of the list.
        /// </summary>
        /// <param name="enumType">The enum type.</param>
        /// <returns>A list of enum values in the defined order.</returns>
        public static List<object> GetOrderedValues(Type enumType)
        {
            ArgumentNullException.ThrowIfNull(enumType);

            Type? nullableUnderlyingType = Nullable.GetUnderlyingType(enumType);
            bool isNullable = nullableUnderlyingType != null;
            Type baseEnumType = nullableUnderlyingType ?? enumType;

            if (!baseEnumType.IsEnum)
            {
                throw new ArgumentException($"Type '{baseEnumType.FullName}' is not an enum type.", nameof(enumType));
            }

            // GetOrAdd may run ComputeOrderedValues more than once under concurrency, but only one
            // result is stored.
            List<object> orderedValues = OrderedValuesCache.GetOrAdd(baseEnumType, ComputeOrderedValues);

            if (isNullable)
            {
                // Null is added to a fresh list so the cached list never contains it.
                var result = new List<object>(orderedValues);
                result.Add(null!);
                return result;
            }

            return orderedValues.ToList();
        }

        /// <summary>
        /// Clears the ordered values cache.
        /// </summary>
        public static void ClearCache()
        {
            OrderedValuesCache.Clear();
        }

        /// <summary>
        /// Values hidden by either Browsable(false) attribute are left out, but they still advance
        /// fallbackOrder. This keeps the implicit position of later values equal to their
        /// declaration index.
        /// </summary>
        private static List<object> ComputeOrderedValues(Type enumType)
        {
            Array values = System.Enum.GetValues(enumType);
            var orderedValues = new List<(object value, int order)>();

            int fallbackOrder = 0;
            foreach (object value in values)
            {
                // Aliased values with the same number can resolve to one name through ToString, so
                // that field can appear more than once.
                var field = enumType.GetField(value.ToString()!);
                if (field == null)
                {
                    fallbackOrder++;
                    continue;
                }

                // Check for BrowsableAttribute (standard .NET)
                var browsableAttr = field.GetCustomAttribute<BrowsableAttribute>();
                if (browsableAttr != null && !browsableAttr.Browsable)
                {
                    fallbackOrder++;
                    continue;
                }

                // Check for PropertyTools.DataAnnotations.BrowsableAttribute
                var dataAnnotationsBrowsableAttr = field.GetCustomAttribute<PropertyTools.DataAnnotations.BrowsableAttribute>();
                if (dataAnnotationsBrowsableAttr != null && !dataAnnotationsBrowsableAttr.Browsable)
                {
                    fallbackOrder++;
                    continue;
                }

                // Check for EnumDisplayOrderAttribute
                var orderAttribute = field.GetCustomAttribute<EnumDisplayOrderAttribute>();
                // An explicit order can tie with another value's declaration index. Ties are then
                // broken by name, e.g. order 1 on "Z" and index 1 on "B" gives B before Z.
                int order = orderAttribute?.Order ?? fallbackOrder;

                orderedValues.Add((value, order));
                fallbackOrder++;
            }

            // Sort by order, with secondary stable sort by enum name for values with the same order
            return orderedValues
                .OrderBy(x => x.order)
                .ThenBy(x => x.value.ToString())
                .Select(x => x.value)
                .ToList();
        }
    }
}
