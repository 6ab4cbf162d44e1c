using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel
{

    /// <summary>
    /// An interface for an engineering adaption
    /// </summary>
    public interface IEngineeringAdaptor : IFiniteElementResultBase
    {
        /// <summary>
        /// Applies the engineering adaption based on the check point factors
        /// </summary>
        /// <param name="fatigueElementCheck">fatigue element check flags</param>
        /// <param name="fatigueCheckPointSide">fatigue check point side flags</param>
        /// <param name="engineeringAdaptions">engineering adaption flags</param>
        void DoEngineeringAdaption(
            CoreDefinitions.SesamFatigueElementCheck fatigueElementCheck,
            CoreDefinitions.SesamFatigueCheckPointSide fatigueCheckPointSide,
            CoreDefinitions.EngineeringAdaptions engineeringAdaptions = CoreDefinitions.EngineeringAdaptions.None);

    }
}
