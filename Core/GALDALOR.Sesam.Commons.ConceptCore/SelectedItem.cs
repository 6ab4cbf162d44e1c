/*
 * Abstract base for selection entries; SelectedConcept carries one concept reference.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public abstract class SelectedItem
{
}

public class SelectedConcept : SelectedItem
{
    public IConcept Concept { get; set; }
}
