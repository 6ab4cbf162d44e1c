/*
 * Chooses the transform direction between local and global coordinate systems.
 */
namespace MELVENIX.Sesam.Sif.Json
{
    public enum TransformationType
    {
        LocalToGlobal,
        GlobalToLocal
    }
}
