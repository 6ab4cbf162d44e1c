namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// What GeoBoxSortFactory hands out; the geometric search of GeoBoxSort is reached through its
    /// static methods.
    /// </summary>
    public interface IGeoBoxSort
    {
    }
}
