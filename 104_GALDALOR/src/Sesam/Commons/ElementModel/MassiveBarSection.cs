/*
 * Describes a solid bar section whose top and bottom widths may differ. GetGeometry meshes it as
 * one rectangle with the full height and the narrower width, while GetOutlineArea returns the
 * trapezoid area from both widths, so the two can disagree. The integration-point counts can be
 * set only from within the same assembly.
 */
using OBBEBEX.One.Geometry;
using System;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class MassiveBarSection : BeamSection
    {
        #region private

        private double height;

        private int numberOfIntegrationPointsY;

        private int numberOfIntegrationPointsZ;

        private double widthBottom;

        private double widthTop;

        #endregion //private

        public double Height
        {
            get => height;
            set => height = value;
        }

        public int NumberOfIntegrationPointsY
        {
            get => numberOfIntegrationPointsY;
            internal set => numberOfIntegrationPointsY = value;
        }

        public int NumberOfIntegrationPointsZ
        {
            get => numberOfIntegrationPointsZ;
            internal set => numberOfIntegrationPointsZ = value;
        }

        public override string TypeName => "MassiveBar";

        public double WidthBottom
        {
            get => widthBottom;
            set => widthBottom = value;
        }

        public double WidthTop
        {
            get => widthTop;
            set => widthTop = value;
        }

        public override BeamSectionGeometry GetGeometry(BeamMeshOptions options)
        {
            int numberOfElements = (int)options.NumberOfElements;

            // Create Size
            Point size = new Point(0, height, Math.Min(widthTop, widthBottom));
            // Example: top 10, bottom 20 and height 30 give a 30 × 10 mesh with area 300 but an
            // outline area of 450. Unlike the other sections, no section reference is passed to
            // Mesh.
            Mesh domain = new Mesh(new Point(), size, new int[] { 1, numberOfElements }, numberOfIntegrationPointsY,numberOfIntegrationPointsZ);

            // Create beam section
            BeamSectionGeometry beamSectionGeometry = new BeamSectionGeometry();
            beamSectionGeometry.Meshes.Add(domain);

            return beamSectionGeometry;
        }

        /// <summary>
        /// The integration-point counts and densityScaleFactor are left unchanged.
        /// </summary>
        public override void Scale(double lengthScaleFactor, double densityScaleFactor)
        {
            this.widthBottom *= lengthScaleFactor;
            this.widthTop *= lengthScaleFactor;
            this.height *= lengthScaleFactor;
        }

        /// <summary>
        /// The trapezoid formula; equal widths reduce it to width times height.
        /// </summary>
        public override double GetOutlineArea() => (widthTop + widthBottom) * 0.5 * height;
    }
}
