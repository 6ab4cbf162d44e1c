namespace MELVENIX.Sesam.CodeCheck.Plates
{
    /// <summary>
    /// Material properties used by the plate checks.
    /// </summary>
    public class Material
    {
        /// <summary>
        /// Assign material properties.
        /// </summary>
        /// <param name="eModulus">Elastic modulus</param>
        /// <param name="gModulus">Shear modulus</param>
        /// <param name="fy">Material yield</param>
        /// <param name="gammaM">Partial mateiral factor</param>
        /// <param name="poissonRatio">Material poisson ratio</param>
        public Material(double eModulus, double gModulus, double fy, double gammaM, double poissonRatio)
        {
            // All five values are stored as given, with no checks for range or for consistency
            // between E, G and the Poisson ratio.
            E = eModulus;
            G = gModulus;
            this.fy = fy;
            GammaM = gammaM;
            PoissonRatio = poissonRatio;
        }
        
        /// <summary>
        /// Assign material properties with a material factor of 1.15 and a shear modulus derived from E.
        /// </summary>
        /// <param name="eModulus">Elastic modulus</param>
        /// <param name="fy">Material yield</param>
        /// <param name="poissonRatio">Material poisson ratio</param>
        public Material(double eModulus, double fy, double poissonRatio)
        {
            // E and PoissonRatio must be set before G, because the formula for G reads both.
            E = eModulus;
            this.fy = fy;
            GammaM = 1.15;
            PoissonRatio = poissonRatio;
            // G follows from E and Poisson's ratio as E / (2(1 + v)); for example E = 210000 and v
            // = 0.3 give G ≈ 80769.
            G = 0.5 * E / (1 + PoissonRatio);
        }
        /// <summary>
        /// Assign yield and material factor only.
        /// </summary>
        /// <param name="fy"> Material yield</param>
        /// <param name="gammaM"> Material factor</param>
        public Material(double fy, double gammaM = 1.5)
        {
            // This constructor leaves E, G and PoissonRatio at zero, so any check that divides by
            // E or uses it in a square root cannot use a Material built this way.
            this.fy = fy;
            GammaM = gammaM;
        }

        /// <summary>
        /// Gets or sets the E.
        /// </summary>
        /// <value>The E.</value>
        public double E { get; set; }
        /// <summary>
        /// Gets or sets the G.
        /// </summary>
        /// <value>The G.</value>
        public double G { get; set; }
        /// <summary>
        /// Gets or sets the f y.
        /// </summary>
        /// <value>The f y.</value>
        public double fy { get; set; }
        /// <summary>
        /// Gets or sets the gamma M.
        /// </summary>
        /// <value>The gamma M.</value>
        public double GammaM { get; set; }
        /// <summary>
        /// Gets or sets the poisson ratio of the material.
        /// </summary>
        /// <value>The Poisson's ratio.</value>
        public double PoissonRatio { get; set; }
    }
}
