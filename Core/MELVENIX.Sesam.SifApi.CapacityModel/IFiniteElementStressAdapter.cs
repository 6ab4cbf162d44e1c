using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// The element type and result points an element fatigue check reads its stresses at.
    /// </summary>
    public interface IFiniteElementStressAdapter
    {
        CoreDefinitions.SesamFiniteElementType ElementType { get; }
        IFiniteElementResultPointInterpretation ResultPointInterpretation { get; }
        List<IResultPointLayer> ResultPoints { get; set; }
        List<IResultPointLayer> MandatoryResultPoints { get; }
        List<IResultPointLayer> NonMandatoryResultPoints { get; }
        IFiniteElementResultPoint ResultPoint { get; set; }
    }
}
