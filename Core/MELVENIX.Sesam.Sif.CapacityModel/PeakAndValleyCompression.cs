/*
 * Turns a sampled stress or signal series into its sequence of turning points (peaks and valleys),
 * counting peaks, valleys, extrema and strict zero up- and down-crossings along the way. Each
 * public method runs the same one-pass scan. It holds the previous sample and a rising flag, and
 * records the previous sample whenever the next sample reverses the direction the flag holds. The
 * variants differ only in when the first sample is kept, whether the last sample is appended, and
 * where the reported positions come from. Compute and ComputeElement check the stress component
 * and pass the series to private extractors, and every path hands its lists and counts to
 * PeakAndValleyDataFactory.Create.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel;


  public static class PeakAndValleyCompression
  {
    /// <summary>
    /// Computes the Peaks and Valleys data based on a set of time series.
    /// For the first turning point, it has a peak, if val(2) less than val(1), we give two points: [val(1), val(2)].
    /// For the tp, it follows the rule of findpv_sig.m in SAM code.
    /// =============NOTE: THIS IS DIFFERENT COMPARE TO MATLAB SEAFAST, WHERE THE FIRST VALUE IS ALWAYS AS PEAK================
    /// </summary>
    public static IPeakAndValleyData ComputePeaksAndValleys(List<double> timeSeries, List<int> timeSeriesIndex, bool addFirstPoint = false)
    {
      // These lists go by reference into the returned data. The times list is never filled here,
      // so it always comes back empty.
      List<double> peaksAndValleys = new ();
      List<int> peaksAndValleysIndex = new ();
      List<double> peaksAndValleysTimes = new ();

      int numberOfPeaks = 0;
      int numberOfValleys = 0;
      int numberOfExtrema = 0;
      int numberOfZeroUpCrossings = 0;
      int numberOfZeroDownCrossings = 0;
      // Caller positions are used only when the position list matches the series one for one.
      // Otherwise each sample's own place in the series is recorded, so an empty position list is
      // a valid way to ask for that.
      bool enableIndices = timeSeries.Count == timeSeriesIndex.Count;

      // With two or fewer samples nothing is scanned: the result has empty lists, all counts zero,
      // and a length equal to the sample count.
      if (timeSeries.Count > 2)
      {
        // firstValue and firstIndex always hold the sample before the one being examined. The scan
        // starts at sample 1, so sample 0 only seeds the direction.
        double firstValue = timeSeries[1];
        int firstIndex = 1;
        if (enableIndices)
        {
          firstIndex = timeSeriesIndex[1];
        }

        // f is true while the series is rising or flat. Equal neighbours leave f unchanged, so a
        // plateau never yields a turning point.
        bool f = firstValue >= timeSeries[0];
        // Sample 0 is kept when the series starts by falling, or when addFirstPoint asks for it.
        // It counts as an extremum but not as a peak. Example: [3, 1, 4] keeps 3, while [1, 3, 2]
        // drops 1 unless addFirstPoint is set.
        if (timeSeries[0] > firstValue || addFirstPoint)
        {
          peaksAndValleys.Add(timeSeries[0]);
          peaksAndValleysIndex.Add(enableIndices ? timeSeriesIndex[0] : 0);
          numberOfExtrema++;
        }

        // A crossing needs strictly opposite signs, so a sample of exactly zero breaks the pair:
        // -1, 0, 1 counts no up-crossing.
        if (timeSeries[0] < 0 && firstValue > 0)
        {
          numberOfZeroUpCrossings++;
        }

        if (timeSeries[0] > 0 && firstValue < 0)
        {
          numberOfZeroDownCrossings++;
        }

        for (int turningPointNumber = 2; turningPointNumber < timeSeries.Count; turningPointNumber++)
        {
          double secondValue = timeSeries[turningPointNumber];

          // A turning point is recorded only on a reversal against f. A rise after a fall marks
          // the previous sample as a valley, and a fall after a rise marks it as a peak. Trace of
          // [3, 1, 4, 2, 5]: 1 becomes a valley, 4 a peak and 2 a valley.
          if (secondValue > firstValue && !f)
          {
            peaksAndValleys.Add(firstValue);
            peaksAndValleysIndex.Add(firstIndex);
            f = true;
            numberOfValleys++;
            numberOfExtrema++;
          }
          else if (secondValue < firstValue & f)
          {
            peaksAndValleys.Add(firstValue);
            peaksAndValleysIndex.Add(firstIndex);
            f = false;
            numberOfPeaks++;
            numberOfExtrema++;
          }

          if (firstValue < 0 && secondValue > 0)
          {
            numberOfZeroUpCrossings++;
          }

          if (firstValue > 0 && secondValue < 0)
          {
            numberOfZeroDownCrossings++;
          }

          // The previous sample advances only after the crossing checks, so crossings are always
          // counted between neighbours i-1 and i.
          firstValue = secondValue;
          firstIndex = enableIndices ? timeSeriesIndex[turningPointNumber] : turningPointNumber;

        }

        // The last sample is never recorded inside the loop, so it is appended here without
        // changing any count. [3, 1, 4, 2, 5] ends as values [3, 1, 4, 2, 5] with one peak, two
        // valleys and four extrema.
        peaksAndValleys.Add(timeSeries[timeSeries.Count - 1]);

        // Its position is appended only with caller positions, so without them the position list
        // holds one entry fewer than the value list.
        if (enableIndices)
        {
          peaksAndValleysIndex.Add(timeSeriesIndex[timeSeriesIndex.Count - 1]);
        }

      }

      // The length passed is the raw sample count, not the number of turning points.
      return PeakAndValleyDataFactory.Create
      (
        numberOfPeaks, numberOfValleys, numberOfExtrema, numberOfZeroUpCrossings, numberOfZeroDownCrossings, timeSeries.Count,
        peaksAndValleys, peaksAndValleysIndex, peaksAndValleysTimes
      );
    }

    /// <summary>
    /// Computes the Peaks and Valleys data based on a set of time series.
    /// For the first turning point, it has a peak, if  val(2) less than val(1), we give three points: [val(1), index , val(2)].
    /// For the tp, it follows the rule of findpv_sig.m in SAM code.
    /// </summary>
    public static IPeakAndValleyData ComputePeaksAndValleysFor3Point(List<double> timeSeries, List<int> timeSeriesIndex, bool addFirstPoint = false)
    {
      List<double> peaksAndValleys = new();
      List<int> peaksAndValleysIndex = new();
      List<double> peaksAndValleysTimes = new();

      int numberOfPeaks = 0;
      int numberOfValleys = 0;
      int numberOfExtrema = 0;
      int numberOfZeroUpCrossings = 0;
      int numberOfZeroDownCrossings = 0;
      bool enableIndices = timeSeries.Count == timeSeriesIndex.Count;

      if (timeSeries.Count > 2)
      {
        double firstValue = timeSeries[1];
        int firstIndex = 1;
        if (enableIndices)
        {
          firstIndex = timeSeriesIndex[1];
        }

        bool f = firstValue >= timeSeries[0];
        // Unlike ComputePeaksAndValleys, sample 0 needs both a falling start and addFirstPoint, so
        // a rising start drops it even on request.
        if (timeSeries[0] > firstValue && addFirstPoint)
        {
          peaksAndValleys.Add(timeSeries[0]);
          peaksAndValleysIndex.Add(enableIndices ? timeSeriesIndex[0] : 0);
          numberOfExtrema++;
        }

        if (timeSeries[0] < 0 && firstValue > 0)
        {
          numberOfZeroUpCrossings++;
        }

        if (timeSeries[0] > 0 && firstValue < 0)
        {
          numberOfZeroDownCrossings++;
        }

        for (int turningPointNumber = 2; turningPointNumber < timeSeries.Count; turningPointNumber++)
        {
          double secondValue = timeSeries[turningPointNumber];

          if (secondValue > firstValue && !f)
          {
            peaksAndValleys.Add(firstValue);
            peaksAndValleysIndex.Add(firstIndex);
            f = true;
            numberOfValleys++;
            numberOfExtrema++;
          }
          else if (secondValue < firstValue & f)
          {
            peaksAndValleys.Add(firstValue);
            peaksAndValleysIndex.Add(firstIndex);
            f = false;
            numberOfPeaks++;
            numberOfExtrema++;
          }

          if (firstValue < 0 && secondValue > 0)
          {
            numberOfZeroUpCrossings++;
          }

          if (firstValue > 0 && secondValue < 0)
          {
            numberOfZeroDownCrossings++;
          }

          firstValue = secondValue;
          firstIndex = enableIndices ? timeSeriesIndex[turningPointNumber] : turningPointNumber;

        }

      }

      // No final sample is appended. With addFirstPoint, [3, 1, 4, 2, 5] gives values [3, 1, 4,
      // 2].
      return PeakAndValleyDataFactory.Create
      (
        numberOfPeaks, numberOfValleys, numberOfExtrema, numberOfZeroUpCrossings, numberOfZeroDownCrossings, timeSeries.Count,
        peaksAndValleys, peaksAndValleysIndex, peaksAndValleysTimes
      );
    }

    /// <summary>
    /// changed to EFLIB rule from EFLIB c++ 
    /// version 0.04
    /// issued 3/29/2024
    /// </summary>
    public static IPeakAndValleyData ComputeEflib(List<double> timeSeries, bool addFirstPoint = false)
    {
      List<double> peaksAndValleys = new();
      List<int> peaksAndValleysIndex = new();
      List<double> peaksAndValleysTimes = new();

      int numberOfPeaks = 0;
      int numberOfValleys = 0;
      int numberOfExtrema = 0;
      int numberOfZeroUpCrossings = 0;
      int numberOfZeroDownCrossings = 0;

      if (timeSeries.Count > 2)
      {
        double firstValue = timeSeries[1];
        int firstIndex = 1;


        bool f = firstValue >= timeSeries[0];
        // Sample 0 is kept whenever addFirstPoint is set, whatever the starting direction, and
        // never otherwise.
        if (addFirstPoint)
        {
          peaksAndValleys.Add(timeSeries[0]);
          peaksAndValleysIndex.Add(0);
          numberOfExtrema++;
        }

        if (timeSeries[0] < 0 && firstValue > 0)
        {
          numberOfZeroUpCrossings++;
        }

        if (timeSeries[0] > 0 && firstValue < 0)
        {
          numberOfZeroDownCrossings++;
        }

        for (int turningPointNumber = 2; turningPointNumber < timeSeries.Count; turningPointNumber++)
        {
          double secondValue = timeSeries[turningPointNumber];

          if (secondValue > firstValue && !f)
          {
            peaksAndValleys.Add(firstValue);
            peaksAndValleysIndex.Add(firstIndex);
            f = true;
            numberOfValleys++;
            numberOfExtrema++;
          }
          else if (secondValue < firstValue & f)
          {
            peaksAndValleys.Add(firstValue);
            peaksAndValleysIndex.Add(firstIndex);
            f = false;
            numberOfPeaks++;
            numberOfExtrema++;
          }

          if (firstValue < 0 && secondValue > 0)
          {
            numberOfZeroUpCrossings++;
          }

          if (firstValue > 0 && secondValue < 0)
          {
            numberOfZeroDownCrossings++;
          }

          firstValue = secondValue;
          // Positions are always the sample's place in the series, since this method takes no
          // caller positions.
          firstIndex = turningPointNumber;

        }
      }

      // As in the three-point variant, the last sample is not appended.
      return PeakAndValleyDataFactory.Create
      (
        numberOfPeaks, numberOfValleys, numberOfExtrema, numberOfZeroUpCrossings, numberOfZeroDownCrossings, timeSeries.Count,
        peaksAndValleys, peaksAndValleysIndex, peaksAndValleysTimes
      );
    }

    /// <summary>
    /// Extract Peaks and Valleys from Hot-Spot Result: Normally used to compute exposure
    /// </summary>
    public static IPeakAndValleyData Compute
    (
      CoreDefinitions.RdstressCompRef targetStressComponent, IReadOnlyList<HotSpotFinalResult> hotSpotFinalResults,
      bool addFirstPoint = false, int numberOfIndicesUsed = 0
    )
    {
      // Only the five listed components are accepted; any other throws before the results are
      // read.
      if
      (
        targetStressComponent != CoreDefinitions.RdstressCompRef.PSig1 && targetStressComponent != CoreDefinitions.RdstressCompRef.PSig2 &&
        targetStressComponent != CoreDefinitions.RdstressCompRef.Sigxx && targetStressComponent != CoreDefinitions.RdstressCompRef.S_Principle &&
        targetStressComponent != CoreDefinitions.RdstressCompRef.S_VonMises)
      {
        throw new ApplicationException("PeakAndValleyCompression.Compute -- Unknown target stress component: " + targetStressComponent);
      }

      // An empty list throws, because the component position is read from the first result.
      if (hotSpotFinalResults.Count <= 0)
      {
        throw new ApplicationException("PeakAndValleyCompression.Compute -- Empty result container: ");
      }

      // The component's position within the stress values is taken from the first result alone and
      // then applied to every result.
      int stressComponentIndex = hotSpotFinalResults[0].StressComponentIndex[(int)targetStressComponent];

      return ExtractPeaksAndValleys(stressComponentIndex, hotSpotFinalResults, addFirstPoint, numberOfIndicesUsed);
    }

    /// <summary>
    /// Extract Peaks and Valleys from element Result: Normally used to compute exposure
    /// </summary>
    public static IPeakAndValleyData ComputeElement
    (
      CoreDefinitions.RdstressCompRef targetStressComponent, IReadOnlyList<double> hotSpotPrincipalStressResult,
      bool addFirstPoint = false, int numberOfIndicesUsed = 0
    )
    {
      // Only principal and von Mises are accepted. The list is already a single series, so no
      // component lookup is needed.
      if (targetStressComponent != CoreDefinitions.RdstressCompRef.S_Principle && targetStressComponent != CoreDefinitions.RdstressCompRef.S_VonMises)
      {
        throw new ApplicationException("PeakAndValleyCompression.ComputeP -- Unknown target stress component: " + targetStressComponent);
      }

      return ExtractPeaksAndValleysElement(hotSpotPrincipalStressResult, addFirstPoint, numberOfIndicesUsed);
    }

    /// <summary>
    /// Converted from SAM function: Get the peaks and valleys for the target stress component indicated from the hot-spot results (it can indicate shell side results)
    /// </summary>
    private static IPeakAndValleyData ExtractPeaksAndValleys
    (
      int targetStressComponentIndex, IReadOnlyList<HotSpotFinalResult> hotSpotFinalResults,
      bool addFirstPoint = false, int numberOfIndicesUsed = 0
    )
    {
      List<double> peaksAndValleys = new ();
      List<int> peaksAndValleysIndex = new ();
      List<double> peaksAndValleysTimes = new ();

      int numberOfPeaks = 0;
      int numberOfValleys = 0;
      int numberOfExtrema = 0;
      int numberOfZeroUpCrossings = 0;
      int numberOfZeroDownCrossings = 0;

      // As in the public scans, two or fewer results give empty lists and zero counts.
      if (hotSpotFinalResults.Count > 2)
      {
        double firstValue = hotSpotFinalResults[0].StressComponents.ListA[targetStressComponentIndex];
        double secondValue = hotSpotFinalResults[1].StressComponents.ListA[targetStressComponentIndex];
        // Positions are offset by numberOfIndicesUsed. Sample 0 reports that offset, and
        // firstIndex tracks the position of secondValue, starting at the offset plus one.
        int firstIndex = numberOfIndicesUsed + 1;

        // Here secondValue is the previous sample, and firstValue only seeds the direction and the
        // first crossing check.
        bool f = secondValue >= firstValue;
        // Sample 0 is kept when sample 1 is above sample 2, or on request. The public methods
        // compare samples 0 and 1 instead. Example: [0, 5, 3] keeps 0, while [5, 0, 3] drops 5
        // unless addFirstPoint is set.
        if (secondValue > hotSpotFinalResults[2].StressComponents.ListA[targetStressComponentIndex] || addFirstPoint)
        {
          peaksAndValleys.Add(firstValue);
          peaksAndValleysIndex.Add(numberOfIndicesUsed);
          numberOfExtrema++;
        }

        if (firstValue < 0 && secondValue > 0)
        {
          numberOfZeroUpCrossings++;
        }

        if (firstValue > 0 && secondValue < 0)
        {
          numberOfZeroDownCrossings++;
        }

        for (int turningPointNumber = 2; turningPointNumber < hotSpotFinalResults.Count; turningPointNumber++)
        {
          double thirdValue = hotSpotFinalResults[turningPointNumber].StressComponents.ListA[targetStressComponentIndex];

          // This is the same reversal rule as the public scans, with secondValue as the candidate
          // turning point.
          if (thirdValue > secondValue && !f)
          {
            peaksAndValleys.Add(secondValue);
            peaksAndValleysIndex.Add(firstIndex);
            f = true;
            numberOfValleys++;
            numberOfExtrema++;
          }
          else if (thirdValue < secondValue & f)
          {
            peaksAndValleys.Add(secondValue);
            peaksAndValleysIndex.Add(firstIndex);
            f = false;
            numberOfPeaks++;
            numberOfExtrema++;
          }

          if (secondValue < 0 && thirdValue > 0)
          {
            numberOfZeroUpCrossings++;
          }

          if (secondValue > 0 && thirdValue < 0)
          {
            numberOfZeroDownCrossings++;
          }

          secondValue = thirdValue;
          // The position advances by one per sample. After the loop it equals the offset plus the
          // sample count minus one, which is the last sample's position.
          firstIndex++;

        }

        // The last sample is always appended with its position and, unlike ComputePeaksAndValleys,
        // counted as an extremum. [0, 5, 3] gives values [0, 5, 3], positions offset+0 to
        // offset+2, one peak and three extrema.
        peaksAndValleys.Add(hotSpotFinalResults[hotSpotFinalResults.Count - 1].StressComponents.ListA[targetStressComponentIndex]);
        peaksAndValleysIndex.Add(firstIndex);
        numberOfExtrema++;
      }

      return PeakAndValleyDataFactory.Create
      (
        numberOfPeaks, numberOfValleys, numberOfExtrema, numberOfZeroUpCrossings, numberOfZeroDownCrossings, hotSpotFinalResults.Count,
        peaksAndValleys, peaksAndValleysIndex, peaksAndValleysTimes
      );
    }

    /// <summary>
    /// Converted from SAM function: Get the peaks and valleys fro the target stress component indicated from the Element results (principal, von-mises stress)
    /// </summary>
    private static IPeakAndValleyData ExtractPeaksAndValleysElement
    (
      IReadOnlyList<double> hotSpotPrincipalStressResult,
      bool addFirstPoint = false, int numberOfIndicesUsed = 0
    )
    {
      List<double> peaksAndValleys = new ();
      List<int> peaksAndValleysIndex = new ();
      List<double> peaksAndValleysTimes = new ();

      int numberOfPeaks = 0;
      int numberOfValleys = 0;
      int numberOfExtrema = 0;
      int numberOfZeroUpCrossings = 0;
      int numberOfZeroDownCrossings = 0;

      if (hotSpotPrincipalStressResult.Count > 2)
      {
        // Mirrors ExtractPeaksAndValleys step for step on a plain list of values, including the
        // offset positions.
        double firstValue = hotSpotPrincipalStressResult[0];
        double secondValue = hotSpotPrincipalStressResult[1];
        int firstIndex = numberOfIndicesUsed + 1;

        bool f = secondValue >= firstValue;
        // Uses the same first-sample test as ExtractPeaksAndValleys: sample 0 is kept when sample
        // 1 exceeds sample 2, or on request.
        if (secondValue > hotSpotPrincipalStressResult[2] || addFirstPoint)
        {
          peaksAndValleys.Add(firstValue);
          peaksAndValleysIndex.Add(numberOfIndicesUsed);
          numberOfExtrema++;
        }

        if (firstValue < 0 && secondValue > 0)
        {
          numberOfZeroUpCrossings++;
        }

        if (firstValue > 0 && secondValue < 0)
        {
          numberOfZeroDownCrossings++;
        }

        for (int turningPointNumber = 2; turningPointNumber < hotSpotPrincipalStressResult.Count; turningPointNumber++)
        {
          double thirdValue = hotSpotPrincipalStressResult[turningPointNumber];

          if (thirdValue > secondValue && !f)
          {
            peaksAndValleys.Add(secondValue);
            peaksAndValleysIndex.Add(firstIndex);
            f = true;
            numberOfValleys++;
            numberOfExtrema++;
          }
          else if (thirdValue < secondValue & f)
          {
            peaksAndValleys.Add(secondValue);
            peaksAndValleysIndex.Add(firstIndex);
            f = false;
            numberOfPeaks++;
            numberOfExtrema++;
          }

          if (secondValue < 0 && thirdValue > 0)
          {
            numberOfZeroUpCrossings++;
          }

          if (secondValue > 0 && thirdValue < 0)
          {
            numberOfZeroDownCrossings++;
          }

          secondValue = thirdValue;
          firstIndex++;

        }

        // The last sample is appended and counted as an extremum, as in the hot-spot extractor.
        peaksAndValleys.Add(hotSpotPrincipalStressResult[hotSpotPrincipalStressResult.Count - 1]);
        peaksAndValleysIndex.Add(firstIndex);
        numberOfExtrema++;
      }

      return PeakAndValleyDataFactory.Create
      (
        numberOfPeaks, numberOfValleys, numberOfExtrema, numberOfZeroUpCrossings, numberOfZeroDownCrossings, hotSpotPrincipalStressResult.Count,
        peaksAndValleys, peaksAndValleysIndex, peaksAndValleysTimes
      );
    }

  }
