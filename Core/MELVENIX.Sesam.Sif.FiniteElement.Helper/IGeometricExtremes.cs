/*
 * Exposes read-only per-axis maximum, minimum and difference doubles, all supplied by
 * implementers.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement.Helper { 
    public interface IGeometricExtremes {
        double DiffX { get;}
        double DiffY { get;}
        double DiffZ { get;}
        double MaxX { get;}
        double MaxY { get;}
        double MaxZ { get;}
        double MinX { get;}
        double MinY { get;}
        double MinZ { get; }
    }
}
