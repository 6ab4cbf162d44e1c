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

        /// <summary>
        /// Returns null when Name has not been set.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
