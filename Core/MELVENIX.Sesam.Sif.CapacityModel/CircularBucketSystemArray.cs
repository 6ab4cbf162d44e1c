namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// CircularBucketSystem is an Array-based implementation of a circular bucket system that efficiently tracks frequency distributions
    /// of values within a circular domain (where positions wrap around). For example, that is the case for angles in degrees, where the
    /// values wrap around at 360 degrees back to 0 degrees.
    /// 
    /// Use Cases:
    /// ----------
    /// - Tracking frequency distribution of directional data, such as wind, wave or traffic directions
    /// - Analyzing periodic/cyclical data with wrap-around behavior where spatial relationships matter
    /// - Building histogram approximations with a limited memory footprint
    /// - Detect significant concentrations within specific angular sectors
    /// 
    /// Key Features:
    /// --------------
    /// - Fixed-size bucket collection that wraps around circularly
    /// - Constant-time O(1) access to buckets by index because the buckets are stored in an array.
    /// - Efficient implementation for high-volume data streams with bounded memory usage
    /// - Built-in analytics: weighted averaging, percentage concentration, and top-K buckets
    /// 
    /// Performance Characteristics:
    /// ----------------------------
    /// - Space complexity O(n) where n is the number of buckets
    /// - Constant-time access time by using Array
    /// - Best used when the number of buckets is small compared to the number of data points
    /// - Much faster than the Linked List implementation due to the use of a fixed-size array and no need to traverse linked nodes.
    /// </summary>
    /// <param name="bucketCount">The number of buckets in the circular system (n ≥ 1)</param>
    /// <param name="bucketSize">The size of each bucket in the system (s > 0)</param>
    public class CircularBucketSystemArray
    {
        /// <summary>
        /// One histogram slot covering [LowerBound, UpperBound); Count is the only mutable field.
        /// </summary>
        public class Bucket
        {
            // Properties
            public double LowerBound { get; }
            public double UpperBound { get; }
            public int Count { get; set; }
            public int Index { get; }
            public double Midpoint => (LowerBound + UpperBound) / 2.0;

            // Constructor
            public Bucket(double lowerBound, double upperBound, int index)
            {
                LowerBound = lowerBound;
                UpperBound = upperBound;
                Count = 0;
                Index = index;
            }
        }

        // Properties
        public int BucketCount { get; }
        public double BucketSize { get; }
        /// <summary>
        /// The circular period; values are wrapped modulo this, so with 9 x 20 it is 180, not 360.
        /// </summary>
        public double TotalRange => BucketSize * BucketCount;

        // Array to store all buckets directly - O(1) indexed access
        private readonly Bucket[] _buckets;

        // Constructor
        public CircularBucketSystemArray(int bucketCount, double bucketSize)
        {
            if (bucketCount < 1)
                throw new ArgumentException("Bucket count must be at least 1", nameof(bucketCount));

            if (bucketSize <= 0)
                throw new ArgumentException("Bucket size must be positive", nameof(bucketSize));

            BucketCount = bucketCount;
            BucketSize = bucketSize;
            _buckets = new Bucket[bucketCount];

            // Initialize all buckets
            for (int i = 0; i < bucketCount; i++)
            {
                _buckets[i] = new Bucket(
                    i * bucketSize,
                    (i + 1) * bucketSize,
                    i
                );
            }
        }

        #region Core Functionality

        /// <summary>
        /// Increments the count for a bucket at the specified value. The value is automatically wrapped around the circular domain.
        /// </summary>
        /// <param name="value">The value to find the appropriate bucket for</param>
        /// <returns>The bucket that was incremented</returns>
        public Bucket IncrementCount(double value)
        {
            // Calculate the bucket index directly
            int bucketIndex = (int)(Modulo(value, TotalRange) / BucketSize) % BucketCount;
            // The index is wrapped into [0, BucketCount) since rounding can reach TotalRange; e.g. 185 with range
            // 180 wraps to 5 and lands in bucket 0.
            Bucket bucket = _buckets[bucketIndex];
            bucket.Count++;
            return bucket;
        }

        /// <summary>
        /// Gets the bucket at the specified index. Negative indices will wrap around the circular domain.
        /// </summary>
        /// <param name="index">Any integer index</param>
        /// <returns>The bucket at the specified index</returns>
        public Bucket GetBucketByIndex(int index)
        {
            // Direct array access with wrapped index - O(1)
            int wrappedIndex = (int)Modulo(index, BucketCount);
            // Example: index -1 with 9 buckets wraps to 8.
            return _buckets[wrappedIndex];
        }

        /// <summary>
        /// Gets the previous bucket relative to the specified bucket index.
        /// </summary>
        public Bucket GetPreviousBucket(int index) => GetBucketByIndex(index - 1);

        /// <summary>
        /// Gets the next bucket relative to the specified bucket index.
        /// </summary>
        public Bucket GetNextBucket(int index) => GetBucketByIndex(index + 1);

        /// <summary>
        /// Gets the total count across all buckets in the circular system.
        /// </summary>
        /// <returns>The total number of items in all buckets</returns>
        public int GetTotalCount()
        {
            int total = 0;
            for (int i = 0; i < _buckets.Length; i++)
            {
                total += _buckets[i].Count;
            }
            return total;
        }

        /// <summary>
        /// Gets the bucket with the highest count. Returns null if no buckets have a positive count.
        /// </summary>
        /// <returns>The bucket with the mathematical highest count, or null if no buckets have a positive count</returns>
        public Bucket? GetHighestCountBucket()
        {
            if (_buckets.Length == 0)
                return null;

            // Ties keep the lowest index because the comparison is strict.
            Bucket maxBucket = _buckets[0];
            for (int i = 1; i < _buckets.Length; i++)
            {
                if (_buckets[i].Count > maxBucket.Count)
                    maxBucket = _buckets[i];
            }

            // An all-zero histogram gives null instead of bucket 0.
            return maxBucket.Count > 0 ? maxBucket : null;
        }

        /// <summary>
        /// Gets the top K buckets sorted by count in descending order.
        /// </summary>
        /// <param name="k">The number of top buckets to retrieve</param>
        /// <returns>A list of the top K buckets with the highest counts</returns>
        public List<Bucket> GetTopKBuckets(int k)
        {
            // An empty list comes back when k < 1 or every bucket is empty, so callers must not
            // index it blindly.
            if (k < 1 || _buckets.Length == 0)
                return new List<Bucket>();

            // Create a list from all buckets with positive count
            var nonEmptyBuckets = new List<Bucket>(_buckets.Length);
            for (int i = 0; i < _buckets.Length; i++)
            {
                if (_buckets[i].Count > 0)
                {
                    nonEmptyBuckets.Add(_buckets[i]);
                }
            }

            // Sort by count and take the top K
            return nonEmptyBuckets
                .OrderByDescending(b => b.Count)
                .Take(Math.Min(k, nonEmptyBuckets.Count))
                .ToList();
        }

        /// <summary>
        /// Computes the weighted average of all buckets, using bucket midpoints and counts.
        /// </summary>
        /// <returns>The weighted average value across all buckets</returns>
        public double ComputeWeightedAverage()
        {
            int total = GetTotalCount();
            if (total == 0)
                return double.NaN;

            double weightedSum = 0;

            // Use direct array access for better performance
            for (int i = 0; i < _buckets.Length; i++)
            {
                if (_buckets[i].Count > 0)
                {
                    // Plain linear average of midpoints, not a circular mean: equal counts at 10
                    // and 170 give 90, although they sit 20 apart across the wrap.
                    weightedSum += _buckets[i].Midpoint * (_buckets[i].Count / (double)total);
                }
            }

            return weightedSum;
        }

        /// <summary>
        /// Computes the percentage of values around the highest count bucket within a specified range on each side.
        /// This is useful for detecting concentrations around a specific value in a circular distribution.
        /// </summary>
        /// <param name="degreesEachSide">Number of degrees to look on each side of the peak bucket</param>
        /// <returns>The percentage (0-100) of values within the specified range of the peak bucket</returns>
        public double ComputePercentageAroundHighestBucket(double degreesEachSide)
        {
            // A negative window can contain nothing, so it returns 0 rather than scanning.
            if (degreesEachSide < 0)
                return 0.0;

            int total = GetTotalCount();
            if (total == 0)
                return 0.0;

            var maxBucket = GetHighestCountBucket();
            if (maxBucket == null)
                return 0.0;

            double targetValue = maxBucket.Midpoint;

            // Count the values within the specified range
            int countInRange = 0;
            for (int i = 0; i < _buckets.Length; i++)
            {
                // Calculate circular distance between bucket midpoint and target value
                double distance = Math.Abs(Modulo((_buckets[i].Midpoint - targetValue + TotalRange / 2), TotalRange) - TotalRange / 2);

                if (distance <= degreesEachSide)
                {
                    countInRange += _buckets[i].Count;
                }
            }

            // Percentage in [0, 100] of all counted values.
            return 100.0 * countInRange / total;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Mathematical modulo operation that handles negative numbers correctly.
        /// </summary>
        private static double Modulo(double x, double m)
        {
            // C# % keeps the sign of x, so -30 % 180 is -30 and adding m gives 150.
            double r = x % m;
            return r < 0 ? r + m : r;
        }

        /// <summary>
        /// Converts the circular bucket system to a list of tuples for external analysis. Each tuple contains: (Index, Count, LowerBound, UpperBound)
        /// </summary>
        /// <returns>A list of tuples representing all buckets in the system</returns>
        public List<(int Index, int Count, double LowerBound, double UpperBound)> ToTupleList()
        {
            var result = new List<(int, int, double, double)>(_buckets.Length);
            for (int i = 0; i < _buckets.Length; i++)
            {
                result.Add((
                    _buckets[i].Index,
                    _buckets[i].Count,
                    _buckets[i].LowerBound,
                    _buckets[i].UpperBound
                ));
            }
            return result;
        }

        #endregion
    }
}
