/*
 * Immutable value type holding a triangle's three corner points in 3D, returned through P1, P2 and
 * P3 in the order they were passed to the constructor.
 */
namespace GALDALOR.Sesam.Commons.ElementModel
{
    using OBBEBEX.One.Geometry;

    public readonly struct Triangle3D
    {
        private readonly Point3D firstPoint;
        private readonly Point3D secondPoint;
        private readonly Point3D thirdPoint;

        public Triangle3D(Point3D p1, Point3D p2, Point3D p3)
        {
            this.firstPoint = p1;
            this.secondPoint = p2;
            this.thirdPoint = p3;
        }

        public Point3D P1 => this.firstPoint;

        public Point3D P2 => this.secondPoint;

        public Point3D P3 => this.thirdPoint;
    }
}
