/*
 * Two persistence kinds, with explicit values zero and one.
 */
namespace MELVENIX.ApplicationVersionManager.Core
{
    public enum PersistenceType
    {
        Fixed = 0,
        Temp = 1
    }
}
