using OBBEBEX.One.Geometry;
using System;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class IorHSection : BeamSection
    {
        #region private

        private double bottomFlangeThickness;

        private double bottomFlangeWidth;

        private double height;

        /// <summary>
        /// Used for the web in both directions and as the first count for both flanges.
        /// </summary>
        private int numberOfIntegrationPointsBeam;

        private int numberOfIntegrationPointsBottom;

        private int numberOfIntegrationPointsTop;

        private double topFlangeThickness;

        private double topFlangeWidth;

        private double webThickness;

        #endregion

        /// <summary>
        /// Normal flange thickness.
        /// </summary>
        /// <value></value>
        public double BottomFlangeThickness
        {
            get { return bottomFlangeThickness; }
            set { bottomFlangeThickness = value; }
        }

        /// <summary>
        /// Normal flange width.
        /// </summary>
        /// <value></value>
        public double BottomFlangeWidth
        {
            get { return bottomFlangeWidth; }
            set { bottomFlangeWidth = value; }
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
        /// Number of integration points in the longitudinal direction.
        /// </summary>
        /// <value></value>
        public int NumberOfIntegrationPointsBeam
        {
            get { return numberOfIntegrationPointsBeam; }
            set { numberOfIntegrationPointsBeam = value; }
        }

        /// <summary>
        /// Number of integration points for the bottom flange in its width direction.
        /// </summary>
        /// <value></value>
        public int NumberOfIntegrationPointsBottom
        {
            get { return numberOfIntegrationPointsBottom; }
            set { numberOfIntegrationPointsBottom = value; }
        }

        /// <summary>
        /// Number of integration points for the top flange in its width direction.
        /// </summary>
        /// <value></value>
        public int NumberOfIntegrationPointsTop
        {
            get { return numberOfIntegrationPointsTop; }
            set { numberOfIntegrationPointsTop = value; }
        }

        /// <summary>
        /// Normal flange thickness.
        /// </summary>
        /// <value></value>
        public double TopFlangeThickness
        {
            get { return topFlangeThickness; }
            set { topFlangeThickness = value; }
        }

        /// <summary>
        /// Normal flange width.
        /// </summary>
        /// <value></value>
        public double TopFlangeWidth
        {
            get { return topFlangeWidth; }
            set { topFlangeWidth = value; }
        }


        public override string TypeName => "IorH";

        /// <summary>
        /// Normal web thickness.
        /// </summary>
        /// <value></value>
        public double WebThickness
        {
            get { return webThickness; }
            set { webThickness = value; }
        }

        /// <summary>
        /// The overall width is the wider flange; for example, top 150 and bottom 200 give 200.
        /// </summary>
        public double Width => Math.Max(TopFlangeWidth, BottomFlangeWidth);

        public override BeamSectionGeometry GetGeometry(BeamMeshOptions options)
        {
            // Put in origin
            Point origin = GetOrigin();

            // The count becomes the second entry of each mesh's division array, after 1.
            int numberOfElements = (int)options.NumberOfElements;

            // Top flange
            Point topFlangeSize = new Point(0, topFlangeThickness, topFlangeWidth);
            Point topFlangeOrigin = origin.Copy();
            // Example: height 200 with both flanges 10 thick gives web height 180 and origin y
            // −95. The top flange then lands at y −190 and the bottom flange at y 0.
            topFlangeOrigin.y -= 0.5 * (EffectiveWebHeight + topFlangeThickness);
            Mesh topFlangeMesh = new Mesh(topFlangeOrigin, topFlangeSize, new int[] { 1, numberOfElements }, numberOfIntegrationPointsBeam, numberOfIntegrationPointsTop, this);

            // Bottom flange
            Point bottomFlangeSize = new Point(0, bottomFlangeThickness, bottomFlangeWidth);
            Point bottomFlangeOrigin = origin.Copy();
            // Adding 0.5·(EffectiveWebHeight + bottomFlangeThickness) exactly cancels the y set in
            // GetOrigin, so the bottom flange centre always lands at y = 0.
            bottomFlangeOrigin.y += 0.5 * (EffectiveWebHeight + bottomFlangeThickness);
            Mesh bottomFlangeMesh = new Mesh(bottomFlangeOrigin, bottomFlangeSize, new int[] { 1, numberOfElements }, numberOfIntegrationPointsBeam, numberOfIntegrationPointsBottom, this);

            // Web
            Point webSize = new Point(0, EffectiveWebHeight, webThickness);
            // The web has no width-direction count of its own and reuses
            // numberOfIntegrationPointsBeam for both directions.
            Mesh webMesh = new Mesh(origin, webSize, new int[] { 1, numberOfElements }, numberOfIntegrationPointsBeam, numberOfIntegrationPointsBeam, this);

            // Create mesh
            BeamSectionGeometry beamSection = new BeamSectionGeometry();
            // The result holds the meshes in the order top flange, bottom flange, web.
            beamSection.Meshes.Add(topFlangeMesh);
            beamSection.Meshes.Add(bottomFlangeMesh);
            beamSection.Meshes.Add(webMesh);

            return beamSection;
        }

        /// <summary>
        /// The integration-point counts and densityScaleFactor are left untouched.
        /// </summary>
        public override void Scale(double lengthScaleFactor, double densityScaleFactor)
        {
            this.bottomFlangeThickness *= lengthScaleFactor;
            this.bottomFlangeWidth *= lengthScaleFactor;
            this.height *= lengthScaleFactor;
            this.topFlangeThickness *= lengthScaleFactor;
            this.topFlangeWidth *= lengthScaleFactor;
            this.webThickness *= lengthScaleFactor;
        }

        public override double GetOutlineArea()
        {
            // Each part is a plain rectangle. Example: a 100×10 top flange, a 100×10 bottom flange
            // and a 180×6 web give 1000 + 1000 + 1080 = 3080.
            return AreaBottom + AreaTop + AreaWeb;
        }

        #region private helpers

        /// <summary>
        /// Negative when the two flanges together are thicker than the height; that value then
        /// flows into the web size and the origin.
        /// </summary>
        protected double EffectiveWebHeight => height - bottomFlangeThickness - topFlangeThickness;

        private double AreaTop => topFlangeWidth * topFlangeThickness;

        private double AreaBottom => bottomFlangeWidth * bottomFlangeThickness;

        private double AreaWeb => webThickness * EffectiveWebHeight;

        private Point GetOrigin()
        {
            var origin = new Point();
            // Only y is set; x and z keep the default Point's values.
            origin.y = -0.5 * (EffectiveWebHeight + bottomFlangeThickness);

            return origin;
        }

        #endregion //private helpers
    }
}
