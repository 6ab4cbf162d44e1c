/*
 * Static helpers for text parsing and time axes: one normalizes whitespace in a line read from a
 * file, and the other two read the step of a time list or build an evenly spaced one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.RecTool.Parsers
{
    public static class ParserHelpers
    {
        /// <summary>
        /// Trims blanks and replaces tabs with blanks.
        /// </summary>
        /// <param name="line">A single line from a text file</param>
        public static string GetCleanLineThrowIfNull(string? line)
        {
            if (line == null)
            {
                throw new Exception("The string was null.");
            }
            // First pass; replace tabs with blanks
            while (line.Contains('\t'))
            {
                line = line.Replace('\t', ' ');
            }

            // Remove multiple blanks
            while (line.Contains("  "))
            {
                line = line.Replace("  ", " ");
            }

            return line.Trim();
        }

        public static double GetStepSize(this IList<double> times)
        {
            // With fewer than two times, the result is NaN instead of an exception; only the first
            // two entries set the step.
            if (times.Count < 2)
            {
                return double.NaN;
            }
            return times.ElementAt(1) - times.ElementAt(0);
        }

        public static IEnumerable<double> GetSequence(double ti,double dt, int numberOfValues)
        {
            List<double> list = new List<double>();
            list.Add(ti);
            // Each value is ti + i*dt, e.g. ti=0, dt=0.5, count 3 gives 0, 0.5, 1.0; a count of 0
            // or less still returns ti alone.
            for (int i = 1; i < numberOfValues; i++)
            {
                list.Add(ti + i * dt);
            }
            return list;
        }
    }
}
