using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.Quantities;
using QuantityTypes;

namespace MELVENIX.Sesam.Commons.HydroCommands.Utilities
{
    /// <summary>
    /// Utilities for Direction3D
    /// </summary>
    public static class Direction3DExtensions
    {
        /// <summary>
        /// Converts a Vector3D to a new Direction3D.
        /// </summary>
        /// <param name="vector"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static Direction3D ToDirection3D(this Vector3D vector, Length unit)
        {
            // Each raw component is read as a count of the given unit; for example, X = 2 with a
            // unit of 1 m gives 2 m.
            return new Direction3D(vector.X * unit, vector.Y * unit, vector.Z * unit);
        }
        /// <summary>
        /// Converts a Direction3D to a new Vector3D.
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static Vector3D ToVector3D(this Direction3D direction, Length unit)
        {
            // Each component is expressed as a number of the given unit; for example, 2 m with a 1
            // mm unit gives 2000.
            return new Vector3D(direction.X.ConvertTo(unit), direction.Y.ConvertTo(unit), direction.Z.ConvertTo(unit));
        }

        /// <summary>
        /// Converts a Direction3D to a new translation matrix.
        /// </summary>
        /// <param name="translation"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static Matrix3D ToTranslationMatrix3D(this Direction3D? translation, Length unit)
        {
            // A missing translation gives the identity matrix, so callers can apply the result
            // without checking for null.
            if (translation == null)
            {
                return Matrix3D.Identity;
            }

            // The translation is built from the vector's components in the given unit, so the unit
            // must match the one used by the geometry it is applied to.
            return Matrix3D.Translation(translation.Value.ToVector3D(unit));
        }
    }
}
