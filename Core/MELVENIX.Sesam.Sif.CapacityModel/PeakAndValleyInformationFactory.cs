/*
 * Creates peak-and-valley counts, either unset with every field at -1 or from given values,
 * returning only the interface type.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public static class PeakAndValleyInformationFactory
{
  public static IPeakAndValleyInformation Create()
  {
    return new PeakAndValleyInformation();
  }

  public static IPeakAndValleyInformation Create(int numberOfPeaksAndValleys, int numberOfPeaks, int numberOfValleys, int numberOfExtrema, 
    int numberOfZeroUpCrossings, int numberOfZeroDownCrossings, int lengthOfTimeHistory)
  {
    // Arguments pass straight through in the same order, with the turning-point total first.
    return new PeakAndValleyInformation(
      numberOfPeaksAndValleys,
      numberOfPeaks,
      numberOfValleys,
      numberOfExtrema,
      numberOfZeroUpCrossings,
      numberOfZeroDownCrossings,
      lengthOfTimeHistory);
  }
}
