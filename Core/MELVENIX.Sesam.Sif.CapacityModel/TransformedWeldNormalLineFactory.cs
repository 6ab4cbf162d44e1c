using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>Factory for ITransformedWeldNormalLine</summary>
    public static class TransformedWeldNormalLineFactory
    {
        /// <summary>Creates an ITransformedWeldNormalLine</summary>
        /// <param name="transformedWeldNormalLines">Normal lines transformed to desired coordinate system</param>
        /// <returns>The ITransformedWeldNormalLine</returns>
        public static ITransformedWeldNormalLine Create(SortedDictionary<int, double[]> transformedWeldNormalLines)
        {
            // The dictionary is passed on by reference, so later changes the caller makes to it
            // are seen by the new object.
            return new TransformedWeldNormalLine(transformedWeldNormalLines);
        }
    }
}
