/*
 * Collects the critical plane candidates of one sector. They are grouped into buckets keyed by
 * their angle rounded to an integer, and the smallest and largest angles are tracked as candidates
 * arrive. CriticalPlaneCandidates flattens the buckets in key order, and both the text report and
 * the comparison walk that flattened list. The plane count is either summed from the buckets or
 * fixed by an explicit set. Comparison stops at once when the plane counts differ; otherwise it
 * checks the angle bounds, the list lengths and then each candidate pair.
 */
using System.Diagnostics;
using System.Globalization;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("NumberOfCriticalPlanes = {NumberOfCriticalPlanes}   FirstCriticalPlaneCandidateAngle = {FirstCriticalPlaneCandidateAngle}   LastCriticalPlaneCandidateAngle = {LastCriticalPlaneCandidateAngle}")]
    public class PvfatdamSector : IFatigueSector
    {
        public PvfatdamSector()
        {
            _numberOfCriticalPlanes = 0;
            _sortedListOfCriticalPlaneCandidates = new SortedDictionary<int, List<IFatigueCriticalPlane>>();
        }

        /// <summary>
        /// Once the setter has run, the getter returns the stored value for good, because the flag
        /// is never cleared; later additions no longer change the count. Until then, the count is
        /// the sum of all bucket sizes.
        /// </summary>
        public int NumberOfCriticalPlanes
        {
            get
            {
                if (_numberOfCriticalPlanesIsSetExplicit)
                {
                    return _numberOfCriticalPlanes;
                }
                int count = 0;
                foreach (var item in _sortedListOfCriticalPlaneCandidates)
                {
                    count += item.Value.Count;
                }
                return count;
            }
            set
            {
                _numberOfCriticalPlanesIsSetExplicit = true;
                _numberOfCriticalPlanes = value;
            }
        }

        /// <summary>
        /// AddCriticalPlaneCandidate overwrites both angle bounds on its first call, so values set
        /// directly before any addition are lost.
        /// </summary>
        public double FirstCriticalPlaneCandidateAngle { get; set; }

        public double LastCriticalPlaneCandidateAngle { get; set; }

        /// <summary>
        /// Each call builds a new list. Buckets are copied before sorting, so the stored insertion
        /// order is left unchanged. Rounding keeps the keys in angle order, so with candidates that
        /// order by Theta, the whole list ascends by angle.
        /// </summary>
        public List<IFatigueCriticalPlane> CriticalPlaneCandidates
        {
            get
            {
                List<IFatigueCriticalPlane> candidates = new();
                foreach (var item in _sortedListOfCriticalPlaneCandidates)
                {
                    List<IFatigueCriticalPlane> bucket = new();
                    bucket.AddRange(item.Value);
                    bucket.Sort();
                    candidates.AddRange(bucket);
                }
                return candidates;
            }
        }

        public void AddCriticalPlaneCandidate(IFatigueCriticalPlane criticalPlaneCandidate)
        {
            if (_firstAngleIsNotSet)
            {
                _firstAngleIsNotSet = false;
                FirstCriticalPlaneCandidateAngle = criticalPlaneCandidate.Theta;
                LastCriticalPlaneCandidateAngle = criticalPlaneCandidate.Theta;
            }
            else
            {
                FirstCriticalPlaneCandidateAngle = Math.Min(FirstCriticalPlaneCandidateAngle, criticalPlaneCandidate.Theta);
                LastCriticalPlaneCandidateAngle = Math.Max(LastCriticalPlaneCandidateAngle, criticalPlaneCandidate.Theta);
            }
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even one:
            // 2.5 gives 2, 3.5 gives 4 and 2.7 gives 3. So angles 2.4 and 2.6 fall into buckets 2
            // and 3. A NaN or out-of-range Theta throws OverflowException, after the angle bounds
            // have already been updated.
            var key = Convert.ToInt32(criticalPlaneCandidate.Theta);
            if (!_sortedListOfCriticalPlaneCandidates.TryGetValue(key, out var value))
            {
                value = new List<IFatigueCriticalPlane>();
                _sortedListOfCriticalPlaneCandidates.Add(key, value);
            }
            value.Add(criticalPlaneCandidate);
        }

        public string ToDataString(CultureInfo cultureInfo, double timeSeriesLength)
        {
            string result = string.Empty;

            // The header numbers always use invariant formatting; cultureInfo reaches only the
            // plane and result lines.
            result += "   Number of critical planes:  " + string.Format(CultureInfo.InvariantCulture, "{0}", NumberOfCriticalPlanes).PadLeft(16) + Environment.NewLine;
            result += "   First critical plane angle: " + string.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", FirstCriticalPlaneCandidateAngle).PadLeft(16) + Environment.NewLine;
            result += "   Last critical plane angle:  " + string.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", LastCriticalPlaneCandidateAngle).PadLeft(16) + Environment.NewLine;
            result += "   For each critical plane" + Environment.NewLine;
            foreach (var fatigueCriticalPlane in CriticalPlaneCandidates)
            {
                result += fatigueCriticalPlane.ToDataString(cultureInfo, timeSeriesLength);
            }
            return result;
        }

        public string Compare(IFatigueSector other, bool ignoreCycles, out (bool equal, double relativeDifference) equal)
        {
            string @string = string.Empty;
            // Any non-empty text from the count check ends the comparison there, with equal as
            // that check left it.
            string difference = PvfatdamHelper.GetDifference(NumberOfCriticalPlanes, other.NumberOfCriticalPlanes, "NumberOfCriticalPlanes", out equal);
            if (!string.IsNullOrEmpty(difference))
            {
                return difference;
            }
            @string += PvfatdamHelper.GetDifference(FirstCriticalPlaneCandidateAngle, other.FirstCriticalPlaneCandidateAngle, "FirstCriticalPlaneCandidateAngle", out var difference2);
            @string += PvfatdamHelper.GetDifference(LastCriticalPlaneCandidateAngle, other.LastCriticalPlaneCandidateAngle, "LastCriticalPlaneCandidateAngle", out var difference3);
            equal = PvfatdamHelper.GetUpdated(PvfatdamHelper.GetUpdated(equal, difference2), difference3);
            // Both lists are paired by index and walked by the shorter of the two actual counts.
            var criticalPlaneCandidates = CriticalPlaneCandidates;
            var criticalPlaneCandidates2 = other.CriticalPlaneCandidates;
            // The real list lengths are checked separately, because an explicitly set
            // NumberOfCriticalPlanes can differ from the number of stored candidates.
            @string += PvfatdamHelper.GetDifference(criticalPlaneCandidates.Count, criticalPlaneCandidates2.Count, "CriticalPlaneCandidates.Count", out var difference5);
            equal = PvfatdamHelper.GetUpdated(equal, difference5);
            for (int i = 0; i < Math.Min(criticalPlaneCandidates.Count, criticalPlaneCandidates2.Count); i++)
            {
                @string += criticalPlaneCandidates[i].Compare(criticalPlaneCandidates2[i], ignoreCycles, out var difference4);
                equal = PvfatdamHelper.GetUpdated(equal, difference4);
            }
            return @string;
        }

        private bool _firstAngleIsNotSet = true;

        private bool _numberOfCriticalPlanesIsSetExplicit = false;

        private int _numberOfCriticalPlanes;

        /// <summary>
        /// Keys are rounded angles in ascending order, and each bucket keeps its candidates in the
        /// order they were added.
        /// </summary>
        private readonly SortedDictionary<int, List<IFatigueCriticalPlane>> _sortedListOfCriticalPlaneCandidates;
    }
}
