namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Interface for damage case information.
    /// </summary>
    public interface IDamage
    {
        /// <summary>
        /// Lc names the load case. PerSec and Scaled hold the damage rate and its scaled value.
        /// </summary>
        string Lc { get; set; }
        double PerSec { get; set; }
        double Scaled { get; set; }
    }
}
