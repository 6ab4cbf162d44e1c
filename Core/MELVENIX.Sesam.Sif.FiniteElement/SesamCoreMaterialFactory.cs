using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.AnalysisModel;


namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Factory to create SesamMaterial
    /// </summary>
    public static class SesamCoreMaterialFactory<TU>
    {
        /// <summary>
        /// Create SesamCoreMaterial
        /// </summary>
        /// <param name="elementType">Type of element to be associated with material</param>
        /// <param name="isSifData"> Indicates if indata is in sif-format</param>
        /// <param name="data">Data used for sesam core api - this is the raw data in sif format</param>
        /// <returns></returns>
        public static ISesamCoreMaterial Create(SesamFiniteElementType elementType, double[] data, bool isSifData = true)
        {
            // isSifData defaults to true, so callers that pass no flag are treated as supplying
            // raw SIF data.
            return new SesamCoreMaterial<TU>(elementType,data,isSifData);
        }
    }
}
