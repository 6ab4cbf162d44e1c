namespace GALDALOR.Sesam.Commons.Core
{
    /// <summary>
    /// The well known license keys.
    /// </summary>
    public enum LicenseKeys
    {
        /// <summary>
        /// The license used to check weither or not HydrostaticBalancing features are available.
        /// </summary>
        HydrostaticBalancing = 0,

        /// <summary>
        /// The license used to check weither or not HydrostaticAnalysis features are available.
        /// </summary>
        HydrostaticAnalysis = 1,
    }
}
