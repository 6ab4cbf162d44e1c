/*
 * Lists the ULS reconstruction options as implicit integers 0 to 2.
 */
namespace MELVENIX.Sesam.Core.Messages
{
    public enum UlsReconstructionOptions
    {
        /// <summary>
        /// None is 0, so it is the enum's default value.
        /// </summary>
        None,
        PerCapacityModel,
        PerTimeStep
    }
}
