using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Fatigue check result adapter interface.
    /// </summary>
    public interface IFatigueCheckResultAdapter
    {
        /// <summary>
        /// Sets the result adapter.
        /// </summary>
        /// <param name="finiteElementResultSpecification">Finite element result specification.</param>
        void SetResultAdapter(
            IElementStressResultSpecification finiteElementResultSpecification);

        /// <summary>
        /// The standard result points are passed as two lists of layers, named Closed and Open.
        /// </summary>
        void SetResultAdapter(
            ISesamCoreElementStressComputer sesamCoreElementStressComputer,
            (System.Collections.Generic.List<IResultPointLayer> Closed, System.Collections.Generic.List<IResultPointLayer> Open) standardResultPoints);

        /// <summary>
        /// IsResultAdapterAssigned should be true before results are read through the adapter.
        /// </summary>
        bool IsResultAdapterAssigned { get; set; }

        IElementStressResultSpecification FiniteElementResultSpecification();
    }
}
