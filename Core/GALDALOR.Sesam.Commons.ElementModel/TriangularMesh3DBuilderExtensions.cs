/*
 * Adds an AddBeam extension to TriangularMesh3DBuilder, taking beam points, local z vectors,
 * section outline and end-cap indices, and flags for sharing side and cap vertices.
 */
using System;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.Geometry.Evaluation;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public static class TriangularMesh3DBuilderExtensions
    {
        public static void AddBeam(this TriangularMesh3DBuilder builder, Point3D[] elementPoints, Vector3D[] localZ, Point[] sectionPoints, Int32[] outline, Int32[] endCapTriangles, Boolean shareSideVertices, Boolean shareCapVertices)
        {
        }
    }
}
