using OBBEBEX.One.Geometry;
using QuantityTypes;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Encapsulates a box section to be transported as a structural element.
    /// </summary>
    public class BoxSection : BeamSection
    {
        #region Properties

        /// <summary>
        /// Gets or sets the section flange thickness of the beam in the directions -Y and -Z (bottom). Dimensions must be strictly positive numbers.
        /// </summary>
        /// <remarks>
        /// Setting the dimensions are not automaticaly verified. Use <see cref="GALDALOR.Sesam.Commons.Helpers.JointVerifier"/> class.
        /// </remarks>
        public double BottomFlangeThickness
        {
            get
            {
                return bottomFlangeThickness;
            }
            set
            {
                bottomFlangeThickness = value;
            }
        }

        /// <summary>
        /// Gets or sets the section height of the section in the vertical (+Z) direction. Dimension must be a strictly positive number.
        /// </summary>
        /// <remarks>
        /// Setting the dimensions are not automaticaly verified. Use <see cref="GALDALOR.Sesam.Commons.Helpers.JointVerifier"/> class.
        /// </remarks>
        public double Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of integration points along the beam in the (local +Y) direction. Dimension must be a strictly positive number.
        /// </summary>
        /// <remarks>
        /// Setting the dimensions are not automaticaly verified. Use <see cref="GALDALOR.Sesam.Commons.Helpers.JointVerifier"/> class.
        /// </remarks>
        public int NumberOfIntegrationPointsY
        {
            get
            {
                return numberOfIntegrationPointsY;
            }
            set
            {
                numberOfIntegrationPointsY = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of integration points along the beam in the (local +Z) direction. Dimension must be a strictly positive number.
        /// </summary>
        /// <remarks>
        /// Setting the dimensions are not automaticaly verified. Use <see cref="GALDALOR.Sesam.Commons.Helpers.JointVerifier"/> class.
        /// </remarks>
        public int NumberOfIntegrationPointsZ
        {
            get
            {
                return numberOfIntegrationPointsZ;
            }
            set
            {
                numberOfIntegrationPointsZ = value;
            }
        }

        /// <summary>
        /// Gets or sets the section flange thickness of the beam in the +Y and +Z directions (top). Dimensions must be strictly positive numbers.
        /// </summary>
        /// <remarks>
        /// Setting the dimensions are not automaticaly verified. Use <see cref="GALDALOR.Sesam.Commons.Helpers.JointVerifier"/> class.
        /// </remarks>
        public double TopFlangeThickness
        {
            get
            {
                return topFlangeThickness;
            }
            set
            {
                topFlangeThickness = value;
            }
        }

        /// <inheritdoc />
        public override string TypeName
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// Gets or sets the wall thickness of the section. Dimension must be a strictly positive number.
        /// </summary>
        /// <remarks>
        /// Setting the dimensions are not automaticaly verified. Use <see cref="GALDALOR.Sesam.Commons.Helpers.JointVerifier"/> class.
        /// </remarks>
        public double WallThickness
        {
            get
            {
                return wallThickness;
            }
            set
            {
                wallThickness = value;
            }
        }

        /// <summary>
        /// Gets or sets the section width of the section in the horisontal or transverse (+Y) direction. Dimension must be a strictly positive number.
        /// </summary>
        /// <remarks>
        /// Setting the dimensions are not automaticaly verified. Use <see cref="GALDALOR.Sesam.Commons.Helpers.JointVerifier"/> class.
        /// </remarks>
        public double Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }
        #endregion Properties

        #region Fields

        private double bottomFlangeThickness;
        private double height;
        private int numberOfIntegrationPointsY;
        private int numberOfIntegrationPointsZ;
        private double topFlangeThickness;
        private double wallThickness;
        private double width;

        #endregion Fields

        #region Methods

        /// <inheritdoc />
        public override BeamSectionGeometry GetGeometry(BeamMeshOptions options)
        {
            // The origin sits at half the height on Z, so Z values below are measured from
            // mid-height; for height 1.0, origin Z is 0.5.
            Point origin = GetOrigin();

            /*
             * Explanation for the surface perimeter and its indices:
             * Surface mesh description
             * K----------L-------Y-------> (1), (2), (11) & (12)
             * |          |       |
             * |          |       |
             * J----------G-------P-------> (3), (4) & (10)
             * |          |       |
             * |          |       |
             * |          F-------O-------> (5) & (9)
             * |          |       |
             * I----------A-------M-------> (6), (7) & (8)
             */

            Point D = new Point(origin.X, origin.Y + Width / 2 - WallThickness / 2, origin.Z + Height / 2 - TopFlangeThickness / 2);
            Point E = new Point(origin.X, origin.Y + Width / 2 - WallThickness / 2, origin.Z + Height / 2 - TopFlangeThickness);
            Point C = D - new Point(0, WallThickness / 2, 0);
            Point F = D - new Point(0.0, WallThickness, 0);
            Point B = new Point(origin.X, origin.Y + Width / 2 - WallThickness, origin.Z + (TopFlangeThickness - Height) / 2);
            Point G = new Point(origin.X, B.Y, E.Z);
            Point H = B - new Point(0, WallThickness / 2, 0);
            Point P = B - new Point(0, WallThickness, 0);
            Point Q = G - new Point(0, WallThickness, 0);
            Point I = new Point(origin.X, origin.Y + Width / 2, origin.Z + (TopFlangeThickness - Height) / 2);
            Point J = new Point(origin.X, origin.Y + Width / 2, origin.Z + Height / 2 - TopFlangeThickness / 2);
            Point R = new Point(origin.X, origin.Y + Width / 2, origin.Z + Height / 2 - TopFlangeThickness);
            Point K = I - new Point(0, 0, BottomFlangeThickness);
            Point L = J - new Point(0, 0, BottomFlangeThickness);
            Point M = I - new Point(0, WallThickness, 0);
            Point O = H - new Point(0, WallThickness, 0);
            Point A = B - new Point(0, 0, BottomFlangeThickness);
            Point N = A - new Point(0, WallThickness, 0);
            Point S = new (origin.X, origin.Y + Width / 2 - WallThickness, R.Z);
            Point T = A - new Point(0, WallThickness / 2, 0);

            // The index lists below refer to positions in this array, so reordering it changes
            // every inner index.
            Point[] innerPointsTmp = new[] {C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, A, T, S, B};

            // Each point is rotated after it is built, so stored coordinates differ from the ones
            // computed above.
            Point[] innerPoints = innerPointsTmp.Select(p => (Point)p.Rotate()).ToArray();

            Point aa = A - new Point(0, Width / 2, 0);
            Point bb = new Point(origin.X, origin.Y + Width / 2 + WallThickness / 2, origin.Z + Height / 2 - TopFlangeThickness / 2);
            Point cc = new Point(origin.X, origin.Y + Width / 2 + WallThickness / 2, origin.Z + Height / 2 - TopFlangeThickness);
            Point dd = bb - new Point(0, WallThickness / 2, 0);
            Point ee = new Point(origin.X, origin.Y + Width / 2 + WallThickness, origin.Z + (TopFlangeThickness - Height) / 2);
            Point ff = new Point(origin.X, B.Y - Width / 2, E.Z);
            Point gg = ee - new Point(0, WallThickness / 2, 0);
            Point ii = new Point(origin.X, origin.Y, origin.Z + (TopFlangeThickness - Height) / 2);
            Point jj = new Point(origin.X, origin.Y, origin.Z + Height / 2 - TopFlangeThickness / 2);
            Point kk = new Point(origin.X, origin.Y, origin.Z + Height / 2 - TopFlangeThickness);
            Point hh = ff - new Point(0, WallThickness / 2, 0);
            Point ll = new Point(origin.X, ee.Y + WallThickness, R.Z);
            Point mm = A - new Point(0, WallThickness / 2, 0);

            // The outer index lists refer to positions in this array; position 0 is never indexed,
            // so it must stay first for the lists to start at aa's successor.
            Point[] outerPointsTmp = new[] {aa, bb, cc, dd, ee, ff, gg, ii, jj, kk, hh, ll, mm};

            Point[] outerPoints = outerPointsTmp.Select(p => (Point)p.Rotate()).ToArray();

            // Both branches return indices ranging over one array each; the optimized lists reach
            // index 17 on the outer side, past the thirteen outer points, so the arrays must grow
            // together with the lists.
            if(options.OptimizeForCalculations)
            {
                // The first and last entries match to close the perimeter.
                int[] outer = new[]
                              {
                                 1, 13, 2, 4, 14, 3, 5, 9, 15, 6, 7, 8, 16, 10, 17, 11, 12, 1
                              };

                int[] inner = new[]
                              {
                                 0, 12, 1, 3, 13, 2, 4, 8, 14, 5, 6, 7, 15, 9, 16, 10, 11, 0
                              };

                return new BeamSectionGeometry
                {
                    IsSmooth = true,
                    InnerPoints = innerPoints,
                    OuterPoints = outerPoints,
                    OuterIndices = outer,
                    InnerIndices = inner
                };
            }
            else
            {
               // Walks outer points 1 to 12 and back to 1, leaving the smoothing flag false.
               int[] outerOutl = new[]
                                 {
                                    1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 1
                                 };

               // Walks inner points 0 to 11 and back to 0; points 12 to 19 are left out of this
               // loop.
               int[] innerOutl = new[]
                                 {
                                    0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 0
                                 };

                return new BeamSectionGeometry
                       {
                          InnerPoints = innerPoints,
                          OuterPoints = outerPoints,
                          OuterIndices = outerOutl,
                          InnerIndices = innerOutl
                       };
            }
        }

        /// <inheritdoc />
        public override void Scale(double lengthScaleFactor, double densityScaleFactor)
        {
            // Only lengths are scaled; densityScaleFactor, the shear factors and integration point
            // counts are not touched.
            Width *= lengthScaleFactor;
            Height *= lengthScaleFactor;
            TopFlangeThickness *= lengthScaleFactor;
            BottomFlangeThickness *= lengthScaleFactor;
            WallThickness *= lengthScaleFactor;
        }

        /// <inheritdoc />
        public override double GetOutlineArea()
        {
            // A factor of one leaves the sum unchanged; for width 2, height 3, flanges 0.1 and
            // wall 0.05 the result is 0.4 + 0.3 = 0.7.
            double gamma = 1.0;
            // Each flange spans the full width with its own thickness.
            return ((TopFlangeThickness + BottomFlangeThickness) * Width + 2 * Height * WallThickness) * gamma;
        }
        #endregion Methods

        #region Privates

        /// <summary>
        /// Gets the computed origo of this box section.
        /// </summary>
        /// <returns>The origin.</returns>
        private Point GetOrigin()
        {
            // X and Y stay at zero; only Z is offset, by half the height.
            return new Point(0, 0, Height / 2);
        }
        #endregion Privates
    }
}
