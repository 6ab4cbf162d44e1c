using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;
using Action = MELVENIX.Sesam.SifApi.Core.CoreDefinitions.Action;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// How an element result is brought to the points a check reads: extrapolated to the corners or to
    /// the surface, or interpolated to the middle plane (the engineering transformations of 065).
    /// </summary>
    public interface IStressTransformationStrategy
    {
        IFiniteElementResult ExtrapolateToCornerStresses(List<IResultPointLayer> mandatoryResultPoints, IFiniteElementResultPoint resultPoint, IFiniteElementResult finiteElementResult);

        IFiniteElementResult ExtrapolateToSurface(IFiniteElementResultPoint resultPoint, IFiniteElementResult finiteElementResult);

        IFiniteElementResult InterpolateToMiddlePlane(IFiniteElementResult finiteElementResult, Action action);
    }
}
