/*
 * Declares counts of peaks, valleys, extrema and zero crossings for one stress history, with a way
 * to merge in another history's counts and to adjust them when the first turning point is dropped.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Counts of peaks, valleys, extrema and zero crossings of a stress history.
    /// </summary>
    public interface IPeakAndValleyInformation
    {
        int NumberOfPeaksAndValleys { get; }
        int NumberOfPeaks { get; }
        int NumberOfValleys { get; }
        int NumberOfExtrema { get; }
        int NumberOfZeroUpCrossings { get; }
        int NumberOfZeroDownCrossings { get; }
        int LengthOfTimeHistory { get; }
        /// <summary>
        /// Takes another instance of this interface, so counts from several histories can be
        /// combined.
        /// </summary>
        void Accumulate(IPeakAndValleyInformation other);
        void UpdateDueToFirstTurningPointRemoval();
    }
}
