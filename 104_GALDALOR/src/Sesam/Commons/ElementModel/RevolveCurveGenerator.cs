using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.Geometry.Evaluation;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class RevolveCurveGenerator
    {
        /// <summary>
        /// Gets proposed mesh sections from last execute.
        /// </summary>
        public List<List<Point3D>> Sections
        { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get; 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RevolveCurveGenerator()
        {
            Sections = new List<List<Point3D>>();
        }

        /// <summary>
        /// Executes the revolve command.
        /// </summary>
        /// <param name="inputCurve">Input curve based on which shape should be generated.</param>
        /// <param name="rotationAxisStart">start of rotation axis.</param>
        /// <param name="rotationAxisEnd">end of rotation axis.</param>
        /// <param name="rotationAngleRadians">angle for rotation.</param>
        /// <param name="numberOfCurves">number of curves to revolve.</param>
        /// <returns>Error message or null if all went well.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Execute(List<Point3D> inputCurve, Point3D rotationAxisStart, Point3D rotationAxisEnd,
            double rotationAngleRadians, int numberOfCurves)
        {
            if (numberOfCurves == 1)
            {
                return "Number of curves must be at least 2.";
            }

            var sections = new List<List<Point3D>>();
            for (var i = 0; i < numberOfCurves; ++i)
            {
                // Curves span 0 to rotationAngleRadians inclusive. numberOfCurves must be at least
                // 2, or 0/0 produces NaN transforms.
                var angleRad = i*((rotationAngleRadians)/(numberOfCurves-1));
                // The axis points from end to start and passes through rotationAxisEnd, which sets
                // the positive rotation direction.
                var transform = (Matrix3D.CreateRotation(rotationAxisStart - rotationAxisEnd, rotationAxisEnd, angleRad));
                sections.Add(inputCurve.Select(point => transform.Transform(point)).ToList());
            }

            Sections = sections;

            return null;
        }
    }
}
