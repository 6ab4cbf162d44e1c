/*
 * Holds one series' turning points as parallel value, position and time lists, plus a
 * PeakAndValleyInformation with the counts. The main constructor keeps the caller's lists and
 * derives the turning-point total from the value count. The copy constructor builds independent
 * lists and counts, and RemoveFirstPoint trims the lists and the total together.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public class PeakAndValleyData : IPeakAndValleyData
{
  public PeakAndValleyData(IPeakAndValleyData peakAndValleyData) 
  {
    // Lists and counts are copied, so a later RemoveFirstPoint on either object leaves the other
    // untouched.
    this.PeaksAndValleys = new List<double>(peakAndValleyData.PeaksAndValleys);
    this.PeaksAndValleysIndex = new List<int>(peakAndValleyData.PeaksAndValleysIndex);
    this.PeaksAndValleysTimes = new List<double>(peakAndValleyData.PeaksAndValleysTimes);
    this.PeakAndValleyInformation = new PeakAndValleyInformation(peakAndValleyData.PeakAndValleyInformation);
  }

  public PeakAndValleyData(int numberOfPeaks, int numberOfValleys, int numberOfExtrema, 
    int numberOfZeroUpCrossings, int numberOfZeroDownCrossings, int lengthOfTimeHistory,
    List<double> peaksAndValleys, List<int> peaksAndValleysIndex, List<double> peaksAndValleysTimes) 
  {

    // The lists are stored, not copied, so later changes by the caller show through here.
    this.PeaksAndValleys = peaksAndValleys;
    this.PeaksAndValleysIndex = peaksAndValleysIndex;
    this.PeaksAndValleysTimes = peaksAndValleysTimes;
    // The turning-point total is the value count at this moment, not a passed-in number; for
    // values [3, 1, 4, 2, 5] it is 5.
    this.PeakAndValleyInformation = PeakAndValleyInformationFactory.Create(this.PeaksAndValleys.Count, 
      numberOfPeaks,
      numberOfValleys,
      numberOfExtrema, 
      numberOfZeroUpCrossings,
      numberOfZeroDownCrossings, 
      lengthOfTimeHistory);
  }

  public IPeakAndValleyInformation PeakAndValleyInformation { get; }

  public List<double> PeaksAndValleys { get; }
  public List<int> PeaksAndValleysIndex { get; }

  public List<double> PeaksAndValleysTimes { get; }

  public List<(int, double)> FirstAndSecondPoint 
  { 
    get 
    {
      // Pairs are built only when both lists are long enough. Two values with one position fall
      // through to an empty list, while five values with four positions still give two pairs.
      if (this.PeaksAndValleys.Count > 1 && this.PeaksAndValleysIndex.Count > 1)
      {
        return new List<(int, double)>() { (this.PeaksAndValleysIndex[0], this.PeaksAndValleys[0]), (this.PeaksAndValleysIndex[1], this.PeaksAndValleys[1]) };
      }
      else if (this.PeaksAndValleys.Count == 1 && this.PeaksAndValleysIndex.Count == 1)
      {
        return new List<(int, double)>() { (this.PeaksAndValleysIndex[0], this.PeaksAndValleys[0]) };
      }
      else
      { 
        return new List<(int, double)>();
      }
    }
  }

  /// <summary>
  /// Get rid off the interpolated turning points (Cycle counting does not care, because if the first point is the same could get the same result)
  /// But for the Sigma_p_list computation requires that to match with the exposed times
  /// </summary>
  public void RemoveFirstPoint()
  {
    // RemoveRange throws on an empty list, so there must be at least one value and one position.
    // Times are trimmed only when present.
    this.PeaksAndValleys.RemoveRange(0, 1);
    this.PeaksAndValleysIndex.RemoveRange(0, 1);
    if (this.PeaksAndValleysTimes.Count > 0)
    {
      this.PeaksAndValleysTimes.RemoveRange(0, 1);
    }

    // Only the turning-point total drops by one; the peak, valley and extremum counts stay as they
    // were.
    this.PeakAndValleyInformation.UpdateDueToFirstTurningPointRemoval();
  }
}
