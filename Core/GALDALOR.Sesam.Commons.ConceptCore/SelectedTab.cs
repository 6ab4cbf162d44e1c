/*
 * Concept selection that also names a tab; GetConcepts still returns its concept.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public class SelectedTab : SelectedConcept
    {
        public string TabId { get; set; }
    }
}
