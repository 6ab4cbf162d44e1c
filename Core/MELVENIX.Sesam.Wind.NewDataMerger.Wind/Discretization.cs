/*
 * Holds a time range and an index range, each given as start, increment and end, and checks them
 * when they are built. The nested IncrementedQuantity stores the three values. IncrementedTime and
 * IncrementedIndex add a check that end is not below start and that increment is positive, and
 * otherwise they log and throw ArgumentOutOfRangeException. Discretization itself only pairs one
 * of each, and DiscretizationReader builds both from a file.
 */
using System;
using System.Linq;
using System.Reflection;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Wind
{
    public class Discretization
    {
        /// <summary>
        /// Shared logger; the nested classes log through it too.
        /// </summary>
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        public Discretization(IncrementedTime time, IncrementedIndex index)
        {
            if (Log.IsDebugEnabled) Log.Debug(FormattableString.Invariant($"Time from/to: {time.Start}/{time.End}, Index from/to: {index.Start}/{index.End})"));

            Time = time;
            Index = index;
        }

        public IncrementedTime Time { get; private set; }
        public IncrementedIndex Index { get; private set; }

        public class IncrementedTime : IncrementedQuantity<double>
        {
            public IncrementedTime(double start, double increment, double end) : base(start, increment, end)
            {
                // Runs after the base constructor has already stored the values. Example: start 0,
                // increment 0.1, end 10 passes, while start 5 with end 2, or an increment of 0,
                // throws. An end equal to the start is allowed.
                if (end < start || increment <= 0)
                {
                    Log.Error(FormattableString.Invariant(
                        $@"{MethodBase.GetCurrentMethod()?.Name} (end < start || increment <= 0):  ({end} < {start}|| {increment} <= 0) Increment can not be zero."));
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        public class IncrementedIndex : IncrementedQuantity<int>
        {
            public IncrementedIndex(int start, int increment, int end) : base(start, increment, end)
            {
                // Same rule as for time, on integers: start 1, increment 1, end 1 passes, and
                // increment 0 throws.
                if (end < start || increment <= 0)
                {
                    Log.Error(FormattableString.Invariant(
                        $"{MethodBase.GetCurrentMethod()?.Name} (end < start || increment <= 0):  ({end} < {start}|| {increment} <= 0)"));
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        public class IncrementedQuantity<T>
        {
            public IncrementedQuantity(T start, T increment, T end)
            {
                Start = start;
                Increment = increment;
                End = end;
            }

            /// <summary>
            /// Start and End can still be set after construction, and setting them does not repeat
            /// the subclasses' range check.
            /// </summary>
            public T Start { get; set; }

            public T Increment { get; private set; }

            public T End { get; set; }
        }
    }
}
