/*
 * Lists the two section directions, longitudinal and transverse.
 */
namespace MELVENIX.Sesam.Sif.Json
{
    public enum SectionDirection
    {
        Longitudinal,
        Transverse
    }
}
