using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Analysis data for a fatigue check point, containing the results of the fatigue analysis
    /// for each result point on a specific element of a specific check point.
    /// </summary>
    public interface ICheckPointAnalysisData
    {
        /// <summary>
        /// Element identification number.
        /// </summary>
        int ElementNumber { get; }

        /// <summary>
        /// Fatigue Element check type.
        /// </summary>
        CoreDefinitions.SesamFatigueElementCheck ElementCheck { get; }

        /// <summary>
        /// Check point element side.
        /// </summary>
        CoreDefinitions.SesamFatigueCheckPointSide Side { get; }

        /// <summary>
        /// Stress range and number of cycles for each result point.
        /// </summary>
        IReadOnlyList<ResultPointStressRanges> StressRanges { get; }

        /// <summary>
        /// Stress history with time step values for each result point.
        /// </summary>
        IReadOnlyList<ResultPointStressHistory> StressHistories { get; }

        /// <summary>
        /// Turning point history for each result point.
        /// </summary>
        IReadOnlyList<ResultPointTurningPointHistory> TurningPointHistories { get; }
    }
}
