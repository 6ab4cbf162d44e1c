/*
 * Two int-backed codes, 0 and 1, sent to native code as Int64.
 */
namespace MELVENIX.Sesam.Sections
{
    public enum WebOrientation: int
    {
		Positive = 0x0,
		Negative = 0x1,
    }
}
