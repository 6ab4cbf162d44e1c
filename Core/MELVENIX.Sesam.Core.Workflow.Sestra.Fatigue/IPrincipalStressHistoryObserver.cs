/*
 * Receives principal stresses for each element, check point and time instant; IsRecording reports
 * whether the observer is collecting them.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

public interface IPrincipalStressHistoryObserver
{
    bool IsRecording { get; }
    void OnPrincipalStressComputed(int internalElementId, int checkPointId, double timeInstant, System.Collections.Generic.SortedDictionary<int, List<HotSpotPrincipalStressResult>> principalStresses);
}
