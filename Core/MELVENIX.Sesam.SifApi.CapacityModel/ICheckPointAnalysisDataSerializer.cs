using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Serializes and deserializes <see cref="ICheckPointAnalysisData"/> instances to and from JSON,
    /// and returns the JSON schema for the analysis data format.
    /// </summary>
    public interface ICheckPointAnalysisDataSerializer
    {
        /// <summary>
        /// Serialises a single check point analysis data instance to a JSON string.
        /// </summary>
        /// <returns>A JSON string representing the serialised data.</returns>
        /// <param name="data">The check point analysis data instance to serialise.</param>
        string Serialize(ICheckPointAnalysisData data);

        /// <summary>
        /// Serialises a list of check point analysis data instances to a JSON string.
        /// </summary>
        /// <returns>A JSON string representing the serialised data.</returns>
        /// <param name="dataList">The list of check point analysis data instances to serialise.</param>
        string Serialize(IReadOnlyList<ICheckPointAnalysisData> dataList);

        /// <summary>
        /// Serialises a document header and list of check point analysis data instances to a JSON string.
        /// </summary>
        /// <returns>A JSON string representing the serialised data.</returns>
        /// <param name="method">The fatigue check point element method.</param>>
        /// <param name="directionStatisticsMethod">The direction statistics method.</param>>
        /// <param name="dataList">The list of check point analysis data instances to serialise.</param>
        string SerializeDocument(
            CoreDefinitions.SesamFatigueCheckPointElementMethod method,
            DirectionStatisticsMethod directionStatisticsMethod,
            IReadOnlyList<ICheckPointAnalysisData> dataList);

        /// <summary>
        /// Returns a JSON schema describing the structure of the check point analysis data format.
        /// </summary>
        /// <returns>A JSON string representing the schema.</returns>
        string GetJsonSchema();
    }
}
