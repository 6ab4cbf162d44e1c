using OBBEBEX.One.Geometry;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Encapsulates a rudimentary 1D surface mesh of a beam section.
    /// </summary>
    public class BeamSectionGeometry
    {
        #region Properties

        /// <summary>
        /// Returns a list of zero-based indices pointing to the perimeter of the internal EndCapPoint3Ds (a section through the end cap).
        /// </summary>
        public int[] EndCapIndices
        {
            // Null until assigned; BoxSection never sets it.
            get
            {
                return endCapIndices;
            }
            set
            {
                endCapIndices = value;
            }
        }

        /// <summary>
        /// Returns a list of zero-based indices pointing to the perimeter of the internal InnerEndCapPoint3Ds.
        /// </summary>
        public int[] InnerEndCapIndices
        {
            // Null until assigned; BoxSection never sets it.
            get
            {
                return innerEndCapIndices;
            }
            set
            {
                innerEndCapIndices = value;
            }
        }

        /// <summary>
        /// Returns a list of zero-based indices pointing to the perimeter of the internal Point3Ds, forming an internal cross-section.
        /// </summary>
        public int[] InnerIndices
        {
            // Holds indices into InnerPoints, so both arrays must be set together and every index
            // must be below its length.
            get
            {
                return innerIndices;
            }
            set
            {
                innerIndices = value;
            }
        }

        /// <summary>
        /// Gets a collection of 3D coordinates (x,y,z) defining the internal longitudinal section.
        /// </summary>
        public Point[] InnerPoints
        {
            // Null until assigned; BoxSection fills it with twenty rotated points.
            get
            {
                return innerPoints;
            }
            set
            {
                innerPoints = value;
            }
        }

        /// <summary>
        /// Returns true if the section is interpolated, and false if not.
        /// </summary>
        public bool IsSmooth
        {
            // False unless set; BoxSection sets it only on the optimized path.
            get
            {
                return isSmooth;
            }
            set
            {
                isSmooth = value;
            }
        }

        /// <summary>
        /// Returns a list of zero-based indices pointing to the perimeter of the OuterEndCapPoint3Ds.
        /// </summary>
        public int[] OuterEndCapIndices
        {
            // Null until assigned; BoxSection never sets it.
            get
            {
                return outerEndCapIndices;
            }
            set
            {
                outerEndCapIndices = value;
            }
        }

        /// <summary>
        /// Returns a list of zero-based indices pointing to the perimeter of the outer Point3Ds, forming an outer cross-section.
        /// </summary>
        public int[] OuterIndices
        {
            // Holds indices into OuterPoints; BoxSection closes the loop by repeating the first
            // index at the end.
            get
            {
                return outerIndices;
            }
            set
            {
                outerIndices = value;
            }
        }

        /// <summary>
        /// Gets a collection of 3D coordinates (x,y,z) defining the outer longitudinal section.
        /// </summary>
        public Point[] OuterPoints
        {
            // Null until assigned; BoxSection fills it with thirteen rotated points.
            get
            {
                return outerPoints;
            }
            set
            {
                outerPoints = value;
            }
        }

        /// <summary>
        /// Returns a list of zero-based indices pointing to the outline of outer cross-section.
        /// </summary>
        public int[] OutlineIndices
        {
            // Null until assigned; BoxSection never sets it.
            get
            {
                return outlineIndices;
            }
            set
            {
                outlineIndices = value;
            }
        }

        /// <summary>
        /// Gets a collection of 3D coordinates (x,y,z) defining the longitudinal section.
        /// </summary>
        public Point[] Points
        {
            // Null until assigned; BoxSection never sets it.
            get
            {
                return points;
            }
            set
            {
                points = value;
            }
        }
        #endregion Properties

        #region Fields

        private int[] endCapIndices;
        private int[] innerEndCapIndices;
        private int[] innerIndices;
        private Point[] innerPoints;
        private bool isSmooth;
        private int[] outerEndCapIndices;
        private int[] outerIndices;
        private Point[] outerPoints;
        private int[] outlineIndices;
        private Point[] points;

        #endregion Fields
    }
}
