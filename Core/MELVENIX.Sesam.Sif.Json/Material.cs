using System;
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.Sif.Json
{
    /// <summary>
    /// Describes a linear elastic material defined by Young's modulus, shear modulus and yield point.
    /// If G is missing, it is calculated from E and the Poisson ratio specified in Json.
    /// </summary>
    public class Material : IEquatable<Material>
    {
        /// <summary>
        /// GammaM gets its default before deserialization, so JSON that omits it keeps 1.15.
        /// </summary>
        public Material()
        {
            GammaM = 1.15;
        }

        public int Id { get; set; }

        /// <summary>
        /// Young's modulus.
        /// </summary>
        [Required]
        public double E
        {
            // Reading E before it is set throws. ToString, AreEqual and GetHashCode all read E, G
            // and PoissonRatio, so they throw on an incomplete material.
            get { return backingE ?? throw new InvalidOperationException("Material -- E is not set."); }
            set { backingE = value; }
        }

        /// <summary>
        /// Shear modulus.
        /// </summary>
        [Required]
        public double G
        {
            // An explicitly set G always wins over the computed value.
            get 
            {
                if (backingG != null)
                {
                    return backingG.Value;
                }
                // G is derived only when both E and Poisson's ratio are present. For example, E =
                // 210000 and ratio 0.3 give G = 210000 / 2.6, about 80769.2.
                if (backingE != null && backingNy != null)
                {
                    //Compute
                    return this.E / (2*(1+this.PoissonRatio));
                }
                // Neither G nor the pair E and ratio is available.
                throw new InvalidOperationException("Material -- G is not set.");                
            }
            set { backingG = value; }
        }
        #region Backing fields for E and G
        private double? backingE; // Backing field for E -- May be missing?
        private double? backingG; // Backing field for G -- May be missing, but check that the other property ("Poisson's ratio") is not missing.
        private double? backingNy; // Backing field for the other property ("Poisson's ratio") in the combination.
        #endregion

        /// <summary>
        /// Yield point (plate). Notice: Independent of fy in EntStiffenerForStiffenedPanel (Web and flange yield points).
        /// </summary>
        [Required]
        public double fy { get; set; }

        /// <summary>
        /// Material factor for plates.
        /// </summary>
        [Required]
        public double GammaM { get; set; }

        /// <summary>
        /// Poisson's ratio for the material.
        /// </summary>
        [Required]
        public double PoissonRatio
        {
            get { return backingNy ?? throw new InvalidOperationException("Material -- Poisson's ratio is not set."); }
            set { backingNy = value; }
        }


        public static string ToString(Material thisOne)
        {
            string s = string.Empty;
            s += $"   E = " + thisOne.E.ToString();
            s += $",   G = " + thisOne.G.ToString();
            s += $",   fy = " + thisOne.fy.ToString();
            s += $",   GammaM = " + thisOne.GammaM.ToString();
            s += $",   PoissonRatio = " + thisOne.PoissonRatio.ToString();
            return s;
        }

        /// <summary>
        /// Every field must differ by strictly less than tolerance. The tolerance is absolute, so
        /// 1e-15 on moduli of order 1e5 is in effect exact equality.
        /// </summary>
        public static bool AreEqual(Material thisOne, Material other, double tolerance = 1e-15)
        {
            // The same instance, or two nulls, compare equal without reading properties, so this
            // never throws for them.
            if (ReferenceEquals(thisOne, other))
                return true;
            if (thisOne is null || other is null)
                return false;

            bool isEequal = Math.Abs(thisOne.E - other.E) < tolerance;
            bool isGequal = Math.Abs(thisOne.G - other.G) < tolerance;
            bool isfyequal = Math.Abs(thisOne.fy - other.fy) < tolerance;
            bool isGammaMequal = Math.Abs(thisOne.GammaM - other.GammaM) < tolerance;
            bool isPoissonRatioequal = Math.Abs(thisOne.PoissonRatio - other.PoissonRatio) < tolerance;
            return isEequal && isGequal && isfyequal && isGammaMequal && isPoissonRatioequal;
        }

        /// <summary>
        /// The operators use the default tolerance. null == null is true.
        /// </summary>
        public static bool operator ==(Material left, Material right) => AreEqual(left, right);

        public static bool operator !=(Material left, Material right) => !AreEqual(left, right);
        public bool Equals(Material other) => AreEqual(this, other);
        public override bool Equals(object obj) => obj is Material other && AreEqual(this, other);

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + this.E.GetHashCode();
                hash = hash * 23 + this.G.GetHashCode();
                hash = hash * 23 + this.fy.GetHashCode();
                hash = hash * 23 + this.GammaM.GetHashCode();
                hash = hash * 23 + this.PoissonRatio.GetHashCode();
                return hash;
            }
        }
    }
}
