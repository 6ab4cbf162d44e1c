namespace MELVENIX.Sesam.RecTool.Interpolation
{
    public class InterpolationPeriodic
    {
        public InterpolationPeriodic(IEnumerable<double> x, IEnumerable<double> y, double period)
        {
            this.period = period;
            // Headings are sorted within [0, period) and the permutation maps sorted positions
            // back to the caller's indices.
            InterpolationHelpers.GetSortedWithPermutation(out this.x, out permutationVector, x, 0, this.period);
            //Note: each y value is a heading here.
            this.y = y?.ToArray();
        }

        public double GetValueAt(double t)
        {
            if (y == null)
                throw new Exception("No y-values provided.");
            double result = 0;
            var ((index1, weight1), (index2, weight2)) = GetIndicesAndWeights(t);
            result += y[index1] * weight1 + y[index2] * weight2;
            return result;
        }

        /// <summary>
        /// Returns caller indices and weights that sum to 1, ordered so the smaller index comes
        /// first.
        /// </summary>
        public ((int index, double weight) Lower, (int index, double weight) Upper) GetIndicesAndWeights(double t)
        {
            var t1 = InterpolationHelpers.GetModuloPeriodAssumingOnlyFewWindsNeeded(t, period);  // a heading value between min and max defined heading
            var index = Array.BinarySearch(x, t1);
            if (index >= 0) // equal to a defined heading
            {
                // An exact hit gives full weight to one heading and zero to its duplicate partner.
                return ((permutationVector[index], 1), (permutationVector[index], 0));
            }
            index = ~index; // Negative numbers are bitcomplementnegated when the match was not found exactly.

            if (index == 0) // index point to value for lower heading over x[^1]
            {
                // The wrap gap runs from the largest heading across the period end to the
                // smallest; e.g. headings 30..330 with period 360 give a gap of 60.
                var period = x[0] + this.period - x[^1];
                // t1 lies below x[0], so the period is added back; with t1 = 10 the weight is (10
                // - 330 + 360)/60 = 2/3 toward x[0].
                var weightL = (t1 - x[^1] + this.period) / period;
                return SwapIndicesAccordingToConvention(((permutationVector[^1], 1 - weightL), (permutationVector[0], weightL)));
            }
            // index == x.Length means the index of the upper heading is x.Length, 
            // which is outside the array bounds
            if (index >= x.Length) // index point to value for lower heading over x[^1]
            {
                var period = x[0] + this.period - x[^1];
                // t1 lies above x[^1]; with t1 = 345 the weight is (345 - 330)/60 = 0.25 toward
                // x[0].
                var weightL = (t1 - x[^1]) / period;
                return SwapIndicesAccordingToConvention(((permutationVector[^1], 1 - weightL), (permutationVector[0], weightL)));
            }

            var diff = t1 - x[index - 1];
            var dist = x[index] - x[index - 1];
            var weight = diff / dist;
            return SwapIndicesAccordingToConvention(((permutationVector[index - 1], 1 - weight), (permutationVector[index], weight)));
        }

        /// <summary>
        /// Collects every heading index that any of the values would read, so only those responses
        /// need loading.
        /// </summary>
        public ISet<int> GetIndices(IEnumerable<double> tValues)
        {
            var arr = new HashSet<int>();
            foreach (double t in tValues)
            {
                var ((index1, _), (index2, _)) = GetIndicesAndWeights(t);
                arr.Add(index1);
                arr.Add(index2);
            }
            return arr;
        }

        private ((int index, double weight) left, (int index, double weight) right) SwapIndicesAccordingToConvention(
            ((int index, double weight) left, (int index, double weight) right) original)
        {
            if (original.left.index > original.right.index) return (original.right, original.left);
            return original;
        }

        private readonly double[] x;
        private readonly double[] y;
        private readonly double period;
        private readonly int[] permutationVector;
    }
}
