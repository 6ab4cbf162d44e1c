using System;
using System.ComponentModel.DataAnnotations;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Base class for simple numeric range checks. The derived class decides what Compare means.
	/// </summary>
	public abstract class RangeValidationAttribute : ValidationAttribute
	{
		protected abstract bool Compare(double value);

		public override bool IsValid(object? value)
		{
			if (value == null) return true;
			return Compare(Convert.ToDouble(value));
		}
	}
}
