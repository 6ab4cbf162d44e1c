using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

/// <summary>
/// In the case that no recording is requested, we can pass this to the fatigue result mapper;
/// However, to avoid running the expensive operation of gathering the histories, we need to bring the eval
/// from the Sestra backend as well. I.e., assume that the other observers has similar flags for recording
/// histories.
/// </summary>
public sealed class NullPrincipalStressHistoryObserver : IPrincipalStressHistoryObserver
{
    /// <summary>
    /// Always false, so callers checking this flag can skip gathering histories.
    /// </summary>
    public bool IsRecording => false;

    /// <summary>
    /// Discards every callback; the principal stresses are neither read nor kept.
    /// </summary>
    public void OnPrincipalStressComputed(
        int internalElementId, 
        int checkPointId, 
        double timeInstant, 
        SortedDictionary<int, List<HotSpotPrincipalStressResult>> principalStresses)
    {
        // No-op
    }
}
