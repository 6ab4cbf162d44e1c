/*
 * Defines a test for girder capacity model types and a plain data class describing a girder's
 * dimensions for a check. The equality helper compares the model id exactly and the nine
 * dimensions within a fixed absolute tolerance.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.Sif.Json
{
    public static class EntCapacityModelTypeExtensions
    {
        /// <summary>
        /// Only the four girder capacity models (GCM1-GCM4) count. Every other value, including any added to
        /// the enum later, gives false. This drives which connection fields EntSGCMn.Validate
        /// requires.
        /// </summary>
        public static bool IsGirderModel(this EntCapacityModelType type)
        {
            return type switch
            {
                EntCapacityModelType.GCM1 => true,
                EntCapacityModelType.GCM2 => true,
                EntCapacityModelType.GCM3 => true,
                EntCapacityModelType.GCM4 => true,
                _ => false,
            };
        }
    }
    /// <summary>
    /// Holds the girder dimensions for one capacity check, keyed by CapacityModelId. It has no
    /// Equals override, so only AreEqual compares instances by value.
    /// </summary>
    public class EntGirderCheckModel
    {
        [Required]
        public string CapacityModelId { get; set; }

        [Required]
        public double GirderSpan { get; set; }

        [Required]
        public double GirderWebHeight { get; set; }

        [Required]
        public double GirderWebThickness { get; set; }

        [Required]
        public double GirderFlangeThickness { get; set; }

        [Required]
        public double GirderFlangeWidth { get; set; }

        [Required]
        public double PlateThickness { get; set; }

        [Required]
        public double GirderNetShearArea { get; set; }

        [Required]
        public double DistanceBetweenTrippingBrackets { get; set; }

        [Required]
        public double DistanceBetweenLateralSupports { get; set; }

        /// <summary>
        /// Compares two girder check models.
        /// </summary>
        /// <param name="thisOne">First member</param>
        /// <param name="other">Second member</param>
        public static bool AreEqual(EntGirderCheckModel thisOne, EntGirderCheckModel other)
        {
            // The tolerance is absolute, not relative. Near 1.0 the next double differs by about
            // 2.2e-16 and passes, but near 10.0 one step is about 1.8e-15 and fails, so for larger
            // values this is close to exact comparison.
            double tolerance = 1e-15;

            // String == compares ordinally. All ten checks are evaluated before the results are
            // combined, so there is no early exit.
            bool c1 = thisOne.CapacityModelId == other.CapacityModelId;
            bool c2 = Math.Abs(thisOne.GirderSpan - other.GirderSpan) < tolerance;
            bool c3 = Math.Abs(thisOne.GirderWebHeight - other.GirderWebHeight) < tolerance;
            bool c4 = Math.Abs(thisOne.GirderWebThickness - other.GirderWebThickness) < tolerance;
            bool c5 = Math.Abs(thisOne.GirderFlangeThickness - other.GirderFlangeThickness) < tolerance;
            bool c6 = Math.Abs(thisOne.GirderFlangeWidth - other.GirderFlangeWidth) < tolerance;
            bool c7 = Math.Abs(thisOne.PlateThickness - other.PlateThickness) < tolerance;
            bool c8 = Math.Abs(thisOne.GirderNetShearArea - other.GirderNetShearArea) < tolerance;
            bool c9 = Math.Abs(thisOne.DistanceBetweenTrippingBrackets - other.DistanceBetweenTrippingBrackets) < tolerance;
            bool c10 = Math.Abs(thisOne.DistanceBetweenLateralSupports - other.DistanceBetweenLateralSupports) < tolerance;

            return c1 && c2 && c3 && c4 && c5 && c6 && c7 && c8 && c9 && c10;
        }
    }
}
