using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Holds the rainflow stress ranges together with their peak and valley indices.
/// </summary>
public class RainflowRanges : IRainflowRanges
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="ranges"> The stress ranges </param>
    /// <param name="rangesIndex"> The index pair of each range </param>
    /// <param name="rangesIndexSetMarker"> Markers for the sets of range indices </param>
    /// <param name="peakAndValleyInformation"> The peak and valley information </param>
    public RainflowRanges(List<double> ranges, List<(int, int)> rangesIndex, SortedDictionary<int, int> rangesIndexSetMarker, IPeakAndValleyInformation peakAndValleyInformation)
    {
        // The lists, the marker dictionary and the peak/valley information are stored by
        // reference, not copied, so later changes by the caller show through these properties.
        Ranges = ranges;
        // RangesIndex is read alongside Ranges; NumberOfRanges counts only Ranges, so both lists
        // are expected to have the same length.
        RangesIndex = rangesIndex;
        RangesIndexSetMarker = rangesIndexSetMarker;
        PeakAndValleyInformation = peakAndValleyInformation;
    }

    /// <summary>
    /// The peak and valley information
    /// </summary>
    public IPeakAndValleyInformation PeakAndValleyInformation { get; }

    /// <summary>
    /// The number of ranges
    /// </summary>
    public int NumberOfRanges => Ranges.Count;

    /// <summary>
    /// The stress ranges
    /// </summary>
    public List<double> Ranges { get; }

    /// <summary>
    /// The index pair of each range
    /// </summary>
    public List<(int, int)> RangesIndex { get; }

    /// <summary>
    /// Markers for the sets of range indices
    /// </summary>
    public SortedDictionary<int, int> RangesIndexSetMarker { get; }
}
