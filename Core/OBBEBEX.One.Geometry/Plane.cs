// Missing own code of namespace OBBEBEX.One.Geometry (no part holds it), written from its callers.
namespace OBBEBEX.One.Geometry
{
    /// <summary>The plane n·p + d = 0 with a unit normal n.</summary>
    public class Plane
    {
        public Plane(Vector3D normal, double d)
        {
            var length = normal.Magnitude;
            Normal = normal / length;
            D = d / length;
        }

        public Vector3D Normal { get; }

        public double D { get; }

        /// <summary>The signed distance of the point (positive on the side the normal points to).</summary>
        public double Evaluate(Point3D p) => Vector3D.DotProduct(Normal, p.ToVector3D()) + D;

        public double GetSignedDistanceToPoint(Point3D p) => Evaluate(p);

        public double CalculateDistanceToPoint(Point3D p) => Math.Abs(Evaluate(p));

        /// <summary>The d of n·p + d = 0: minus the signed distance of the plane from the origin.</summary>
        public double CalculateDistanceToOrigin() => D;

        public Point3D ClosestPointTo(Point3D p) => p - Normal * Evaluate(p);
    }

    /// <summary>A plane through an origin point.</summary>
    public class OrientedPlane : Plane
    {
        public OrientedPlane(Point3D origin, Vector3D normal)
            : base(normal, -Vector3D.DotProduct(normal, origin.ToVector3D()))
        {
            Origin = origin;
        }

        public Point3D Origin { get; }
    }
}
