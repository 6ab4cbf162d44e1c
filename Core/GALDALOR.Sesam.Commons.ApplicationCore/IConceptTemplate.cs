namespace GALDALOR.Sesam.Commons.ApplicationCore {
    /// <summary>
    /// Stores a concept as its type name plus the XML of the concept.
    /// </summary>
    public interface IConceptTemplate {
        /// <summary>
        /// Type of the associated Concept as a string on the form Namespace.TypeName
        /// </summary>
        string ConceptTypeName { get; set; }

        /// <summary>
        /// Content of the ConceptXml element.
        /// </summary>
        string ConceptXml { get; set; }
    }
}
