/*
 * Provides static numeric helpers that unpack runs of integers from double arrays and compare
 * number sequences within a relative tolerance of 1e-6. GetMax and GetMaxAbsoluteDiff supply the
 * scale and the largest difference, which the comparison methods divide to get a relative error. A
 * zero scale makes a comparison count as equal.
 */
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class HelpersStatic
    {
        /// <summary>
        /// Reads length values starting at idx, truncates each to int, and leaves idx just past
        /// them so repeated calls can walk through one array. For example, idx = 3 and length = 2
        /// read data[3] and data[4] and leave idx at 5.
        /// </summary>
        public static int[] GetArray(int length, ref int idx, double[] data)
        {
            var array = new int[length];
            for (int i = 0; i < length; i++)
            {
                array[i] = (int)data[idx++];
            }
            return array;
        }
        public static double GetMaxAbsoluteDiff(double[] data1, double[] data2)
        {
            double max = 0.0;
            // Only the common length is compared, so extra trailing values in the longer array are
            // ignored, and empty input returns 0.
            for (int i = 0; i < Math.Min(data1.Length, data2.Length); i++)
            {
                max = Math.Max(max, Math.Abs(data1[i] - data2[i]));
            }
            return max;
        }
        /// <summary>
        /// Returns the largest absolute value, or 0 for an empty array, so callers can test &gt;
        /// 0.0 to skip all-zero data.
        /// </summary>
        public static double GetMax(double[] data)
        {
            double max = 0.0;
            foreach (var item in data)
            {
                max = Math.Max(max, Math.Abs(item));
            }
            return max;
        }
        public static bool CompareTwoPairsOfNumbers(double l11, double l12, double l21, double l22)
        {
            // Both differences are scaled by the largest magnitude of all four numbers. For
            // example, 1000, 1000.0005, 5 and 5 give 0.0005/1000.0005 ≈ 5e-7, which is below 1e-6,
            // so the result is true.
            var maxValue = Math.Max(Math.Max(Math.Abs(l11), Math.Abs(l12)), Math.Max(Math.Abs(l21), Math.Abs(l22)));

            var d1 = Math.Abs(l11 - l12);
            var d2 = Math.Abs(l21 - l22);

            if (maxValue > 0.0)
            {
                if (d1 / maxValue < 1.0e-6 && d2 / maxValue < 1.0e-6)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;    // If maxValue == 0.0 then maxVal is zero
        }
        public static bool CompareComplexVectors(int icompl, double[] real1, double[] real2, double[] imag1, double[] imag2)
        {
            // The real difference is scaled by the largest magnitude in real1 only, so when real1
            // is all zero the relative difference stays 0 and the real parts count as equal
            // whatever real2 holds.
            var maxRealVal = GetMax(real1);
            var relMaxDifRealVal = 0.0;
            var relMaxDifImagVal = 0.0;
            if (maxRealVal > 0.0)
            {
                relMaxDifRealVal = GetMaxAbsoluteDiff(real1, real2) / maxRealVal;
            }
            // Imaginary parts are compared only when icompl is 1, and imag1 and imag2 are not read
            // otherwise.
            if (icompl == 1)
            {
                var maxImagVal = GetMax(imag1);
                if (maxImagVal > 0.0)
                {
                    relMaxDifImagVal = GetMaxAbsoluteDiff(imag1, imag2) / maxImagVal;
                }
            }
            if (relMaxDifRealVal < 1e-6 && relMaxDifImagVal < 1e-6)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static void CompareData(List<bool> listBools, List<double[]> data1, List<double[]> data2)
        {
            // Walks data1 and pairs each vector with the one at the same index in data2, so
            // surplus vectors in data2 are never examined.
            int j = 0;
            foreach (var item1 in data1)
            {
                double maxVal = GetMax(item1);
                double relMaxDif = 0.0;
                var item2 = j < data2.Count ? data2[j] : null;
                j++;

                // An all-zero or empty vector is skipped before the difference is taken, so a
                // missing partner only counts as a mismatch when maxVal is positive.
                if (maxVal > 0.0)
                {
                    relMaxDif = item2 == null ? double.PositiveInfinity : GetMaxAbsoluteDiff(item1, item2) / maxVal;
                }
                // Only mismatches are recorded and nothing is added for a match, so callers check
                // listBools for any false value.
                if (relMaxDif >= 1.0e-6)
                    listBools.Add(false);
            }
        }
    }
}
