/*
 * Extracts the numbers from a data-file line. The line is split on spaces and tabs with empty
 * entries dropped, then each token is parsed with the invariant culture, and tokens that are not
 * numbers are skipped silently. Example: "1.5\tabc 2" gives 1.5 and 2.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.Wind.Helpers;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.NewDataMerger
{
    public static class SeriesReader
    {
        public static IList<double> NumbersInLine(IEnumerable<string> strings)
        {
            IList<double> result = new List<double>();
            foreach (var s in strings)
            {
                if (Helpers.IsNumber(s, out double parsed))
                {
                    result.Add(parsed);
                }
            }

            return result;
        }

        public static IList<double> NumbersInLine(string line)
        {
            return NumbersInLine(line.Split(Constants.WindDateFileSeparator, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
