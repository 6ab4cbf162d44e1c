using System;
using System.Collections.Generic;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Provide type extensions for well known types
	/// </summary>
	public static class TypeExtensions
	{
		/// <summary>
		/// Detect if a type represent numeric values
		/// </summary>
		/// <param name="propertyType"></param>
		/// <returns></returns>
		public static bool TypeHasNumericValue(this Type propertyType)
		{
			// Handle nullable types by getting the underlying type
			var actualType = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
			
			// IsAssignableFrom on a value type only matches that exact type, so float, long,
			// decimal and others return false.
			if (typeof(double).IsAssignableFrom(actualType))
			{
				return true;
			}

			if (typeof(int).IsAssignableFrom(actualType))
			{
				return true;
			}
			
			// Any type implementing IQuantity counts as numeric, including its nullable forms.
			if (typeof(QuantityTypes.IQuantity).IsAssignableFrom(actualType))
			{
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Gets the element type T from IEnumerable&lt;T&gt; implemented by a type.
		/// This is only likely to work for collections declared as concrete types
		/// and probably won't work so well if using interface types.
		/// </summary>
		/// <param name="listType">A type declared to implement IEnumerable&lt;T&gt;.</param>
		/// <returns>The element type of the collection, T, or null if the type argument can't be found on the IEnumerable&lt;T&gt; interface.</returns>
		public static Type? GetListElementType(this Type listType)
		{
			// Only implemented interfaces are scanned, so a type that is itself IEnumerable<T>
			// returns null. When several IEnumerable<T> are implemented, the first one returned
			// wins.
			foreach (var type in listType.GetInterfaces())
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
				{
					var typeArguments = type.GetGenericArguments();
					// A constructed IEnumerable<> always has one type argument, so this check
					// never fails in practice.
					if (typeArguments.Length != 0)
					{
						return typeArguments[0];
					}
				}
			}

			return null;
		}
	}
}
