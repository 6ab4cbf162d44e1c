/*
 * Describes a channel cross-section by its web and flange dimensions and turns it into three
 * rectangular meshes for a BeamSectionGeometry: the web, the lower flange and the upper flange.
 * GetGeometry places every mesh relative to one origin from GetOrigin. The web height is the outer
 * height minus both flanges, and the web's thickness direction is flipped by WebOrientation. Scale
 * multiplies the four length fields in place, and GetOutlineArea builds a closed polygon and
 * returns its area. The properties wrap the fields without validation, so the geometry reflects
 * whatever values were last set.
 */
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class ChannelSection : BeamSection
    {
        #region Private

        private double webThickness;

        private double flangeThickness;

        private double flangeWidth;

        private double height;

        /// <summary>
        /// The Y and Z counts go unchanged into every Mesh built in GetGeometry, as the same pair
        /// for the web and both flanges.
        /// </summary>
        private int numberOfIntegrationPointsY;

        private int numberOfIntegrationPointsZ;

        /// <summary>
        /// Sets the sign of the web's z extent in GetGeometry and the x side of the outline
        /// polygon. Any value other than WebOut takes the negative side.
        /// </summary>
        private WebOrientation webOrientation;

        #endregion

        /// <summary>
        /// Normal flange thickness.
        /// </summary>
        /// <value></value>
        public double FlangeThickness
        {
            get { return flangeThickness; }
            set { flangeThickness = value; }
        }

        /// <summary>
        /// Normal flange width.
        /// </summary>
        /// <value></value>
        public double FlangeWidth
        {
            get { return flangeWidth; }
            set { flangeWidth = value; }
        }

        /// <summary>
        /// Outer height.
        /// </summary>
        /// <value></value>
        public double Height
        {
            get { return height; }
            set { height = value; }
        }


        /// <summary>
        /// Number of integration points for the omega parameter in the lateral direction.
        /// </summary>
        /// <value></value>
        public int NumberOfIntegrationPointsY
        {
            get { return numberOfIntegrationPointsY; }
            set { numberOfIntegrationPointsY = value; }
        }

        /// <summary>
        /// Number of integration points for the omega parameter in the vertical direction.
        /// </summary>
        /// <value></value>
        public int NumberOfIntegrationPointsZ
        {
            get { return numberOfIntegrationPointsZ; }
            set { numberOfIntegrationPointsZ = value; }
        }

        public override string TypeName => "ChannelS";

        public WebOrientation WebOrientation
        {
            get => webOrientation;
            set => webOrientation = value;
        }

        /// <summary>
        /// Normal web thickness.
        /// </summary>
        /// <value></value>
        public double WebThickness
        {
            get { return webThickness; }
            set { webThickness = value; }
        }

        public override BeamSectionGeometry GetGeometry(BeamMeshOptions options)
        {
            // Set origin
            var origin = GetOrigin();
            // The count becomes the second entry of every mesh's subdivision array, after 1.
            var numberOfElements = (int)options.NumberOfElements;

            // Web
            var webHeight = EffectiveWebHeight;
            // Only the web's z extent carries the orientation sign. The flange size below is
            // always positive in z.
            var webSize = new Point(0, webHeight, webOrientation == WebOrientation.WebOut ? webThickness : -webThickness);
            var webMesh = new Mesh(origin, webSize, new int[] { 1, numberOfElements }, numberOfIntegrationPointsY, numberOfIntegrationPointsZ, this);

            // Lower flange
            var flangeSize = new Point(0, flangeThickness, flangeWidth);
            var lowerFlangeOrigin = origin.Copy();
            // Each flange sits half a web height plus half a flange thickness from the web centre.
            // Example: height 100, flange thickness 10 and web thickness 5 give web height 80 and
            // origin (2.5, 50), so the lower flange lands at y 95 and the upper flange at y 5.
            lowerFlangeOrigin.y += 0.5 * (webHeight + flangeThickness);
            var lowerFlangeMesh = new Mesh(lowerFlangeOrigin, flangeSize, new int[] { 1, numberOfElements }, numberOfIntegrationPointsY, numberOfIntegrationPointsZ, this);

            // Upper flange
            var upperFlangeOrigin = origin.Copy();
            upperFlangeOrigin.y -= 0.5 * (webHeight + flangeThickness);
            var upperFlangeMesh = new Mesh(upperFlangeOrigin, flangeSize, new int[] { 1, numberOfElements }, numberOfIntegrationPointsY, numberOfIntegrationPointsZ, this);

            // Create beam section
            var beamSection = new BeamSectionGeometry();
            // The result holds the meshes in the order web, lower flange, upper flange.
            beamSection.Meshes.Add(webMesh);
            beamSection.Meshes.Add(lowerFlangeMesh);
            beamSection.Meshes.Add(upperFlangeMesh);

            return beamSection;
        }

        /// <summary>
        /// Only the four lengths change; the integration-point counts and orientation stay as they
        /// are. densityScaleFactor plays no part because no density is stored here. A factor of 2
        /// doubles each dimension and quadruples both area helpers.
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
            // Seven points, with the last repeating the first, close the outline. WebOut puts it
            // on positive x; any other orientation gives x1 and x2 the negated flange and web
            // widths.
            x[1] = webOrientation == WebOrientation.WebOut ? webThickness : -flangeWidth;
            x[2] = webOrientation == WebOrientation.WebOut ? flangeWidth : -webThickness;
            x[3] = x[2];
            x[4] = x[1];
            x[5] = x[0];
            x[6] = x[0];

            y[0] = flangeThickness;
            y[1] = flangeThickness;
            y[2] = flangeThickness;
            y[3] = -flangeThickness;
            y[4] = -flangeThickness;
            y[5] = -flangeThickness;
            y[6] = flangeThickness;

            // Create the polygon
            var polygon = new Polygon2D(x, y);

            // Return the area
            return polygon.Area;
        }

        #region private helpers

        /// <summary>
        /// Clear height between the flanges, for example 100 − 2·10 = 80. It turns negative when
        /// two flange thicknesses exceed the height, and GetGeometry passes that on as a negative
        /// mesh size.
        /// </summary>
        private double EffectiveWebHeight => height - (2.0 * flangeThickness);

        /// <summary>
        /// Get area of web.
        /// </summary>
        /// <value>Web area [unit:m2].</value>
        protected double WebArea
        {
            // The same product as EffectiveWebHeight times webThickness, written out in full.
            get { return (height - (2.0 * flangeThickness)) * webThickness; }
        }

        /// <summary>
        /// Get area of flanges.
        /// </summary>
        /// <value>Flange area [unit:m2].</value>
        protected double FlangeArea
        {
            // Counts both flanges, hence the factor 2.
            get { return (flangeThickness * flangeWidth) * 2; }
        }

        /// <summary>
        /// Centres the web mesh at half the web thickness in x and half the outer height in y,
        /// starting from a default Point.
        /// </summary>
        private Point GetOrigin()
        {
            var origin = new Point();
            origin.x += 0.5 * webThickness;
            origin.y += 0.5 * height;

            return origin;
        }

        #endregion
    }
}
