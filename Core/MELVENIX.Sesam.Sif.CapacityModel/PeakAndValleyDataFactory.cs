/*
 * Builds peak-and-valley data from counts and lists, returning only the IPeakAndValleyData
 * interface type.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public static class PeakAndValleyDataFactory
{
  public static IPeakAndValleyData Create(int numberOfPeaks, int numberOfValleys, int numberOfExtrema,
    int numberOfZeroUpCrossings, int numberOfZeroDownCrossings, int lengthOfTimeHistory,
    List<double> peaksAndValleys, List<int> peaksAndValleysIndex, List<double> peaksAndValleysTimes)
  {
    // The lists pass unchanged into PeakAndValleyData, which keeps them by reference.
    return new PeakAndValleyData(numberOfPeaks, numberOfValleys, numberOfExtrema,
      numberOfZeroUpCrossings, numberOfZeroDownCrossings, lengthOfTimeHistory,
      peaksAndValleys, peaksAndValleysIndex, peaksAndValleysTimes);
  }
}
