/*
 * Compares doubles against an absolute tolerance, 1e-13 by default, both for zero tests and for
 * near-equality.
 */
namespace MELVENIX.Sesam.Results.Floating.Helpers;

    public static class MathHelper
    {
		private const double ToleranceAroundZero = 1e-13;

		public static bool IsZero(double value, double tolerance = ToleranceAroundZero)
        {
			return Math.Abs(value) < tolerance;
        }

		public static bool IsNotZero(double value, double tolerance = ToleranceAroundZero)
        {
			return !IsZero(value, tolerance);
        }

        public static bool NearlyEqual(double value, double baseValue, double epsilon = ToleranceAroundZero)
		{
			//Applying our tolerance ToleranceAroundZero to accomodate for values around zero. 
			double differenceOfValues = Math.Abs(value - baseValue);
			// The default is added on top of epsilon. A default call therefore accepts differences
			// below 2e-13, and even an epsilon of 0 still tolerates 1e-13.
			double maxErrorValue = epsilon + ToleranceAroundZero;
			return differenceOfValues < maxErrorValue;
		}
    }
