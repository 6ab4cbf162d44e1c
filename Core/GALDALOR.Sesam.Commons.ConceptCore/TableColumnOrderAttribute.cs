/*
 * Gives a property a column order number, which GetOrder reads back from a PropertyDescriptor.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public class TableColumnOrderAttribute : Attribute
	{
		public TableColumnOrderAttribute(int order)
		{
			Order = order;
		}

		public int Order { get; set; }

		/// <summary>
		/// Properties without the attribute get int.MaxValue, so an ascending sort puts them after
		/// every ordered column; for example, order 3 comes before an unmarked column.
		/// </summary>
		public static int GetOrder(PropertyDescriptor property)
		{
			if (!property.Attributes.OfType<TableColumnOrderAttribute>().Any())
				return int.MaxValue;
			return property.Attributes.OfType<TableColumnOrderAttribute>().First().Order;
		}
	}
}
