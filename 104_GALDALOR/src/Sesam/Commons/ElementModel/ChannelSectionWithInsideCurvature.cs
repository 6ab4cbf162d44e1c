/*
 * Extends the channel section with an inside fillet radius. The web is shortened by the radius, a
 * fourth mesh built from an outline shape is added for the curved region, and the outline area
 * gains the fillet contribution. The origin is computed inline in the same way as the base class's
 * private helper, because that helper is not reachable from here.
 */
using OBBEBEX.One.Geometry;
using System;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class ChannelSectionWithInsideCurvature : ChannelSection
    {
        private double curvatureRadius;

        public double CurvatureRadius
        {
            get { return curvatureRadius; }
            set { curvatureRadius = value; }
        }

        public override string TypeName => "ChannelI";

        public override BeamSectionGeometry GetGeometry(BeamMeshOptions options)
        {
            var numberOfElements = (int)options.NumberOfElements;

            // Set origin
            var origin = new Point();
            origin.x += 0.5 * WebThickness;
            origin.y += 0.5 * Height;

            // Web
            var webHeight = Height - (2.0 * FlangeThickness) - CurvatureRadius;
            // The web loses two flange thicknesses and one radius. Example: height 100, flange
            // thickness 10 and radius 6 give 74. The flanges then sit at y = 50 ± 42, that is 92
            // and 8, each drawn half a radius closer to the centre.
            var webSize = new Point(0, webHeight, WebOrientation == WebOrientation.WebOut ? WebThickness : -WebThickness);
            var webMesh = new Mesh(origin, webSize, new int[] { 1, numberOfElements }, NumberOfIntegrationPointsY, NumberOfIntegrationPointsZ, this);

            // Lower flange
            var lowerFlangeSize = new Point(0, FlangeThickness, FlangeWidth);
            var lowerFlangeOrigin = origin.Copy();
            lowerFlangeOrigin.y += 0.5 * (webHeight + FlangeThickness);
            var lowerFlangeMesh = new Mesh(lowerFlangeOrigin, lowerFlangeSize, new int[] { 1, numberOfElements }, NumberOfIntegrationPointsY, NumberOfIntegrationPointsZ, this);

            // Upper flange
            var upperFlangeOrigin = origin.Copy();
            upperFlangeOrigin.y -= 0.5 * (webHeight + FlangeThickness);
            var upperFlangeMesh = new Mesh(upperFlangeOrigin, lowerFlangeSize, new int[] { 1, numberOfElements }, NumberOfIntegrationPointsY, NumberOfIntegrationPointsZ, this);

            // Curvature
            var originCorrection = this.GetOriginCorrection();
            // The index list closes on itself by repeating -1 first and last, and the same -1 keys
            // the origin-correction dictionary below.
            var curvatureOutlinePoints = new int[]
            {
               -1,
               -3,
               -5,
               -6,
               -1
            };
            var curvatureOriginCorrection = new Dictionary<int, Point>
            {
                { -1, originCorrection }
            };
            var curvatureSize = new Point(0.0, this.CurvatureRadius, WebOrientation == WebOrientation.WebOut ? WebThickness : -WebThickness);
            // Unlike the rectangular meshes, this one receives a Shape3DFromOutline built from
            // this section, plus the correction dictionary. It shares the web's origin and its
            // orientation-signed z extent.
            var curvatureMesh = new Mesh(origin, curvatureSize, new int[] { 1, numberOfElements }, NumberOfIntegrationPointsY, NumberOfIntegrationPointsZ, new Shape3DFromOutline(this, curvatureOutlinePoints, RadialDirection.Z, true), null, curvatureOriginCorrection);


            // Create beam section
            var beamSection = new BeamSectionGeometry();
            beamSection.Meshes.Add(webMesh);
            beamSection.Meshes.Add(lowerFlangeMesh);
            beamSection.Meshes.Add(upperFlangeMesh);

            beamSection.Meshes.Add(curvatureMesh);

            return beamSection;
        }

        public override void Scale(double lengthScaleFactor, double densityScaleFactor)
        {
            // The radius and the base dimensions are separate fields, so the order of these two
            // steps does not matter.
            this.curvatureRadius *= lengthScaleFactor;
            base.Scale(lengthScaleFactor, densityScaleFactor);
        }

        public override double GetOutlineArea()
        {
            return base.GetOutlineArea() + this.CurvatureArea;
        }

        #region private helpers

        private double CurvatureArea
        {
            get
            {
                // Both terms compute r² − πr²/4, the gap between a square and its quarter circle,
                // so the total is twice that. A radius of 1 gives about 0.2146 for each term and
                // 0.4292 in all.
                var curvatureInnerArea = (CurvatureRadius * CurvatureRadius) - (0.25 * Math.PI * (CurvatureRadius * CurvatureRadius));
                var curvatureOuterArea = (1.0 - 0.25 * Math.PI) * CurvatureRadius * CurvatureRadius;

                return curvatureInnerArea + curvatureOuterArea;
            }
        }

        private Point GetOriginCorrection()
        {
            var wt2 = this.WebThickness / 2.0;
            // x takes the opposite sign to the web direction, and y is the height minus one flange
            // thickness and the radius. Example: 100 − 10 − 6 = 84, with x = −2.5 for WebOut and
            // web thickness 5.
            var x = WebOrientation == WebOrientation.WebOut ? -wt2 : wt2;
            var y = this.Height - this.FlangeThickness - this.CurvatureRadius;
            var originCorrection = new Point(x, y, 0.0);

            return originCorrection;
        }

        #endregion //private 
    }
}
