using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Encapsulates a class defining structural mesh and tesselation options.
    /// </summary>
    public class BeamMeshOptions
    {
        #region Properties

        /// <summary>
        /// Relevant for beams with arc segments, i.e. pipes, trumpets and T-sections.
        /// </summary>
        public int NumberOfDivisions
        {
            // Zero by default and never checked, so the geometry code that reads it must cope with
            // zero or negative counts.
            get
            {
                return numberOfDivisions;
            }
            set
            {
                numberOfDivisions = value;
            }
        }

        /// <summary>
        /// Relevant for beams with arc segments, i.e. pipes, trumpets and T-sections.
        /// </summary>
        /// <remarks>Default value = false.</remarks>
        public bool OptimizeForCalculations
        {
            // In BoxSection this switches to the index lists that include extra points of the
            // perimeter.
            get
            {
                return optimizeForCalculations;
            }
            set
            {
                optimizeForCalculations = value;
            }
        }

        /// <summary>
        /// Relevant for beams that are round, i.e. pipes, trumpets and T-sections.
        /// </summary>
        public bool TriangulatePipes
        {
            // Stored only; no shown geometry code reads it.
            get
            {
                return triangulatePipes;
            }
            set
            {
                triangulatePipes = value;
            }
        }

        #endregion Properties

        #region Fields

        /// <summary>
        /// All three start at their defaults: zero divisions and both flags false.
        /// </summary>
        private int numberOfDivisions;
        private bool optimizeForCalculations;
        private bool triangulatePipes;

        #endregion Fields
    }
}
