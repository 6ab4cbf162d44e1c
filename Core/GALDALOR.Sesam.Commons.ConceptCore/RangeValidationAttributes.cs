/*
 * Three fixed-bound checks built on RangeValidationAttribute. Each stores one bound, tests a
 * double against it in Compare, and writes the failure text from FormatErrorMessage with the
 * member name as {0} and the bound as {1}.
 */
using System.ComponentModel.DataAnnotations;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public class LargerOrEqualToAttribute : RangeValidationAttribute
{
	private readonly double minimum;

	public LargerOrEqualToAttribute(double minimum)
	{
		this.minimum = minimum;
	}

	public override string FormatErrorMessage(string name)
	{
		return string.Format("{0} must be larger or equal to {1}", name, minimum);
	}

	protected override bool Compare(double value)
	{
		// Inclusive: with minimum 0, Compare(0) is true and Compare(-0.1) is false.
		return value >= minimum;
	}
}

public class LessOrEqualToAttribute : RangeValidationAttribute
{
	private readonly double maximum;

	public LessOrEqualToAttribute(double maximum)
	{
		this.maximum = maximum;
	}

	public override string FormatErrorMessage(string name)
	{
		return string.Format("{0} must be less or equal to {1}", name, maximum);
	}

	protected override bool Compare(double value)
	{
		return value <= maximum;
	}
}

public class LessThanAttribute : RangeValidationAttribute
{
	private readonly double maximum;

	public LessThanAttribute(double maximum)
	{
		this.maximum = maximum;
	}

	public override string FormatErrorMessage(string name)
	{
		return string.Format("{0} must be less to {1}", name, maximum);
	}

	protected override bool Compare(double value)
	{
		// Strict: with maximum 10, Compare(10) is false, while LessOrEqualTo(10) accepts it.
		return value < maximum;
	}
}
