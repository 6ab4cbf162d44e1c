/*
 * Three int-backed codes, 0 through 2, with no aliases.
 */
namespace MELVENIX.Sesam.Sections
{
    public enum GeneralPropertiesAlgorithm: int
    {
		Computed = 0x0,
		Library = 0x1,
		Manual = 0x2,
    }
}
