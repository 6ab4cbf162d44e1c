namespace GALDALOR.Commons.ModelCore
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// A static class for Type extension methods.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// This method checks if a type is <see langword="is"/> another type.
        /// </summary>
        /// <param name="type">The BCL type for the .
        /// </param>
        /// <returns>True if type is the exact same type or is inherited from same type.</returns>
        public static bool Is<T>(this Type type)
        {
            // A null type gives false here, whereas the two-argument overload would throw on it.
            return type != null && type.Is(typeof(T));
        }

        /// <summary>
        /// This method checks if a type is <see langword="is"/> another given type.
        /// </summary>
        /// <param name="type">The BCL type for the object.</param>
        /// <param name="secondType">The other BCL type to compare <see langword="this"/> with.</param>
        /// <returns>True if types are the same or are inherited from each other.</returns>
        public static bool Is(this Type type, Type secondType)
        {
            // check for generic type definitions!
            if (type.IsConstructedGenericType && secondType == type.GetGenericTypeDefinition())
            {
                // A constructed generic matches its open definition, so List<int> counts as
                // List<>.
                return true;
            }

            // check if we have a nullabletype<something>
            Type underlyingType = Nullable.GetUnderlyingType(type);
            // A nullable type matches when its underlying type fits, so int? counts as int.
            if (underlyingType != null && secondType.GetTypeInfo().IsAssignableFrom(underlyingType.GetTypeInfo()))
            {
                return true;
            }

            if (secondType.GetTypeInfo().IsAssignableFrom(type.GetTypeInfo()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This method checks if current type is a collection that contains the generic type.
        /// Assumes that the collection is generic.
        /// </summary>
        /// <typeparam name="T">The generic type.</typeparam>
        /// <param name="collectionType">The current collection type.</param>
        /// <returns>True if the current <see langword="this"/> is a collection of given type.</returns>
        public static bool IsCollectionOfType<T>(this Type collectionType)
        {
            // The inner-most type comes from the first generic argument only; for a non-generic
            // collection it is null and this call throws.
            return typeof(T).GetTypeInfo().IsAssignableFrom(collectionType.GetInnerMostGenericType().GetTypeInfo());
        }

        /// <summary>
        /// This method returns the generic type of a collection.
        /// </summary>
        /// <param name="collectionType">The current collection type.</param>
        /// <returns>The generic type of the collection, or null if the type is not generic.</returns>
        public static Type GetInnerMostGenericType(this Type collectionType)
        {
            if (!collectionType.IsGenericType)
            {
                return null;
            }

            // Follows the first generic argument down each level, so List<Dictionary<string,int>>
            // gives string.
            while (collectionType.IsGenericType)
            {
                collectionType = collectionType.GetGenericArguments().First();
            }

            return collectionType;
        }

        /// <summary>
        /// This method returns the generic type of a collection.
        /// </summary>
        /// <param name="collectionType">The current collection type.</param>
        /// <returns>The generic type of the collection.</returns>
        public static Type GetGenericCollectionType(this Type collectionType)
        {
            // Only the first IEnumerable<> interface is used; a type implementing several gives
            // whichever is found first.
            var genericIEnumerable = collectionType.GetInterfaces().FirstOrDefault(it => it.IsGenericType && it.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            
            // Returns null when the type implements no generic IEnumerable.
            return genericIEnumerable?.GetGenericArguments().First();
        }
    }
}
