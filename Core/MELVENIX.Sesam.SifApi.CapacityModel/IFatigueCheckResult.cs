using MELVENIX.Sesam.SifApi.DataTypes;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Interface for fatigue check results, supporting data through any result specification or adapter
    /// </summary>
    public interface IFatigueCheckResult
    {
        /// <summary>
        /// Set only the result case (load case) identifier and the finite element model.
        /// This operation assume that only one result file is added to the fatigue case.
        /// </summary>
        /// <param name="resultCaseId">The result case (load case) identifier.</param>
        /// <param name="finiteElementModel">The finite element model.</param>
        void SetResultData(
            int resultCaseId,
            AnalysisModel.IFiniteElementModel finiteElementModel);

        /// <summary>
        /// Sets the result data.
        /// </summary>
        /// <param name="finiteElementResultCase">The finite element result case.</param>
        /// <param name="finiteElementResult">The finite element result.</param>
        void SetResultData(
            AnalysisModel.IFiniteElementResultCase finiteElementResultCase,
            AnalysisModel.IFiniteElementResult finiteElementResult);

        /// <summary>
        /// Setting and getting the finite element analysis result
        /// </summary>
        AnalysisModel.IFiniteElementResult Result { get; set; }

        /// <summary>
        /// Reads the hot spot results for one result case. Engineering adaptions default to none.
        /// </summary>
        List<HotSpotResult> GetResultDataForHotSpot(
            AnalysisModel.IFiniteElementResultCase finiteElementResultCase,
            AnalysisModel.IFiniteElementResult finiteElementResult,
            Core.CoreDefinitions.EngineeringAdaptions engineeringAdaptions = Core.CoreDefinitions.EngineeringAdaptions.None);
    }
}
