/*
 * Represents a section known only by its area. Its geometry is a single square mesh of side √Area,
 * so the mesh area equals Area, and scaling multiplies the area by the square of the length
 * factor.
 */
using OBBEBEX.One.Geometry;
using System;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class GeneralSection : BeamSection
    {
        #region private

        private double area;

        #endregion

        public double Area
        {
            get => area;
            set => area = value;
        }

        public override string TypeName => "General";

        public override BeamSectionGeometry GetGeometry(BeamMeshOptions options)
        {
            var numberOfElements = (int)options.NumberOfElements;

            // An area of 16 gives a 4 × 4 square. A negative area gives NaN sides, because
            // Math.Sqrt returns NaN.
            var domain = new Mesh(new Point(), new Point(0.0, Math.Sqrt(Area), Math.Sqrt(Area)), new int[] { 1, numberOfElements });

            // Create beam section
            var beamSectionGeometry = new BeamSectionGeometry();
            beamSectionGeometry.Meshes.Add(domain);

            return beamSectionGeometry;
        }

        public override void Scale(double lengthScaleFactor, double densityScaleFactor)
        {
            // A length factor of 3 multiplies the area by 9.
            this.area *= lengthScaleFactor * lengthScaleFactor;
        }

        public override double GetOutlineArea()
        {
            return area;
        }
    }
}
