using System;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Sestra.Utilities
{

    /// <summary>
    /// Class for scaling precomputed load cases for accuraccy
    /// </summary>
	public static class DisplacementScaler
	{
        /// <summary>
        /// Scale the responses to fit what sestra reads since the load cases are precomputed with a specific unit
        /// set and sestra needs it to be on a specific format.
        /// The vector has to be organized with three translations followed by three rotations
        /// </summary>
        /// <param name="displacement6dofs">Vector with to be scaled translations and rotations</param>
        /// <param name="generalScalingFactor">Scaling factor for all displacements</param>
        public static void ScaleTranslationsAndRotations(double[] displacement6dofs, double generalScalingFactor)
        {
            // The first three is translations in meter which has the unit in SIF
            // The last three is rotations in radians which has the unit in SIF

            if (displacement6dofs == null || displacement6dofs.Length != 6)
            {
                // Null and any length other than six are both rejected, so the fixed indices below
                // never run past the end.
                throw new ArgumentException("Invalid displacement array. Expected 6 DOFs.");
            }

            // The same factor applies to all six entries, translations and rotations alike. For
            // example, a factor of 2 turns {1, 0, 0, 0.1, 0, 0} into {2, 0, 0, 0.2, 0, 0}.
            for (int dof = 0; dof < displacement6dofs.Length; dof++)
            {
                displacement6dofs[dof] *= generalScalingFactor;
            }
        }

        /// <summary>
        /// Scale the responces to fit what sestra reads since the load cases are precomputed with a specific unit
        /// set and sestra needs it to be on a specific format.
        /// The vector has to be organized with three translations followed by three rotations
        /// </summary>
        /// <param name="displacement6dofs">Vector with to be scaled translations and rotations</param>
        /// <param name="generalScalingFactor">Scaling factor for all displacements</param>
        /// <param name="lengthUnitScalingFactor">Scaling factor for the length unit</param>
        public static void ScaleTranslationsAndRotations(double[] displacement6dofs, double generalScalingFactor, double lengthUnitScalingFactor)
        {
            // The length check happens in the call above, so the indices 0 to 2 below are in
            // range. A wrong-sized array throws before anything is scaled.
            ScaleTranslationsAndRotations(displacement6dofs, generalScalingFactor);

            for (int dof = 0; dof < 3; dof++)
            {
                // Translations end up multiplied by both factors, while rotations get only the
                // general one. With general 2 and length 1000, a translation of 0.001 becomes 2
                // and a rotation of 0.1 becomes 0.2.
                displacement6dofs[dof] *= lengthUnitScalingFactor;
            }
        }

        /// <summary>
        /// Scale the translational responces to fit what sestra reads since the load cases are precomputed with a specific unit
        /// set and sestra needs it to be on a specific format.
        /// The vector has to be organized with three translations followed by three rotations
        /// </summary>
        /// <param name="displacement6dofs">Vector with to be scaled translations and rotations</param>
        /// <param name="lengthConversionFactor">Conversion factor for the length unit</param>
        public static void ScaleTranslations(double[] displacement6dofs, double lengthConversionFactor)
        {
            // The first three is translations in meter which has the unit in SIF
            // The last three is rotations in radians which has the unit in SIF

            if (displacement6dofs == null || displacement6dofs.Length != 6)
            {
                // Null and wrong lengths throw, so even though only three entries are touched, a
                // three-entry array is still rejected.
                throw new ArgumentException("Invalid displacement array. Expected 6 DOFs.");
            }

            for (int dof = 0; dof < 3; dof++)
            {
                // Only the first three entries, the translations, are scaled. Rotations are left
                // as they are, since their unit does not depend on length.
                displacement6dofs[dof] *= lengthConversionFactor;
            }
        }
    }
}
