/*
 * Finite-element result contract that applies engineering adaptions to a fatigue element check and
 * check-point side; adaption flags default to 0.
 */
namespace MELVENIX.Sesam.Sif.Engineering;

using MELVENIX.Sesam.SifApi.AnalysisModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

public interface IEngineeringAdaptor : IFiniteElementResultBase
{
    void DoEngineeringAdaption(SesamFatigueElementCheck fatigueElementCheck, SesamFatigueCheckPointSide fatigueCheckPointSide, EngineeringAdaptions engineeringAdaptions = 0);
}
