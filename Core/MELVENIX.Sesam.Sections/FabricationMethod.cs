/*
 * Three int-backed codes, with Other aliasing Unknown at value 0.
 */
namespace MELVENIX.Sesam.Sections
{
    public enum FabricationMethod: int
    {
		Unknown = 0x0,
		Other = Unknown,
		Rolled = 0x1,
		Welded = 0x2,
    }
}
