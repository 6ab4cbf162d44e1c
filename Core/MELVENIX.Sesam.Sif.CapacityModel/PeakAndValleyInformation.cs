/*
 * Holds the counts that describe the turning points of one or more series, and merges them. The
 * parameterless constructor starts every count at -1. Accumulate treats any negative count as
 * absent: it adopts the other side's value, or sums two non-negative values.
 * UpdateDueToFirstTurningPointRemoval is the only other mutator and touches just the turning-point
 * total.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public class PeakAndValleyInformation : IPeakAndValleyInformation
{
  public PeakAndValleyInformation()
  {
    // -1 marks a count as not yet set, which UpdateProperty relies on when accumulating.
    this.NumberOfPeaksAndValleys = -1;
    this.NumberOfPeaks = -1;
    this.NumberOfValleys = -1;
    this.NumberOfExtrema= -1;
    this.NumberOfZeroUpCrossings = -1;
    this.NumberOfZeroDownCrossings = -1;
    this.LengthOfTimeHistory = -1;
  }

  public PeakAndValleyInformation(IPeakAndValleyInformation peakAndValleyInformation)
  {
    this.NumberOfPeaksAndValleys= peakAndValleyInformation.NumberOfPeaksAndValleys;
    this.NumberOfPeaks = peakAndValleyInformation.NumberOfPeaks;
    this.NumberOfValleys = peakAndValleyInformation.NumberOfValleys;
    this.NumberOfExtrema= peakAndValleyInformation.NumberOfExtrema;
    this.NumberOfZeroUpCrossings= peakAndValleyInformation.NumberOfZeroUpCrossings;
    this.NumberOfZeroDownCrossings= peakAndValleyInformation.NumberOfZeroDownCrossings;
    this.LengthOfTimeHistory= peakAndValleyInformation.LengthOfTimeHistory;
  }

  public PeakAndValleyInformation(int numberOfPeaksAndValleys, int numberOfPeaks, int numberOfValleys, int numberOfExtrema, 
    int numberOfZeroUpCrossings, int numberOfZeroDownCrossings, int lengthOfTimeHistory)
  {
    this.NumberOfPeaksAndValleys = numberOfPeaksAndValleys;
    this.NumberOfPeaks = numberOfPeaks;
    this.NumberOfValleys = numberOfValleys;
    this.NumberOfExtrema = numberOfExtrema;
    this.NumberOfZeroUpCrossings = numberOfZeroUpCrossings;
    this.NumberOfZeroDownCrossings = numberOfZeroDownCrossings;
    this.LengthOfTimeHistory = lengthOfTimeHistory;
  }

  public int NumberOfPeaksAndValleys { get; private set; }
  public int NumberOfPeaks { get; private set; }
  public int NumberOfValleys { get; private set; }
  public int NumberOfExtrema { get; private set; }
  public int NumberOfZeroUpCrossings { get; private set; }
  public int NumberOfZeroDownCrossings { get; private set; }
  public int LengthOfTimeHistory { get; private set; }
  /// <summary>
  /// Each count is merged on its own, so a negative count in one field does not affect the others.
  /// </summary>
  public void Accumulate(IPeakAndValleyInformation other)
  {
    this.NumberOfPeaksAndValleys = UpdateProperty(this.NumberOfPeaksAndValleys, other.NumberOfPeaksAndValleys);
    this.NumberOfPeaks= UpdateProperty(this.NumberOfPeaks, other.NumberOfPeaks);
    this.NumberOfValleys= UpdateProperty(this.NumberOfValleys, other.NumberOfValleys);
    this.NumberOfExtrema= UpdateProperty(this.NumberOfExtrema, other.NumberOfExtrema);
    this.NumberOfZeroUpCrossings= UpdateProperty(this.NumberOfZeroUpCrossings, other.NumberOfZeroUpCrossings);
    this.NumberOfZeroDownCrossings= UpdateProperty(this.NumberOfZeroDownCrossings, other.NumberOfZeroDownCrossings);
    this.LengthOfTimeHistory= UpdateProperty(this.LengthOfTimeHistory, other.LengthOfTimeHistory);
  }

  /// <summary>
  /// Called from PeakAndValleyData.RemoveFirstPoint. Only the turning-point total changes, and no
  /// lower bound is applied to it.
  /// </summary>
  public void UpdateDueToFirstTurningPointRemoval()
  {
    this.NumberOfPeaksAndValleys -= 1;
  }

  /// <summary>
  /// Example: starting at -1, adding 4 gives 4 (adopted), adding 3 then gives 7, and adding -1
  /// leaves 7.
  /// </summary>
  private static int UpdateProperty(int myValue, int otherValue)
  {
    int updatedValue = myValue;

    if (otherValue >= 0)
    {
      if (myValue >= 0)
      {
        updatedValue += otherValue;
      }
      else
      {
        updatedValue = otherValue;
      }
    }

    return updatedValue;
  }
}
