/*
 * Hands each of the three stress transformations of the stress-transformer interface to a static
 * engineering helper and returns that helper's result unchanged; the class keeps no state of its
 * own.
 */
using MELVENIX.Sesam.Sif.Engineering;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.DataTypes;
using Action = MELVENIX.Sesam.SifApi.Core.CoreDefinitions.Action;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// The engineering transformations of element stresses a stress transformer applies: to the
    /// element corners, to the surface, or to the middle plane.
    /// </summary>
    public class StressTransformationStrategy : IStressTransformationStrategy
    {
        /// <summary>
        /// No checks are made here, so an empty or null result point list reaches the corner helper
        /// as given.
        /// </summary>
        public IFiniteElementResult ExtrapolateToCornerStresses(List<IResultPointLayer> mandatoryResultPoints, IFiniteElementResultPoint resultPoint, IFiniteElementResult finiteElementResult)
            => EngineeringCornerStressTransformer.ExtrapolateStressesToCornerStresses(mandatoryResultPoints, resultPoint, finiteElementResult);

        public IFiniteElementResult ExtrapolateToSurface(IFiniteElementResultPoint resultPoint, IFiniteElementResult finiteElementResult)
            => EngineeringExtrapolation.ExtrapolateToSurface(resultPoint, finiteElementResult);

        /// <summary>
        /// The action is passed through untouched; only the interpolation helper decides how it is
        /// used.
        /// </summary>
        public IFiniteElementResult InterpolateToMiddlePlane(IFiniteElementResult finiteElementResult, Action action)
            => EngineeringInterpolation.InterpolateToMiddlePlane(finiteElementResult, action);
    }
}
