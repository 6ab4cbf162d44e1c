/*
 * Says whether a section is rolled or welded.
 */
namespace MELVENIX.Sesam.Sif.Json
{
    public enum SectionType
    {
        Rolled, Welded
    }
}
