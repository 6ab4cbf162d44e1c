namespace OBBEBEX.One.Geometry
{
    /// <summary>The plane through Position with the unit normal Normal: n·(p - Position) = 0.</summary>
    public struct Plane
    {
        public Plane(Point3D position, Vector3D normal)
        {
            Position = position;
            Normal = normal.Normalized();
        }

        public Point3D Position { get; }

        public Point3D Origin => Position;

        public Vector3D Normal { get; }

        /// <summary>The signed distance of the point (positive on the side the normal points to).</summary>
        public double Evaluate(Point3D p) => Vector3D.DotProduct(Normal, p - Position);

        public double GetSignedDistanceToPoint(Point3D p) => Evaluate(p);

        public double CalculateDistanceToPoint(Point3D p) => Math.Abs(Evaluate(p));

        /// <summary>The d of n·p + d = 0, that is minus the signed distance of the plane from the origin.</summary>
        public double CalculateDistanceToOrigin() => -Vector3D.DotProduct(Normal, Position.ToVector3D());

        public Point3D ClosestPointTo(Point3D p) => p - Normal * Evaluate(p);

        /// <summary>
        /// Maps points into the plane's frame (origin Position, Z along Normal, so Z is the signed
        /// distance), or with <paramref name="toGlobal"/> from that frame back.
        /// </summary>
        public void TransformPoints(Point3D[] points, bool toGlobal, out Point3D[] result)
        {
            var m = ToGlobal();
            if (!toGlobal)
            {
                m = m.GetInverse();
            }

            result = points.Select(m.Transform).ToArray();
        }

        private Matrix3D ToGlobal()
        {
            var z = Normal;
            var x = Vector3D.CrossProduct(Math.Abs(z.X) < 0.9 ? Vector3D.UnitX : Vector3D.UnitY, z).Normalized();
            var y = Vector3D.CrossProduct(z, x);
            return new Matrix3D(x.X, y.X, z.X, x.Y, y.Y, z.Y, x.Z, y.Z, z.Z, Position.X, Position.Y, Position.Z);
        }
    }

    /// <summary>A plane given by an origin point and a normal.</summary>
    public struct OrientedPlane
    {
        public OrientedPlane(Point3D origin, Vector3D normal)
        {
            Origin = origin;
            Normal = normal;
        }

        public Point3D Origin { get; }

        public Vector3D Normal { get; }

        public static implicit operator Plane(OrientedPlane p) => new Plane(p.Origin, p.Normal);
    }
}
