using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

/// <summary>
/// In the case that no recording is requested, we can pass this to the fatigue result mapper;
/// However, to avoid running the expensive operation of gathering the histories, we need to bring the eval
/// from the Sestra backend as well. I.e., assume that the other observers has similar flags for recording
/// histories.
/// </summary>
public sealed class NullStressRangeObserver : IStressRangeObserver
{
    /// <summary>
    /// Always false, so callers checking this flag can skip computing stress ranges for recording.
    /// </summary>
    public bool IsRecording => false;

    /// <summary>
    /// Discards every callback; stress ranges are neither read nor kept.
    /// </summary>
    public void OnStressRangesComputed(
        int internalElementId, 
        int checkPointId, 
        int elementNumber,
        SesamFatigueElementCheck elementCheck, 
        SesamFatigueCheckPointSide side,
        IReadOnlyList<ResultPointStressRanges> stressRanges)
    {
        // No-op
    }
}
