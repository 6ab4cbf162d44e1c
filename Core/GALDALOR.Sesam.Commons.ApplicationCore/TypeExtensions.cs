using System;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    public static class TypeExtensions
    {
        /// <summary>
        ///     Gets the first custom attribute of a specified type in a type specified by the <paramref name="type" /> parameter.
        /// </summary>
        /// <typeparam name="TAttribute">Type of attribute</typeparam>
        /// <param name="type">Type containing the attribute</param>
        /// <returns>Attribute of TAttribute or NULL if not found</returns>
        public static TAttribute GetAttribute<TAttribute>(this Type type) where TAttribute : Attribute
        {
            // inherit is true, so inheritable attributes from base types are included.
            var attributes = type.GetCustomAttributes(true);

            // Matches the exact attribute type only, so attributes derived from TAttribute are not
            // returned.
            return attributes.Length > 0
                ? attributes.Where(attribute => attribute.GetType() == typeof (TAttribute)).Select(attribute => attribute as TAttribute).FirstOrDefault()
                : null;
        }
    }
}
