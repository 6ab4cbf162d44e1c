namespace GALDALOR.Belvara.Commons.ElementModel
{
    /// <summary>
    /// Material properties with public setters; no range checks are made on the values.
    /// </summary>
    public class Material
    {
        private double youngsModulus;
        private double poissonsRatio;
        private double density;
        private double yieldStrength;
        private string name;
        private int materialNumber;

        public double YoungsModulus { get => youngsModulus; set => youngsModulus = value; }
        public double PoissonsRatio { get => poissonsRatio; set => poissonsRatio = value; } 
        public double Density { get => density; set => density = value; }
        public double YieldStrength { get => yieldStrength; set => yieldStrength = value;  }
        public string Name { get => name; set => name = value; }
        public int MaterialNumber { get => materialNumber; set => materialNumber = value; }
        public double ThermalExpansion { get; set; }

        public int Matid => MaterialNumber;
        public double E() => YoungsModulus;
        public double Nu() => PoissonsRatio;
        /// <summary>The shear modulus of the isotropic material, E / (2 (1 + nu)).</summary>
        public double G() => YoungsModulus / (2 * (1 + PoissonsRatio));
        /// <summary>The density and its unit code (0: in the model's units).</summary>
        public (double Value, int Unit) Rho => (Density, 0);
        /// <summary>The thermal expansion coefficient and its unit code (0: in the model's units).</summary>
        public (double Value, int Unit) Alpha => (ThermalExpansion, 0);

        /// <summary>
        /// Returns null when Name has not been set.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
