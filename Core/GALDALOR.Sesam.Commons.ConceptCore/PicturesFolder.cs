/*
 * Provides a filtering folder that Picture concepts accept as their required parent.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public class PicturesFolder : FilteringFolder
{
    public PicturesFolder()
    {
    }

    public PicturesFolder(CompositeConcept parent, string name) : base(parent, name)
    {
    }
}
