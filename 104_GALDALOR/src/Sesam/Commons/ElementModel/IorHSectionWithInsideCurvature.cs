using OBBEBEX.One.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class IorHSectionWithInsideCurvature : IorHSection
    {
        private double curvatureRadiusTop;
        private double curvatureRadiusBottom;

        public override string TypeName => "IorHI";

        public double CurvatureRadiusTop
        {
            get => curvatureRadiusTop;
            set => curvatureRadiusTop = value;
        }

        public double CurvatureRadiusBottom
        {
            get => curvatureRadiusBottom;
            set => curvatureRadiusBottom = value;
        }

        public override BeamSectionGeometry GetGeometry(BeamMeshOptions options)
        {
            // Put in origin
            Point origin = new Point();
            // Gives the same origin as the base class's private GetOrigin, repeated here because
            // that helper is not accessible.
            origin.y = -0.5 * (EffectiveWebHeight + BottomFlangeThickness);
            int numberOfElements = (int)options.NumberOfElements;

            #region base components (without curvature)

            // Top flange
            Point topFlangeSize = new Point(0, TopFlangeThickness, TopFlangeWidth);
            // Radius divided by flange thickness, truncated to an integer. A radius of 12 over a
            // thickness of 10 gives 1, and any radius below the thickness gives 0.
            int curvatureHeightTop = (int)(CurvatureRadiusTop / TopFlangeThickness);
            Point topFlangeOrigin = origin.Copy();
            topFlangeOrigin.y -= 0.5 * (EffectiveWebHeight + TopFlangeThickness);
            Mesh topFlangeMesh = new Mesh(topFlangeOrigin, topFlangeSize, new int[] { 1, numberOfElements }, NumberOfIntegrationPointsBeam, NumberOfIntegrationPointsTop, curvatureHeightTop, this);

            // Bottom flange
            Point bottomFlangeSize = new Point(0, BottomFlangeThickness, BottomFlangeWidth);
            int curvatureHeightBottom = (int)(CurvatureRadiusBottom / BottomFlangeThickness);
            Point bottomFlangeOrigin = origin.Copy();
            bottomFlangeOrigin.y += 0.5 * (EffectiveWebHeight + BottomFlangeThickness);
            Mesh bottomFlangeMesh = new Mesh(bottomFlangeOrigin, bottomFlangeSize, new int[] { 1, numberOfElements }, NumberOfIntegrationPointsBeam, NumberOfIntegrationPointsBottom, curvatureHeightBottom, this);

            // Web
            var webHeight = EffectiveWebHeight - CurvatureRadiusTop - CurvatureRadiusBottom;
            // The web shrinks by both radii, so an effective height of 180 with radii 5 and 5
            // gives 170. The flange positions still use the full effective height.
            Point webSize = new Point(0, webHeight, WebThickness);
            Mesh webMesh = new Mesh(origin, webSize, new int[] { 1, numberOfElements }, NumberOfIntegrationPointsBeam, NumberOfIntegrationPointsBeam, this);

            #endregion //base components (without curvature)

            // Create mesh
            BeamSectionGeometry beamSection = new BeamSectionGeometry();
            beamSection.Meshes.Add(topFlangeMesh);
            beamSection.Meshes.Add(bottomFlangeMesh);
            beamSection.Meshes.Add(webMesh);

            #region curvature

            // Both fillet meshes take the web thickness as their z extent, with no orientation
            // sign.
            var curvatureSizeTop = new Point(0.0, CurvatureRadiusTop, this.WebThickness);
            var curvatureSizeBottom = new Point(0.0, CurvatureRadiusBottom, this.WebThickness);
            var curvatureOriginCorrectionTop = GetOriginCorrection();
            // The bottom correction uses the bottom dimensions and is mirrored to the bottom
            // corner.
            var curvatureOriginCorrectionBottom = GetOriginCorrectionBottom().Mirror(1);

            // First throws InvalidOperationException if no outline definition has this name, so
            // the section must provide one before GetGeometry runs.
            var outline = this.OutlineDefinitions.First(definition => definition.Name == "DefaultCSCQuarterCircle");

            // A scratch list reused by AddCurvatureOutline; the dictionary stores a separate copy
            // for each z index.
            var outlineList = new List<int>();
            var curvatureOutlineDict = new Dictionary<int, List<int>>();
            int zIndexTop = 1;
            int zIndexBottom = 2;

            // Both calls must run before the meshes read curvatureOutlineDict, otherwise the
            // indexer throws KeyNotFoundException.
            AddCurvatureOutline(zIndexTop);
            AddCurvatureOutline(zIndexBottom);

            // Each key is the negated z index, matching the first and last entry of the
            // corresponding outline list.
            var originCorrectionsTop = new Dictionary<int, Point>
            {
                { -zIndexTop, curvatureOriginCorrectionTop }
            };
            var curvatureMeshTop = new Mesh(origin, curvatureSizeTop, new int[] { 1, numberOfElements }, NumberOfIntegrationPointsBeam, NumberOfIntegrationPointsTop, new Shape3DFromOutline(outline, curvatureOutlineDict[zIndexTop], RadialDirection.Z, true), null, originCorrectionsTop);

            var originCorrectionsBottom = new Dictionary<int, Point>
            {
                { -zIndexBottom, curvatureOriginCorrectionBottom }
            };
            var curvatureMeshBottom = new Mesh(origin, curvatureSizeBottom, new int[] { 1, numberOfElements }, NumberOfIntegrationPointsBeam, NumberOfIntegrationPointsBottom, new Shape3DFromOutline(outline, curvatureOutlineDict[zIndexBottom], RadialDirection.Z, true), null, originCorrectionsBottom);

            // The fillet meshes follow the three rectangles, so the result holds five meshes: top
            // flange, bottom flange, web, top fillet and bottom fillet.
            beamSection.Meshes.Add(curvatureMeshTop);
            beamSection.Meshes.Add(curvatureMeshBottom);

            #endregion //curvature

            return beamSection;

            // Clears the shared list and writes −zIndex, −3, −5, −6, −zIndex so the loop closes.
            // It stores a copy so that the second call cannot overwrite the first entry.
            void AddCurvatureOutline(int zIndex)
            {
                outlineList.Clear();
                outlineList.Add(-zIndex);
                outlineList.Add(-3);
                outlineList.Add(-5);
                outlineList.Add(-6);
                outlineList.Add(-zIndex);
                curvatureOutlineDict[zIndex] = new List<int>(outlineList);
            }
        }

        public override void Scale(double lengthScaleFactor, double densityScaleFactor)
        {
            // The radii scale with the other lengths. The order relative to base.Scale does not
            // matter because the fields are separate.
            this.curvatureRadiusTop *= lengthScaleFactor;
            this.curvatureRadiusBottom *= lengthScaleFactor;
            base.Scale(lengthScaleFactor, densityScaleFactor);
        }

        public override double GetOutlineArea()
        {
            // base.GetOutlineArea uses the base class's private area helpers, not the reduced ones
            // declared here. The flanges and web therefore count at full size before the fillets
            // are added.
            return base.GetOutlineArea() + this.CurvatureArea;
        }

        #region private helpers

        private double CurvatureArea
        {
            get
            {
                // Each corner adds r² − πr²/4, so a radius of 5 gives about 5.365.
                var areaCurvatureTop = (CurvatureRadiusTop * CurvatureRadiusTop) - (0.25 * Math.PI * (CurvatureRadiusTop * CurvatureRadiusTop));
                var areaCurvatureBottom = (CurvatureRadiusBottom * CurvatureRadiusBottom) - (0.25 * Math.PI * (CurvatureRadiusBottom * CurvatureRadiusBottom));
                return areaCurvatureTop + areaCurvatureBottom;
            }
        }

        /// <summary>
        /// The flange width minus both fillet radii. For example, 100 − 2·5 = 90, times a thickness
        /// of 10, gives 900.
        /// </summary>
        private double AreaTop => (TopFlangeWidth - 2 * CurvatureRadiusTop) * TopFlangeThickness;

        private double AreaBottom => (BottomFlangeWidth - 2 * CurvatureRadiusBottom) * BottomFlangeThickness;

        private double AreaWeb => WebThickness * (EffectiveWebHeight - CurvatureRadiusTop - CurvatureRadiusBottom);

        /// <summary>
        /// Gets the origin correction without hardcoded centroid values.
        /// </summary>
        /// <remarks>
        /// The formula takes the centroid value into account to make the origin-correction more robust.
        /// The values are for the default extrude direction "Z".
        /// </remarks>
        /// <returns>the origin correction in mesh y direction (RadialDirection.Z)</returns>
        private Point GetOriginCorrection()
        {
            var asfFlange = this.AreaTop;
            var asfWeb = this.AreaWeb;
            var yf1 = 0.5 * this.TopFlangeThickness;
            var yw2 = 0.5 * this.TopFlangeThickness + 0.5 * (this.EffectiveWebHeight);
            // An area-weighted mean of the positions yf1 and yw2; a zero total area makes it NaN.
            // Example: width 100, flanges 10, radii 5, web 6 and height 200 give AreaTop 900,
            // AreaWeb 1020, yf1 5, yw2 95 and yfWeb 52.8125.
            var yfWeb = (asfFlange * yf1 + asfWeb * yw2) / (asfFlange + asfWeb);
            // Continuing the example: 90 − 52.8125 + 5 = 42.1875. Dividing by the float literal 2f
            // still yields a double.
            var originCorrectionY = this.EffectiveWebHeight / 2f - yfWeb + this.CurvatureRadiusTop;

            var webThickness2 = this.WebThickness / 2.0;
            // In the same example, 100/2 − 5 − 3 = 42.
            var originCorrectionX = this.TopFlangeWidth / 2 - this.CurvatureRadiusTop - webThickness2;

            return new Point(originCorrectionX, originCorrectionY, 0.0);
        }

        /// <summary>
        /// Follows the same steps with the bottom flange's width, thickness and radius. The web
        /// term still uses the web area reduced by both radii.
        /// </summary>
        private Point GetOriginCorrectionBottom()
        {
            var asfFlange = this.AreaBottom;
            var asfWeb = this.AreaWeb;
            var yf1 = 0.5 * this.BottomFlangeThickness;
            var yw2 = 0.5 * this.BottomFlangeThickness + 0.5 * (this.EffectiveWebHeight);
            var yfWeb = (asfFlange * yf1 + asfWeb * yw2) / (asfFlange + asfWeb);
            var originCorrectionY = this.EffectiveWebHeight / 2f - yfWeb + this.CurvatureRadiusBottom;
            var originCorrectionX = this.BottomFlangeWidth / 2 - this.CurvatureRadiusBottom - this.WebThickness / 2.0;

            return new Point(originCorrectionX, originCorrectionY, 0.0);
        }

        #endregion
    }
}
