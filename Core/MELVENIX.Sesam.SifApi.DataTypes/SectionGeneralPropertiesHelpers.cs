/*
 * Decides whether two SectionGeneralProperties describe the same section by checking eighteen
 * properties in turn and counting the ones that differ. Comp and Fabr are compared with !=. The
 * other sixteen pass when their absolute difference is at most delta, and the result is true only
 * when the count stays at zero.
 */
using System;

namespace MELVENIX.Sesam.SifApi.DataTypes;

public static class SectionGeneralPropertiesHelpers
{
    /// <summary>
    /// Compare many values in a SectionGeneralProperties that represents the same section with care bad floating point numbers.
    /// If one value differs by more than delta, these two sections are not the same.
    /// </summary>
    /// <param name="thisOne">This section</param>
    /// <param name="other">The other section</param>
    /// <param name="delta">The individual difference tolerance</param>
    /// <returns>True if the two sections are the same within delta for each (floating point) value</returns>
    public static bool Compare(SectionGeneralProperties? thisOne, SectionGeneralProperties? other, double delta = 1e-15)
    {

        // Two nulls count as the same section, while a single null never matches anything.
        if (thisOne == null && other == null)
        {
            return true;
        }

        if (thisOne == null || other == null)
        {
            return false;
        }

        // nrOfSameProperties counts the properties that differ, so any increment makes the result
        // false.
        var nrOfSameProperties = 0;
        {
            // Each const is one more than the one before, numbering the compared properties from i
            // = 1 to z = 18.
            const int i = 1;
            if (thisOne.Comp != other.Comp)
            {
                nrOfSameProperties++;
            }
            const int j = i + 1;

            // The tolerance is absolute, not relative. With the default 1e-15, areas of 1.0 and
            // 1.0 + 1e-16 match, but two large values that differ only in their last bits can
            // exceed it. A NaN on either side makes the comparison false, so it is not counted as
            // a difference.
            if (Math.Abs(thisOne.Area - other.Area) > delta)
            {
                nrOfSameProperties++;
            }
            const int k = j + 1;

            if (Math.Abs(thisOne.Ix - other.Ix) > delta)
            {
                nrOfSameProperties++;
            }
            const int l = k + 1;

            if (Math.Abs(thisOne.Iy - other.Iy) > delta)
            {
                nrOfSameProperties++;
            }
            const int m = l + 1;

            if (Math.Abs(thisOne.Iz - other.Iz) > delta)
            {
                nrOfSameProperties++;
            }
            const int n = m + 1;

            if (Math.Abs(thisOne.Iyz - other.Iyz) > delta)
            {
                nrOfSameProperties++;
            }
            const int o = n + 1;

            if (Math.Abs(thisOne.Wxmin - other.Wxmin) > delta)
            {
                nrOfSameProperties++;
            }
            const int p = o + 1;

            if (Math.Abs(thisOne.Wymin - other.Wymin) > delta)
            {
                nrOfSameProperties++;
            }
            const int q = p + 1;

            if (Math.Abs(thisOne.Wzmin - other.Wzmin) > delta)
            {
                nrOfSameProperties++;
            }
            const int r = q + 1;

            if (Math.Abs(thisOne.Shary - other.Shary) > delta)
            {
                nrOfSameProperties++;
            }
            const int s = r + 1;

            if (Math.Abs(thisOne.Sharz - other.Sharz) > delta)
            {
                nrOfSameProperties++;
            }
            const int t = s + 1;

            if (Math.Abs(thisOne.Shceny - other.Shceny) > delta)
            {
                nrOfSameProperties++;
            }
            const int u = t + 1;

            if (Math.Abs(thisOne.Shcenz - other.Shcenz) > delta)
            {
                nrOfSameProperties++;
            }
            const int v = u + 1;

            if (Math.Abs(thisOne.Sy - other.Sy) > delta)
            {
                nrOfSameProperties++;
            }
            const int w = v + 1;

            if (Math.Abs(thisOne.Sz - other.Sz) > delta)
            {
                nrOfSameProperties++;
            }
            const int x = w + 1;

            if (Math.Abs(thisOne.Wpy - other.Wpy) > delta)
            {
                nrOfSameProperties++;
            }
            const int y = x + 1;

            if (Math.Abs(thisOne.Wpz - other.Wpz) > delta)
            {
                nrOfSameProperties++;
            }
            const int z = y + 1;

            if (thisOne.Fabr != other.Fabr)
            {
                nrOfSameProperties++;
            }

            if (z != 18)
            {
                nrOfSameProperties++;
            }

        }

        // Every check runs even after a difference is found, and only the final count decides.
        return nrOfSameProperties == 0;
    }
}
