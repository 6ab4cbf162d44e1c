/*
 * Declares two TransformModel overloads, one over raw streams and one over SIF readers and
 * writers, each taking a source element type, a Matrix3D and an optional destination type
 * defaulting to 0, plus a private helper that maps a SifCard to a Matrix3D.
 */
using System.IO;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.IO;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public static class SuperElementModelHelper
    {
        public static void TransformModel(Stream source, int sourceElementType, Matrix3D transform,
            Stream destination, int destinationElementType = 0)
        { }

        public static void TransformModel(SifReader reader, int sourceElementType, Matrix3D transform,
            SifWriter writer, int destinationElementType = 0)
        { }

        private static Matrix3D CreateTransform(SifCard c)
        { return null; }
    }
}
