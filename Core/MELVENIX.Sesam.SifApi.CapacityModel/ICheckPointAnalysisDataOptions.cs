using System.Text.Json;
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Options for serializing check point analysis data, controlling which analysis sections are included.
    /// </summary>
    public interface ICheckPointAnalysisDataOptions
    {
        /// <summary>
        /// If true, write stress ranges in SIFEN4341 compatible structure.
        /// </summary>
        bool WriteStressRanges { get; }

        /// <summary>
        /// If true, write stress histories.
        /// </summary>
        bool WriteStressHistories { get; }

        /// <summary>
        /// If true, write turning point histories.
        /// </summary>
        bool WriteTurningPointHistories { get; }
    }
}
