namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// CircularBucketSystem is a Doubly Linked List-based implementation of a circular bucket system that efficiently tracks frequency distributions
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
    /// - Constant-time O(1) increment operations once the target node is located
    /// - Efficient implementation for high-volume data streams with bounded memory usage
    /// - Bidirectional traversal capabilities
    /// - Built-in analytics: weighted averaging, percentage concentration, and top-K buckets
    /// 
    /// Performance Characteristics:
    /// ----------------------------
    /// - Space complexity O(n) where n is the number of buckets
    /// - Constant time increment O(1) once the target bucket is located
    /// - Best used when the number of buckets is small compared to the number of data points
    /// - The Array implementation of the same CircularBucketSystem is faster due to better cache performance and no need to traverse linked nodes.
    /// </summary>
    /// <param name="bucketCount">The number of buckets in the circular system (n ≥ 1)</param>
    /// <param name="bucketSize">The size of each bucket in the system</param>
    public class CircularBucketSystemList
    {
        /// <summary>
        /// Ring node for one bucket; Next and Previous are set by InitializeBuckets, so each one is
        /// non-null after construction.
        /// </summary>
        public class BucketNode
        {
            // Properties
            public double LowerBound { get; }
            public double UpperBound { get; }
            public int Count { get; set; }
            public int Index { get; }
            public double Midpoint => (LowerBound + UpperBound) / 2.0;

            // References to next and previous nodes in the circular collection
            public BucketNode Next { get; set; } = null!;
            /// <summary>
            /// With a single bucket, Next and Previous both point back to the node itself.
            /// </summary>
            public BucketNode Previous { get; set; } = null!;

            // Constructor
            public BucketNode(double lowerBound, double upperBound, int index)
            {
                LowerBound = lowerBound;
                UpperBound = upperBound;
                Count = 0;
                Index = index;
            }
        }

        // Properties
        public BucketNode Head { get; private set; } = null!;
        public int BucketCount { get; private set; }
        public double BucketSize { get; }
        public double TotalRange => BucketSize * BucketCount;

        // Constructor
        public CircularBucketSystemList(int bucketCount, double bucketSize)
        {
            if (bucketCount < 1)
                throw new ArgumentException("Bucket count must be at least 1", nameof(bucketCount));

            if (bucketSize <= 0)
                throw new ArgumentException("Bucket size must be positive", nameof(bucketSize));

            BucketCount = bucketCount;
            BucketSize = bucketSize;
            InitializeBuckets();
        }

        // Core functionality of the circular bucket system: increment the count for a bucket at the specified value.
        public BucketNode IncrementCount(double value)
        {
            // Calculate target bucket index
            int bucketIndex = (int)(Modulo(value, TotalRange) / BucketSize);

            // Find the target bucket using linear traversal O(n)
            // This is slow, and is the reason why this implementation is slower than the Array implementation.
            BucketNode target = GetBucketByIndexLinear(bucketIndex);

            // Increment the count
            if (target != null)
            {
                target.Count++;
            }

            // The target is never null once the constructor has run, since the ring always has at
            // least one node.
            return target!;
        }

        /// <summary>
        /// Gets a bucket at the specified index using linear traversal. This method navigates through the circular linked list to find the bucket at the specified index. 
        /// If the index is negative or exceeds the bucket count, it wraps around the circular system. For example, with 4 buckets, index -1 wraps to index 3.
        /// 
        /// Note: This method inherently reinforces the non-Cache-friendly nature of Linked Lists due to the linear traversal required to find the bucket at the specified index.
        /// </summary>
        /// <param name="index">Any integer index, which will be normalized to a valid bucket index</param>
        /// <returns>The bucket at the normalized index position found by traversing the linked list</returns>
        public BucketNode GetBucketByIndexLinear(int index)
        {
            // Normalize the index to a valid bucket index (wrapping around if needed)
            int wrappedIndex = (int)Modulo(index, BucketCount);

            // Start at head node and traverse to the target index position
            BucketNode current = Head;
            // Move forward to find our target.
            for (int i = 0; i < wrappedIndex; i++)
            {
                current = current.Next;
            }

            // Return the bucket at the specified index
            return current;
        }

        // Improved version using forward/backward traversal direction optimization to reduce traversal length.
        // Still, this is a linear time complexity O(n) per bucket lookup, avoiding the extra loop from wrapping.
        public BucketNode GetBucketByIndexLinearImproved(int index)
        {
            if (Head == null)
                return null!;

            // Normalize the index to a valid bucket index (wrapping around if needed)
            int wrappedIndex = (int)Modulo(index, BucketCount);

            // Its the head node already - Hence, no need to compute
            if (wrappedIndex == 0)
                return Head;

            // Choose the shortest path around the ring
            if (wrappedIndex <= BucketCount / 2)
            {
                // Nearer to go forward (clockwise)
                BucketNode current = Head;
                for (int i = 0; i < wrappedIndex; i++)
                {
                    current = current.Next;
                }
                return current;
            }
            else
            {
                // Nearer to go backward (counter-clockwise)
                BucketNode current = Head;
                int stepsBackward = BucketCount - wrappedIndex;
                for (int i = 0; i < stepsBackward; i++)
                {
                    current = current.Previous;
                }
                return current;
            }
        }

        // Version using forward/backward traversal direction optimization combined with stepping in jumps of fixed size.
        public BucketNode GetBucketByIndexOptimized(int index)
        {
            if (Head == null)
                return null!;

            // Normalize the index to a valid bucket index (wrapping around if needed)
            int wrappedIndex = (int)Modulo(index, BucketCount);

            // Return the Head node, if the wrapped index is 0
            if (wrappedIndex == 0)
                return Head;

            // Determine the jump distance - using sqrt(n) as a balance between jump size and iteration count
            int jumpDistance = (int)Math.Sqrt(BucketCount);

            // Ensure we have a reasonable jump distance even for small collections
            if (jumpDistance < 2) jumpDistance = 2;

            // Determine the best path: forward or backward with jumps
            if (wrappedIndex <= BucketCount / 2)
            {
                // Forward path is shorter
                BucketNode current = Head;

                // First do big jumps while we can
                int jumpsNeeded = wrappedIndex / jumpDistance;
                int remainder = wrappedIndex % jumpDistance;

                // Jump forward by jumpDistance
                for (int i = 0; i < jumpsNeeded; i++)
                {
                    for (int j = 0; j < jumpDistance; j++)
                    {
                        current = current.Next; // One normal step forward
                    }
                }

                // Then complete the remainder with single steps
                for (int i = 0; i < remainder; i++)
                {
                    current = current.Next; // One normal step forward
                }

                return current;
            }
            else
            {
                // Backward path is shorter
                BucketNode current = Head;
                int stepsBackward = BucketCount - wrappedIndex;

                // First do big jumps backward while we can
                int jumpsNeeded = stepsBackward / jumpDistance;
                // Example: 9 buckets, index 6: 3 steps back, jumpDistance 3, one jump and no
                // remainder.
                int remainder = stepsBackward % jumpDistance;

                // Jump backward by jumpDistance
                for (int i = 0; i < jumpsNeeded; i++)
                {
                    for (int j = 0; j < jumpDistance; j++)
                    {
                        current = current.Previous; // One normal step backward
                    }
                }

                // Then complete the remainder with single steps
                for (int i = 0; i < remainder; i++)
                {
                    current = current.Previous; // One normal step backward
                }

                return current;
            }
        }

        // Computes the total count across all buckets in the circular system
        public int GetTotalCount()
        {
            int total = 0;
            BucketNode current = Head;

            if (Head == null)
                return 0;

            // do/while visits Head once before the loop test, which a while loop checking current
            // != Head would skip.
            do
            {
                total += current.Count;
                current = current.Next;
            } while (current != Head);

            return total;
        }

        // Gets the bucket with the highest count. Returns null, if no buckets have a positive count
        public BucketNode GetHighestCountBucket()
        {
            if (Head == null)
                return null!;

            // Head is checked first and the loop starts at Head.Next, so every node is compared
            // exactly once and ties keep the earlier index.
            BucketNode maxBucket = Head;
            BucketNode current = Head.Next;

            while (current != Head)
            {
                if (current.Count > maxBucket.Count)
                    maxBucket = current;

                current = current.Next;
            }

            // Verify we found a valid peak
            return maxBucket.Count > 0 ? maxBucket : null!;
        }

        /// <summary>
        /// Gets the top K buckets sorted by count in descending order.
        /// </summary>
        /// <param name="k">The number of top buckets to retrieve</param>
        /// <returns>A list of the top K buckets with the highest counts</returns>
        public List<BucketNode> GetTopKBuckets(int k)
        {
            if (k < 1 || Head == null)
                return new List<BucketNode>();

            // Create a list from all buckets with positive count
            var allBuckets = new List<BucketNode>();
            BucketNode current = Head;

            // The ring is walked from Head, so on equal counts the stable sort keeps ascending
            // index order.
            do
            {
                if (current.Count > 0)
                    allBuckets.Add(current);

                current = current.Next;
            } while (current != Head);

            // Sort by count and take the top K
            return allBuckets.OrderByDescending(b => b.Count).Take(Math.Min(k, allBuckets.Count)).ToList();
        }

        /// <summary>
        /// Computes the weighted average of all buckets, using bucket midpoints and counts.
        /// </summary>
        /// <returns>The weighted average value across all buckets</returns>
        public double ComputeWeightedAverage()
        {
            int total = GetTotalCount();
            if (total == 0)
                return double.NaN; // No data

            double weightedSum = 0;
            BucketNode current = Head;

            do
            {
                if (current.Count > 0)
                {
                    // Linear midpoint mean like the array version; it ignores wrap-around.
                    weightedSum += current.Midpoint * (current.Count / (double)total);
                }

                current = current.Next;
            } while (current != Head);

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
            BucketNode current = Head;

            do
            {
                // Calculate circular distance between bucket midpoint and target value
                double distance = Math.Abs(Modulo((current.Midpoint - targetValue + TotalRange / 2), TotalRange) - TotalRange / 2);

                if (distance <= degreesEachSide)
                {
                    countInRange += current.Count;
                }

                current = current.Next;
            } while (current != Head);

            return 100.0 * countInRange / total;
        }

        // Helper method to calculate a mathematical modulo operation that handles negative numbers correctly.
        // Refers to the mathematical remainder operation, used for wrapping values in circular systems.
        private static double Modulo(double x, double m)
        {
            double r = x % m;
            return r < 0 ? r + m : r;
        }

        // Helper method to initialize the circular linked list of buckets
        private void InitializeBuckets()
        {
            // The constructor already rejects counts below 1, so this branch cannot be reached
            // through it.
            if (BucketCount <= 0)
            {
                Head = null!;
                return;
            }

            Head = new BucketNode(0, BucketSize, 0);
            BucketNode current = Head;

            for (int i = 1; i < BucketCount; i++)
            {
                var newBucket = new BucketNode(i * BucketSize, (i + 1) * BucketSize, i);
                // Links are set in both directions as each node is added; the ring is closed only
                // after the loop so the tail links back to Head.
                newBucket.Previous = current;
                current.Next = newBucket;
                current = newBucket;
            }

            // Complete the circle
            current.Next = Head;
            Head.Previous = current;
        }

        // Converts the circular bucket collection to a simple list of tuples for easier analysis and output.
        public List<(int Index, int Count, double LowerBound, double UpperBound)> ToTupleList()
        {
            var result = new List<(int, int, double, double)>();
            BucketNode current = Head;

            do
            {
                result.Add((current.Index, current.Count, current.LowerBound, current.UpperBound));
                current = current.Next;
            } while (current != Head);

            return result;
        }
    }
}
