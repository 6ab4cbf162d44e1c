/*
 * Bundles the three parts that describe element stress results into one immutable object: the
 * result point definitions, their coordinates and the stress component definition. It can be built
 * directly or through the static Create factory, which only forwards its arguments to the
 * constructor.
 */
namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Factory.
    /// </summary>
    public static class ElementStressResultSpecificationFactory
    {
        /// <summary>
        /// Create
        /// </summary>
        /// <param name="rdpoints">point definitions</param>
        /// <param name="rdielcor">element result point coordinates</param>
        /// <param name="rdstress">stress component definition</param>
        /// <returns>IElementStressResultSpecification</returns>
        public static IElementStressResultSpecification Create(IElementResultPointDefinition rdpoints,
                                                                IElementResultPointCoordinates rdielcor,
                                                                IStressComponentDefinition rdstress)
        {
            // The factory returns the interface type, so callers do not depend on this concrete
            // class.
            return new ElementStressResultSpecification(rdpoints, rdielcor, rdstress);
        }


    }

    /// <summary>
    /// ElementStressResultSpecification
    /// </summary>
    public class ElementStressResultSpecification : IElementStressResultSpecification
    {
        public ElementStressResultSpecification( IElementResultPointDefinition rdpoints,
                                                 IElementResultPointCoordinates rdielcor,
                                                 IStressComponentDefinition rdstress)
       {
            // The references are stored as given, without checks, so a null argument shows up only
            // when a caller reads the matching property.
            Rdpoints = rdpoints;
            Rdielcor = rdielcor;
            Rdstress = rdstress;
        }

        /// <summary>
        /// Get Rdpoints
        /// </summary>
        public IElementResultPointDefinition Rdpoints { get; }
        /// <summary>
        /// Rdielcor
        /// </summary>
        public IElementResultPointCoordinates Rdielcor { get; }
        /// <summary>
        /// Rdstress
        /// </summary>
        public IStressComponentDefinition Rdstress { get; }
   
    }
}
