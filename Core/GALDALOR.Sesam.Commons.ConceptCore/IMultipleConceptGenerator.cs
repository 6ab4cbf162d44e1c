namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Allows the auto generation of multiple concept instance.
    /// If the count is set to a value greater than one in <see cref="MultipleConceptGeneratorModel"/>,
    /// copies of the concept will be created, with the given count value, where first instance will be
    /// the original concept instance.
    /// </summary>
    public interface IMultipleConceptGenerator
    {
        /// <summary>
        /// Returns the model whose count decides how many copies are made. The original instance
        /// counts as the first of them.
        /// </summary>
        MultipleConceptGeneratorModel GetMultipleConceptGeneratorModel();
    }
}
