using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Factory class for creating RainflowRanges objects
/// </summary>
public static class RainflowRangesFactory
{
    /// <summary>
    /// Creates a  new IRainflowRanges object.
    /// </summary>
    public static IRainflowRanges Create(List<double> ranges, List<(int,int)> rangesIndex, SortedDictionary<int,int> rangesIndexSetMarker, IPeakAndValleyInformation peakAndValleyInformation)
    {
        // The arguments are passed through unchanged, so the new object shares the caller's lists
        // and dictionary.
        return new RainflowRanges(ranges, rangesIndex, rangesIndexSetMarker, peakAndValleyInformation);
    }
}
