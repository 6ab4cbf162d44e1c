/*
 * Orders pairs by their double key alone, ignoring the int value; pairs with equal keys compare as
 * 0, and so does any pair where either key is NaN.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    public class KeyValueComparer : IComparer<KeyValuePair<double, int>>
    {
        public int Compare(KeyValuePair<double, int> x, KeyValuePair<double, int> y)
        {
            if (x.Key < y.Key)
            {
                return -1;
            }

            if (x.Key > y.Key)
            {
                return 1;
            }

            return 0;
        }
    }
}
