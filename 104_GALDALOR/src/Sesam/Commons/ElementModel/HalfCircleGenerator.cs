using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.Geometry.Evaluation;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Produces two sets of three-point sections over a half circle. The outer set joins inner
    /// radius, outer radius and center; the inner set is triples of points on the inner radius.
    /// </summary>
    public class HalfCircleGenerator
    {
        /// <summary>
        /// Gets proposed mesh sections from last execute.
        /// </summary>
        public List<List<Point3D>> OuterSections
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// Gets proposed mesh sections from last execute.
        /// </summary>
        public List<List<Point3D>> InnerSections
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HalfCircleGenerator()
        {
            OuterSections = new List<List<Point3D>>();
            InnerSections = new List<List<Point3D>>();
        }

        /// <summary>
        /// Generates the half circle sections.
        /// </summary>
        /// <param name="center">center of circle</param>
        /// <param name="nx">X-axis of plane where circle lies</param>
        /// <param name="ny">Y-axis of plane where circle lies</param>
        /// <param name="radius">radius of circle</param>
        /// <param name="numberOfCurves">number of curves into which the circle is divided</param>
        /// <param name="innerRadiusFraction">fraction of radius for the inner part</param>
        /// <param name="invertNormal">should be inverted</param>
        /// <returns>Error message or null if all went well.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Execute(Point3D center, Vector3D nx, Vector3D ny, double radius, int numberOfCurves,
            double innerRadiusFraction = 0.75, bool invertNormal = false)
        {
            if (numberOfCurves == 1)
            {
                return "Number of curves must be at least 2.";
            }

            // innerRadiusFraction 0.75 on radius 4 gives an inner radius of 3.
            double innerRadius = radius * innerRadiusFraction;
            OuterSections = GenerateOuterCirclePatches(center, nx, ny, radius, innerRadius, numberOfCurves, invertNormal);
            InnerSections = GenerateInnerCirclePatches(center, nx, ny, innerRadius, numberOfCurves, invertNormal);
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<List<Point3D>> GenerateOuterCirclePatches(Point3D center, Vector3D nx, Vector3D ny, double radius, 
            double innerRadius, int numberOfCurves, bool invertNormal)
        {
            var sections = new List<List<Point3D>>();

            for (int i = 0; i < numberOfCurves; ++i)
            {
                var section = new List<Point3D>();
                // Angles run from 0 to ∓π in numberOfCurves steps. numberOfCurves must be at least
                // 2, or the divisor is zero.
                var point = CalculateCirclePoint(center, nx, ny, radius, (invertNormal ? Math.PI : -Math.PI) * (double)i / (double)(numberOfCurves - 1));
                var innerPoint =
                    CalculateCirclePoint(center, nx, ny, innerRadius, (invertNormal ? Math.PI : -Math.PI) * (double)i / (double)(numberOfCurves - 1)); ;
                section.Add(innerPoint);
                section.Add(point);
                section.Add(center);
                sections.Add(section);
            }

            return sections;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<List<Point3D>> GenerateInnerCirclePatches(Point3D center, Vector3D nx, Vector3D ny, double innerRadius,
            int numberOfCurves, bool invertNormal)
        {
            var sections = new List<List<Point3D>>();

            List<Point3D> points = new List<Point3D>();
            // The step is π/(3n-1), so the 3n points run from 0 to π like the outer sections.
            // Each triple then spans two consecutive steps.
            for (int i = 0; i < 3*numberOfCurves; ++i)
            {
                var innerPoint =
                    CalculateCirclePoint(center, nx, ny, innerRadius, (invertNormal ? Math.PI : -Math.PI) * (double) i / (double) (3 * numberOfCurves - 1)); 
                points.Add(innerPoint);
            }

            for (int i = 0; i < numberOfCurves; ++i)
            {
                var section = new List<Point3D>();
                section.Add(points[3 * i]);
                section.Add(points[3*i+1]);
                section.Add(points[3 * i + 2]);
                sections.Add(section);
            }
            return sections;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Point3D CalculateCirclePoint(Point3D center, Vector3D nx, Vector3D ny, double radius, double angleRadians)
        {
            // nx and ny are expected to be orthonormal; otherwise the curve is an ellipse.
            return center + (nx * (radius * Math.Cos(angleRadians))) + (ny * (radius * Math.Sin(angleRadians)));
        }
    }
}
