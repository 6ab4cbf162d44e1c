/*
 * Holds an axis-aligned box: three minima, three maxima and their spans, set once in the
 * constructor and read through IGeometricExtremes. The factory only wraps the constructor.
 */
using System;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    public static class GeometricExtremesFactory
    {
        public static IGeometricExtremes Create(double minX, double minY, double minZ,
            double maxX, double maxY, double maxZ)
        {
            return new GeometricExtremes(minX, minY, minZ, maxX, maxY, maxZ);
        }
    }

    public class GeometricExtremes : IGeometricExtremes
    {
        public GeometricExtremes(double minX, double minY, double minZ, 
            double maxX, double maxY, double maxZ)
        {
            MaxX = maxX;
            MaxY = maxY;
            MaxZ = maxZ;

            MinX = minX;
            MinY = minY;
            MinZ = minZ;

            // Abs keeps each span non-negative even when min and max are swapped; for example,
            // minX = 5 and maxX = 2 give DiffX = 3. The Min and Max properties keep the values as
            // passed.
            DiffX = Math.Abs(maxX - minX);
            DiffY = Math.Abs(maxY - minY);
            DiffZ = Math.Abs(maxZ - minZ);
        }
        public double DiffX { get; }
        public double DiffY { get; }
        public double DiffZ { get; }

        public double MaxX { get; }
        public double MaxY { get; }
        public double MaxZ { get; }

        public double MinX { get; }
        public double MinY { get; }
        public double MinZ { get; }
    }
}
