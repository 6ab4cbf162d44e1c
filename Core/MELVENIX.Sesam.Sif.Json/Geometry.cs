/*
 * Holds a plate's thickness, length and width and compares them within an absolute tolerance:
 * 1e-15 unless AreEqual or the two-argument Equals is given another value. For example, with a
 * tolerance of 0.01, thicknesses 10.0 and 10.005 are equal, while 10.0 and 10.02 are not.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.Sif.Json
{
    /// <summary>
    /// Ensi member -- Meshing constraints of EntStiffenedPanel
    /// </summary>
    public class Geometry: IEquatable<Geometry>
    {
        [Required]
        public double Thickness { get; init; }

        [Required]
        public double Length { get; init; }

        [Required]
        public double Width { get; init; }

        public static string ToString(Geometry thisOne)
        {
            string s = string.Empty;
            s += $"   Thickness = " + thisOne.Thickness.ToString();
            s += $"   Length = " + thisOne.Length.ToString();
            s += $"   Width = " + thisOne.Width.ToString();
            return s;
        }

        public bool Equals(Geometry other)
        {
            return Equals(other, 1E-15);
        }

        public bool Equals(Geometry other, double tolerance)
        {
            if (other == null) return false;
            // The check is strict: a difference equal to the tolerance already counts as unequal.
            if (Math.Abs(this.Thickness - other.Thickness) >= tolerance) return false;
            if (Math.Abs(this.Length - other.Length) >= tolerance) return false;
            if (Math.Abs(this.Width - other.Width) >= tolerance) return false;
            return true;
        }
        public override bool Equals(object obj) => Equals(obj as Geometry);

        public override int GetHashCode() => HashCode.Combine(this.Thickness, Length, Width);

        public static bool AreEqual(Geometry thisOne, Geometry other, double tolerance = 1e-15)
        {
            // A null first argument gives false even when other is also null.
            if (thisOne == null) 
                return false;

            return thisOne.Equals(other, tolerance);
        }
    }
}
