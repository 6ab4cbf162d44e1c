/*
 * Provides a filtering folder for plots. It adds only the two constructors its base needs.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public class PlotsFolder : FilteringFolder
{
#pragma warning disable 1591
    public PlotsFolder()
    {
    }

    public PlotsFolder(CompositeConcept parent, string name) : base(parent, name)
    {
    }
#pragma warning restore 1591
}
