using MELVENIX.Sesam.SifApi.AnalysisModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Makes the stress transformer of an element check from its stress adapter, K-factors and result.
    /// </summary>
    public interface IFiniteElementStressTransformerFactory
    {
        IFiniteElementStressTransformer Create(IFiniteElementStressAdapter stressAdapter, IStressTypeKFactor stressTypeKFactor, IFiniteElementResult finiteElementResult, SesamCoreContext sesamCoreContext);
    }
}
