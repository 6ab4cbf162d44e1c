// Where a ray meets a plane; used by the visualization's measurement (a screen ray meets the plane facing
// the camera).
namespace OBBEBEX.One.Geometry
{
    public static class Ray3DExtensions
    {
        /// <summary>Where the ray's line meets the plane; Undefined when it runs parallel to it.</summary>
        public static Point3D GetIntersection(this Ray3D ray, Plane plane)
        {
            var denominator = Vector3D.DotProduct(plane.Normal, ray.Direction);
            if (Math.Abs(denominator) < 1e-12)
            {
                return Point3D.Undefined;
            }

            var t = Vector3D.DotProduct(plane.Normal, plane.Position - ray.Origin) / denominator;
            return ray.Origin + t * ray.Direction;
        }
    }
}
