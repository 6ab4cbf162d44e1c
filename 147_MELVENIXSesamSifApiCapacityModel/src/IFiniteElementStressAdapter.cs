using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// What FiniteElementStressAdapter offers its callers.
    /// </summary>
    public interface IFiniteElementStressAdapter
    {
        CoreDefinitions.SesamFiniteElementType ElementType { get; }
        IFiniteElementResultPointInterpretation ResultPointInterpretation { get; }
        List<IResultPointLayer> ResultPoints { get; }
        List<IResultPointLayer> MandatoryResultPoints { get; }
        List<IResultPointLayer> NonMandatoryResultPoints { get; }
        IFiniteElementResultPoint ResultPoint { get; }
    }
}
