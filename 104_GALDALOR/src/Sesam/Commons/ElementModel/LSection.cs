/*
 * Describes an L-shaped section with one web and one flange and builds two rectangular meshes from
 * it. GetGeometry places the full-height web at an origin centred on it and puts the flange just
 * past one end, with the flange's width direction signed by WebOrientation. GetOutlineArea traces
 * the L outline as a closed seven-point polygon and returns its area. Scale multiplies the four
 * lengths in place.
 */
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class LSection : BeamSection
    {
        private double flangeThickness;

        private double flangeWidth;

        private double height;

        private int numberOfIntegrationPointsY;

        private int numberOfIntegrationPointsZ;

        /// <summary>
        /// WebOut gives a positive flange width in GetGeometry and positive x in the outline; any
        /// other value mirrors both.
        /// </summary>
        private WebOrientation webOrientation;

        private double webThickness;

        /// <summary>
        /// Normal flange thickness.
        /// </summary>
        public double FlangeThickness
        {
            get { return flangeThickness; }
            set { flangeThickness = value; }
        }

        /// <summary>
        /// Normal flange width.
        /// </summary>
        public double FlangeWidth
        {
            get { return flangeWidth; }
            set { flangeWidth = value; }
        }

        /// <summary>
        /// Outer height.
        /// </summary>
        public double Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Number of integration points for the omega parameter in the lateral direction.
        /// </summary>
        public int NumberOfIntegrationPointsY
        {
            get { return numberOfIntegrationPointsY; }
            set { numberOfIntegrationPointsY = value; }
        }

        /// <summary>
        /// Number of integration points for the omega parameter in the vertical direction.
        /// </summary>
        public int NumberOfIntegrationPointsZ
        {
            get { return numberOfIntegrationPointsZ; }
            set { numberOfIntegrationPointsZ = value; }
        }

        public override string TypeName => "LSection";

        public WebOrientation WebOrientation
        {
            get => webOrientation;
            set => webOrientation = value;
        }

        /// <summary>
        /// Normal web thickness.
        /// </summary>
        public double WebThickness
        {
            get { return webThickness; }
            set { webThickness = value; }
        }

        public override BeamSectionGeometry GetGeometry(BeamMeshOptions options)
        {
            var numberOfElements = (int)options.NumberOfElements;

            // Set origin
            Point origin = GetOrigin();

            // Web
            Point webSize = new Point(0, height, webThickness);
            // The web mesh uses the full height, not EffectiveWebHeight, and its z extent is not
            // signed by orientation.
            Mesh webMesh = new Mesh(origin, webSize, new int[] { 1, numberOfElements }, numberOfIntegrationPointsY, numberOfIntegrationPointsZ, this);

            // Flange
            Point flangeSize = new Point(0, flangeThickness, (webOrientation == WebOrientation.WebOut ? flangeWidth : -flangeWidth));
            Point flangeOrigin = origin.Copy();
            // Moves the flange centre to −flangeThickness/2, just below the web's lower edge at y
            // = 0. For example, height 100 and thickness 10 give origin y 50 and flange y −5.
            flangeOrigin.y -= 0.5 * height + 0.5 * flangeThickness;
            Mesh flangeMesh = new Mesh(flangeOrigin, flangeSize, new int[] { 1, numberOfElements }, numberOfIntegrationPointsY, numberOfIntegrationPointsZ, this);

            // Create beam section
            BeamSectionGeometry beamSection = new BeamSectionGeometry();
            beamSection.Meshes.Add(webMesh);
            beamSection.Meshes.Add(flangeMesh);

            return beamSection;
        }

        /// <summary>
        /// The integration-point counts and densityScaleFactor stay unchanged.
        /// </summary>
        public override void Scale(double lengthScaleFactor, double densityScaleFactor)
        {
            this.webThickness *= lengthScaleFactor;
            this.flangeThickness *= lengthScaleFactor;
            this.flangeWidth *= lengthScaleFactor;
            this.height *= lengthScaleFactor;
        }

        public override double GetOutlineArea()
        {
            // Store the points to create the polygon
            double[] x = new double[7];
            double[] y = new double[7];

            // Set the points
            x[0] = 0;
            // The points run up the web, step out along the flange and back, and close with point
            // 6 equal to point 0.
            x[1] = webOrientation == WebOrientation.WebOut ? webThickness : -webThickness;
            x[2] = x[1];
            x[3] = webOrientation == WebOrientation.WebOut ? flangeWidth : -flangeWidth;
            x[4] = x[3];
            x[5] = x[0];
            x[6] = x[0];

            y[0] = flangeThickness;
            y[1] = flangeThickness;
            // The outline spans y from flangeThickness down to flangeThickness − height, and the
            // last flangeThickness of that span is the flange. Example: height 100, thickness 10,
            // web 5 and flange 50 give a web leg of 5·90 = 450 plus a flange of 50·10 = 500, so
            // 950 in all.
            y[2] = 2.0 * flangeThickness - height;
            y[3] = 2.0 * flangeThickness - height;
            y[4] = flangeThickness - height;
            y[5] = flangeThickness - height;
            y[6] = flangeThickness;

            // Create the polygon
            var polygon = new Polygon2D(x, y);

            // Return the area
            return polygon.Area;
        }

        #region private helpers

        /// <summary>
        /// The height minus two flange thicknesses, for example 100 − 20 = 80.
        /// </summary>
        private double EffectiveWebHeight => height - (2.0 * flangeThickness);

        /// <summary>
        /// Gets the area of the flange.
        /// </summary>
        /// <value>Flange area [m2].</value>
        private double AreaFlange => (flangeThickness * flangeWidth) * 2;

        /// <summary>
        /// Gets the area of the web.
        /// </summary>
        /// <value>Web area [m2].</value>
        public double AreaWeb => (height - (2.0 * flangeThickness)) * webThickness;

        /// <summary>
        /// The centre of the web mesh: half the web thickness in x and half the height in y.
        /// </summary>
        private Point GetOrigin()
        {
            Point origin = new Point();
            origin.x += 0.5 * webThickness;
            origin.y = 0.5 * height;

            return origin;
        }

        #endregion //private helpers
    }
}
