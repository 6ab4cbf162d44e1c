using MELVENIX.Sesam.SifApi.DataTypes;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Interface for fatigue check points (joint and element)
    /// </summary>
    public interface IFatigueCheckPoint : IFatigueCheckResultAdapter, IFatigueCheckResult, IFatigueCheckStressTypeKFactor
    {
        /// <summary>
        /// HasBeenRun is settable so a rerun can clear it.
        /// </summary>
        bool HasBeenRun { get; set; }
        int FatigueCheckPointEntry { get; }
        MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamFatigueCheckPointType SesamFatigueCheckPointType { get; }
        /// <summary>
        /// ResultPointIndex and ResultPointNumber run in parallel: an internal position and a model
        /// number for each result point.
        /// </summary>
        List<int> ResultPointIndex { get; }
        List<int> ResultPointNumber { get; }
        /// <summary>
        /// Computes the principal stress components from the full stress vector and
        /// stores the flattened principal stresses for each result point in the internal
        /// principal stress history. Optionally, the device transformation matrix may be removed.
        /// </summary>
        /// <param name="timeStepId">Time step identification.</param>
        /// <param name="timeStep">Time step value.</param>
        /// <param name="principalStressHistory">Dictionary of result point to flat principal stress values.</param>
        void ComputePrincipalStress(int timeStepId, double timeStep, SortedDictionary<int, List<double>> principalStressHistory);
        /// <summary>
        /// Each inner list holds the entries of one time step, tagged with their result point id.
        /// </summary>
        List<List<(int TimeStepId, PrincipalStressHistoryEntry Entry)>> GetPrincipalStressHistory();
        /// <summary>
        /// This flag must be set before ComputePrincipalStress runs for that call to record
        /// history.
        /// </summary>
        bool SetComputePrincipalStressHistory { get; set; }

        /// <summary>
        /// Keyed by result point, each list holds the values in time step order.
        /// </summary>
        SortedDictionary<int, List<double>> StressHistory { get; }

        /// <summary>
        /// The S-N curve is found by institution and name.
        /// </summary>
        ISnCurveSpecification GetSnCurveSpecification(string institution, string name);

    }
}
