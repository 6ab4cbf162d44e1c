using System;
using OBBEBEX.One.Geometry;
using OBBEBEX.Sesam.Commons.ElementModel;
using GALDALOR.Sesam.Commons;
using GALDALOR.Sesam.Commons.Hydro.Analysis;

namespace MELVENIX.Sesam.Commons.Hydro.Static
{
    /// <summary>
    /// Hydrostatic potential calculations
    /// </summary>
    public class HydrostaticPotentialCalculator : IHydrostaticPotentialCalculator
    {
        /// <summary>
        /// Computes the potential assuming that the body is balanced around a given axis.
        /// </summary>
        /// <param name="loadCase">The load case</param>
        /// <param name="initialTransform">The initial transform of the body</param>
        /// <param name="axisOfBalance">The axis of balance</param>
        /// <param name="rotationAngle">The rotation angle (rad)</param>
        /// <returns>The potential</returns>
        public double ComputePotentialInMassBalanceAroundGlobalAxis(ILoadCase loadCase, Matrix3D initialTransform, Vector3D axisOfBalance, double rotationAngle)
        {
            var pivot = initialTransform.Transform(Point3D.Origin);
            var transform = initialTransform;
            // The rotation pivots about the body's transformed origin, so the body turns in place
            // rather than about the global origin.
            transform *= Matrix3D.Rotation(new Quaternion(axisOfBalance, rotationAngle), pivot);
            loadCase.InputToGlobalTransform = transform;
            Hydrostatics.FindMassBalance(loadCase);
            // FindMassBalance may replace the transform, so it is read back before use; the
            // pre-balance value would give a stale direction.
            transform = loadCase.InputToGlobalTransform;
            var directionCenterOfBuoyancy = transform.Transform(loadCase.CenterOfBuoyancy - loadCase.CenterOfGravity);
            // Negated vertical component of the gravity-to-buoyancy vector, so a configuration
            // with buoyancy higher above gravity yields a lower potential.
            var potentialIndicator = -Vector3D.DotProduct(Vector3D.UnitZ, directionCenterOfBuoyancy);
            return potentialIndicator;
        }

        /// <summary>
        /// Computes the potential with a given hydrostatic state space.
        /// </summary>
        /// <param name="stateSpace">The hydrostatic state space</param>
        /// <param name="initialTransform">The initial transform of the body</param>
        /// <param name="axisOfBalance">The axis of balance</param>
        /// <param name="rotationAngle">The rotation angle (rad)</param>
        /// <returns>The potential</returns>
        public double ComputePotentialFromStateSpace(HydrostaticStateSpace stateSpace, Matrix3D initialTransform, Vector3D axisOfBalance, double rotationAngle)
        {
            var pivot = initialTransform.Transform(Point3D.Origin);
            var transform = initialTransform;
            // Same pivoted rotation as the mass-balance variant, so both methods evaluate the same
            // orientation for equal inputs.
            transform *= Matrix3D.Rotation(new Quaternion(axisOfBalance, rotationAngle), pivot);
            var potential = stateSpace.GetHydrostaticState(transform).GetHydrostaticPotential();
            return potential;
        }

        /// <summary>
        /// Computes the potential at given waterline, heel and trim.
        /// </summary>
        /// <param name="lc">Load case</param>
        /// <param name="zwl">The waterline</param>
        /// <param name="heel">The heel</param>
        /// <param name="trim">The trim</param>
        /// <param name="offset">The resulting potential value will be offset with this value</param>
        /// <returns>The potential</returns>
        public double ComputePotential(ILoadCase lc, double zwl, double heel, double trim, double offset)
        {
            lc.WaterlineZ = zwl;
            lc.Heel = heel;
            lc.Trim = trim;
            // Yaw is forced to zero here and in the transform below, so the load case and the
            // transform agree.
            lc.Yaw = 0;
            lc.Update();
            var transform = TransformationHelper.CreateInputToGlobalTransform(heel, trim, 0, zwl);
            var directionCenterOfBuoyancy = transform.Transform(lc.CenterOfBuoyancy - lc.CenterOfGravity);
            var zCoG = transform.Transform(lc.CenterOfGravity).Z;
            // Ratio of displacement to mass; 1 means fully balanced, where only the buoyancy term
            // remains, e.g. ratio 1 gives -dz.
            var diff = lc.Displacement / lc.Mass;
            // With zero displacement the potential is just the height of the centre of gravity.
            var potential = diff.Equals(0) ?
                zCoG :
                ((1 - diff) * zCoG - diff * Vector3D.DotProduct(directionCenterOfBuoyancy, Vector3D.UnitZ));
            return potential + offset;
        }
    }
}
