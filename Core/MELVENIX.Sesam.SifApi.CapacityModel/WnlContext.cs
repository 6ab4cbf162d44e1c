using MELVENIX.Sesam.SifApi.AnalysisModel;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Weld normal line context for a result point
    /// </summary>
    /// <param name="IsAssigned">Indicates if the context is assigned or not</param>
    /// <param name="WeldNormalLine">The transformed weld normal line</param>
    /// <param name="IndexToResultForResultPoint">An integer referring to the result for the result point</param>
    /// <param name="FiniteElementResult">The finite element result</param>
    /// <param name="TransformedDirectionCosines">The tranformed direction cosines.</param>
    public readonly record struct WnlContext(bool IsAssigned, IWeldNormalLine WeldNormalLine, int IndexToResultForResultPoint, IFiniteElementResultBase FiniteElementResult, double[] TransformedDirectionCosines, double[] RdpointsTransformationMatrix);
}
