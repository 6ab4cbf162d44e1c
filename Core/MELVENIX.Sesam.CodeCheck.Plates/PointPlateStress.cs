namespace MELVENIX.Sesam.CodeCheck.Plates
{
    /// <summary>
    /// Stresses and lateral load at a point of a plate.
    /// </summary>
    public struct PointPlateStress
    {
        /// <summary>
        /// Define the stresses at a point.
        /// </summary>
        /// <param name="id">Unique id of stress point</param>
        /// <param name="sigx">Stress X</param>
        /// <param name="sigy">Stress Y</param>
        /// <param name="tau">Shear stress</param>
        /// <param name="psd">Lateral load (kN/m3)</param>
        public PointPlateStress(int id, double sigx, double sigy, double tau, double psd)
        {
            // Because this is a struct, callers get a copy, and changing that copy leaves the
            // stored point unchanged.
            Id = id;
            SigmaX = sigx;
            SigmaY = sigy;
            Tau = tau;
            Psd = psd;
        }
        /// <summary>
        /// Unique id of the stress point.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Stress X.
        /// </summary>
        public double SigmaX { get; set; }
        /// <summary>
        /// Stress Y.
        /// </summary>
        public double SigmaY { get; set; }
        /// <summary>
        /// Shear stress.
        /// </summary>
        public double Tau { get; set; }
        /// <summary>
        /// Lateral load.
        /// </summary>
        public double Psd { get; set; }
    }   
}
