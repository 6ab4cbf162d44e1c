/*
 * Two alternative ways of computing a girder's effective width.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks
{
    public enum GirderEffectiveWidthMethod
    {
        Method1,
        Method2
    }
}
