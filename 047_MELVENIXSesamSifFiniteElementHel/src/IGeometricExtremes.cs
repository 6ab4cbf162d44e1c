namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    /// <summary>
    /// Geometric extremes and spans for a cylindrical shell or a plate or a referring point (a line, an area, or a box around a 'referring point').
    /// </summary>
    public interface IGeometricExtremes
    {
        /// <summary>
        /// Only getters are declared. How the spans relate to the Min and Max values is left to
        /// implementations.
        /// </summary>
        double DiffX { get; }
        double DiffY { get; }
        double DiffZ { get; }
        double MaxX { get; }
        double MaxY { get; }
        double MaxZ { get; }
        double MinX { get; }
        double MinY { get; }
        double MinZ { get; }
    }
}
