namespace MELVENIX.Sesam.Results.Implementations
{
    /// <summary>
    /// Provides access to those attributes that are always available in a DomainId
    /// </summary>
    public interface IDomainId
    {
        /// <summary>
        /// The name of the DomainIdType primary concept, usually 
        /// IntersectionName for JOINT
        /// MemberName for HOTSPOT and PAB
        /// </summary>
        string GetPrimaryConceptName();
        /// <summary>
        /// The DomainIdType
        /// </summary>
        DomainIdTypes GetDomainIdType();
    }

    /// <summary>
    /// The member names are written into ids as text and matched by name when parsing, so renaming
    /// one changes the id format.
    /// </summary>
    public enum DomainIdTypes
    {
        HOTSPOT,
        JOINT,
        PAB,
    }
}
