/*
 * Applies a geometric transform to a Position3D by expressing its coordinates in metres,
 * transforming the plain point, and wrapping the result back as a Position3D in metres.
 */
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.Quantities;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public static class Matrix3DExtensions
{
    public static Position3D Transform(this Matrix3D transform, Position3D p)
    {
        Length lengthUnit = Length.Metre;
        var pointToTransform = new Point3D(p.X.ConvertTo(lengthUnit), p.Y.ConvertTo(lengthUnit), p.Z.ConvertTo(lengthUnit));
        var transformedPoint = transform.Transform(pointToTransform);

        return new Position3D(transformedPoint.X, transformedPoint.Y, transformedPoint.Z, lengthUnit);
    }
}
