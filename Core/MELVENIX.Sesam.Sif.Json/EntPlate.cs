/*
 * Describes one plate entity: its id, name, pressure value PDir, material, geometry and list of
 * finite element ids. Equality checks the identity fields and the element list exactly, then
 * material, geometry and PDir within an absolute tolerance. Equals fixes that tolerance at 1e-15,
 * while the static AreEqual lets the caller choose it. The hash uses only Id, Name and Type, which
 * Equals compares exactly, so equal plates hash alike.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.Json
{
    /// <summary>
    /// Ens plate.
    /// </summary>
    public class EntPlate: IEquatable<EntPlate>
    {
        /// <summary>
        /// Runs after the property initializers, so every new plate starts as EntEntityType.Plate
        /// with PDir 0 unless the deserializer or caller overwrites them.
        /// </summary>
        public EntPlate()
        {
            Type = EntEntityType.Plate;
            PDir = 0.0;
        }
        [Required]
        public int Id { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public EntEntityType Type { get; set; }

        public double PDir { get; set; } = new double();

        [Required]
        public Material Material { get; set; }

        [Required]
        public Geometry Geometry { get; set; }

        [Required]
        public List<int> FiniteElements { get; set; }

        public static string ToString(EntPlate thisOne)
        {
            string s = string.Empty;
            s +=  $"   Id: " + thisOne.Id.ToString(CultureInfo.InvariantCulture);
            s += $",   Name: " + thisOne.Name.ToString(CultureInfo.InvariantCulture);
            s += $",   Type: " + thisOne.Type.ToString();
            // PDir is printed under the label Pressure and ends the first line; Material and
            // Geometry follow on a second line that starts with a comma.
            s += $",   Pressure: " + thisOne.PDir.ToString(CultureInfo.InvariantCulture) + System.Environment.NewLine;
            s += $",   Material: " + MELVENIX.Sesam.Sif.Json.Material.ToString(thisOne.Material);
            s += $",   Geometry: " + MELVENIX.Sesam.Sif.Json.Geometry.ToString(thisOne.Geometry);
            s += $",   NumberOfElements: " + thisOne.FiniteElements.Count.ToString(CultureInfo.InvariantCulture) + System.Environment.NewLine;

            s += $"         FiniteElements:";
            foreach (var n in thisOne.FiniteElements)
            {
                s += $" " + n.ToString(CultureInfo.InvariantCulture);
            }
            s += System.Environment.NewLine;

            return s.ToString(CultureInfo.InvariantCulture);
        }


        public bool Equals(EntPlate other)
        {
            if (other == null)
                return false;

            if (Id != other.Id) return false;
            if (Name != other.Name) return false;
            if (Type != other.Type) return false;
            if (!CompareVector.Compare(this.FiniteElements, other.FiniteElements)) return false;
            if (!Material.AreEqual(this.Material, other.Material)) return false;
            if (!Geometry.AreEqual(this.Geometry, other.Geometry)) return false;
            // A difference of exactly 1e-15 already fails, since the check is >=.
            if (Math.Abs(PDir - other.PDir) >= 1E-15) return false;

            return true;
        }
        public override bool Equals(object obj) => Equals(obj as EntPlate);
        public override int GetHashCode() => (this.Id, this.Name, this.Type).GetHashCode();

        /// <summary>
        /// Compares two plates.
        /// </summary>
        /// <param name="thisOne">EntPlate</param>
        /// <param name="other">EntPlate</param>
        /// <param name="tolerance">Default 1E-15</param>
        public static bool AreEqual(EntPlate thisOne, EntPlate other, double tolerance = 1e-15)
        {
            // Two null arguments also give false.
            if (thisOne == null) 
                return false;

            if (other == null)
                return false;

            if (thisOne.Id != other.Id) return false;
            if (thisOne.Name != other.Name) return false;
            if (thisOne.Type != other.Type) return false;
            if (!CompareVector.Compare(thisOne.FiniteElements, other.FiniteElements)) return false;
            // Material.AreEqual checks ReferenceEquals first, so two null materials pass.
            // Geometry.AreEqual returns false when this plate's geometry is null.
            if (!Material.AreEqual(thisOne.Material, other.Material, tolerance)) return false;
            if (!Geometry.AreEqual(thisOne.Geometry, other.Geometry, tolerance)) return false;
            if (Math.Abs(thisOne.PDir - other.PDir) >= tolerance) return false;

            return true;
        }
    }
}
