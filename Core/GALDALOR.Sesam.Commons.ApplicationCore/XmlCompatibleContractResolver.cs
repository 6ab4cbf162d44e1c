/*
 * A Json.NET contract resolver that takes the properties the default resolver would create and
 * keeps only those passing XML-style rules. As a result, a type's JSON members follow its
 * XmlIgnore marks, public getters and Browsable settings.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Serialization;

    using Newtonsoft.Json.Serialization;

    /// <summary>
    /// Ignores properties that are not serialized to XML.
    /// </summary>
    public class XmlCompatibleContractResolver : DefaultContractResolver
    {
        #region Methods

        protected override IList<JsonProperty> CreateProperties(
            Type type,
            Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            var list = base.CreateProperties(type, memberSerialization);

            // custom code - check for blacklisted types
            list = (from p in list where ShouldSerializeProperty(p, type) select p).ToList();
            return list;
        }

        private static bool ShouldSerializeProperty(JsonProperty property, Type type)
        {
            // Members are looked up by their underlying name as public instance properties or
            // fields. Anything not found that way, such as a non-public member the default
            // resolver still included, is dropped.
            var memberInfo = GetMemberInfo(type, property.UnderlyingName);

            if (memberInfo == null)
            {
                return false;
            }

            // ignore XmlIgnore properties
            if (memberInfo.GetCustomAttribute<XmlIgnoreAttribute>() != null)
            {
                return false;
            }

            // check readability and browsable property
            var propertyInfo = memberInfo as PropertyInfo;
            if (propertyInfo != null)
            {
                // Drops write-only properties and those whose getter is not public; fields skip
                // this check and the Browsable check.
                if (!propertyInfo.CanRead || (!propertyInfo.GetMethod.IsPublic))
                {
                    return false;
                }

                BrowsableAttribute browsable = memberInfo.GetCustomAttribute<BrowsableAttribute>();
                if ((browsable != null) && (!browsable.Browsable))
                {
                    // do not ignore collections
                    var propertyType = propertyInfo.PropertyType;
                    // A property marked Browsable(false) is dropped unless its type is a
                    // collection. A hidden List<int> property is still serialized, but a hidden
                    // string property is dropped, because string is excluded even though it
                    // implements IEnumerable.
                    if ((!typeof(IEnumerable).IsAssignableFrom(propertyType))
                        || (propertyType == typeof(string)))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// gets memberinfo even in inheritance hierarchy
        /// </summary>
        private static MemberInfo GetMemberInfo(Type type, string memberName)
        {
            // FlattenHierarchy only affects static members; public instance members declared on
            // base types are found by GetProperty and GetField without it.
            const BindingFlags searchFlags =
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy;

            var propInfo = type.GetProperty(memberName, searchFlags);

            if (propInfo != null)
            {
                return propInfo;
            }

            var fieldInfo = type.GetField(memberName, searchFlags);

            if (fieldInfo != null)
            {
                return fieldInfo;
            }

            return null;
        }

        #endregion

    }
}
