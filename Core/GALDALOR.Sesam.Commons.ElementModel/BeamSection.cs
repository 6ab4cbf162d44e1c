using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Encapsulates a general class representing a beam section.
    /// </summary>
    /// <remarks>
    /// Instances of classes implementing this interface must have equality comparison on value, not on reference.
    /// </remarks>
    public abstract class BeamSection
    {
        #region Abstracts

        /// <summary>
        /// Returns the type of the beam section.
        /// </summary>
        /// <returns>
        /// The type name.
        /// </returns>
        public abstract string TypeName { get; }

        /// <summary>
        /// Generates a structural mesh with the specific options provided.
        /// </summary>
        /// <param name="options">
        /// The options to be used when generating the structural mesh.
        /// </param>
        /// <returns>
        /// A structural mesh.
        /// </returns>
        public abstract BeamSectionGeometry GetGeometry(BeamMeshOptions options);

        /// <summary>
        /// Scales all the sizes of the beam by the specified scale factors.
        /// </summary>
        /// <param name="lengthScaleFactor">
        /// Dimensionless length scale factor.
        /// </param>
        /// <param name="densityScaleFactor">
        /// Dimensionless mass density scale factor.
        /// </param>
        /// <remarks>
        /// The actual implementation is completely left to the implementing type.
        /// </remarks>
        public abstract void Scale(double lengthScaleFactor, double densityScaleFactor);

        /// <summary>
        /// Computes the exposed area of the beam, assuming no gaps between any individual elements.
        /// </summary>
        /// <returns>The exposed area.</returns>
        public abstract double GetOutlineArea();
        #endregion Abstracts

        #region Properties

        /// <summary>
        ///   Currently unused. Assigned and removed by the SESAM_MODEL_MANAGER. A number that references a <see cref="Geometry" />
        ///   in some hash; may change.
        /// </summary>
        public int GeometryNumber
        {
            // Plain storage; nothing shown reads or assigns it.
            get
            {
                return geometryNumber;
            }
            set
            {
                geometryNumber = value;
            }
        }

        /// <summary>
        ///   Name of the beam section. A section does not have a name in SIN files, and this is not used by GeniE, so
        ///   the name is intended only for transfer processes. Can be null or empty, in which case it will be generated
        ///   by GenerateName.
        /// </summary>
        /// <remarks>
        /// Setting the name is not automaticaly verified.
        /// </remarks>
        public string Name
        {
            // Null and empty are both allowed and kept as given.
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        ///   Gets a name for this section shape.
        /// </summary>
        /// <returns>A user-friendly name.</returns>
        public string GenerateName()
        {
            // Returns the type name only, so all sections of one type get the same generated name.
            return TypeName;
        }

        /// <summary>
        /// Gets or sets the shear factor in directions local principal y.
        /// </summary>
        /// <remarks>
        /// Setting the shear factor is not automaticaly verified.
        /// </remarks>
        public double ShearFactorY
        {
            // Stored as given with no range check; Scale in BoxSection leaves it unchanged.
            get
            {
                return shearFactorY;
            }
            set
            {
                shearFactorY = value;
            }
        }

        /// <summary>
        /// Gets or sets the shear factor in directions local principal z.
        /// </summary>
        /// <remarks>
        /// Setting the shear factor is not automaticaly verified.
        /// </remarks>
        public double ShearFactorZ
        {
            // Stored as given with no range check; Scale in BoxSection leaves it unchanged.
            get
            {
                return shearFactorZ;
            }
            set
            {
                shearFactorZ = value;
            }
        }
        #endregion Properties

        #region Fields

        private int geometryNumber;
        private string name;
        private double shearFactorY;
        private double shearFactorZ;

        #endregion Fields

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the BeamSectionClass class.
        /// </summary>
        protected BeamSection()
        {
        }
        #endregion Ctor
    }
}
