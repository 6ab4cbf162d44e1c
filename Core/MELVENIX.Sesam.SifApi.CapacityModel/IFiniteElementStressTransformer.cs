using MELVENIX.Sesam.SifApi.AnalysisModel;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// An element result brought to the result points, area and action a fatigue check reads.
    /// </summary>
    public interface IFiniteElementStressTransformer
    {
        IFiniteElementResult Result { get; }
    }
}
