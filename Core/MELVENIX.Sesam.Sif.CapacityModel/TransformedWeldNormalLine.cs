using MELVENIX.Sesam.SifApi.CapacityModel;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Normal line to plate - transformed from global coordinates to result-point coordinate system
    /// </summary>
    public class TransformedWeldNormalLine : ITransformedWeldNormalLine
    {
        private readonly SortedDictionary<int, double[]> _transformedWeldNormalLines;

        /// <summary>
        /// Normal line to plate - transformed from global coordinates to result-point coordinate system
        /// </summary>
        /// <param name="transformedWeldNormalLines">Normal lines transformed to desired coordinate system</param>
        public TransformedWeldNormalLine(SortedDictionary<int, double[]> transformedWeldNormalLines)
        {
            // The dictionary is stored by reference, so adding or removing entries afterwards
            // changes what lookups return.
            _transformedWeldNormalLines = transformedWeldNormalLines;
        }

        /// <summary>
        /// Normal line to result point in local plane stress coordinate system
        /// </summary>
        /// <param name="resultPointId">Result point identifier</param>
        /// <returns>Normal line to result point</returns>
        public double[] GetTransformedWeldNormalLine(int resultPointId)
        {
            // A missing Id throws and never returns null, so callers need no null check but must
            // supply a line for every result point they ask about.
            if (_transformedWeldNormalLines.TryGetValue(resultPointId, out var transformedNormalLine))
            {
                return transformedNormalLine;
            }
            else
            {
                // The Id is formatted with the invariant culture so the message reads the same on
                // every machine.
                throw new ApplicationException("TransformedWeldNormalLine.GetTransformedWeldNormalLine -- no weld normal line found for result point: " + resultPointId.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
