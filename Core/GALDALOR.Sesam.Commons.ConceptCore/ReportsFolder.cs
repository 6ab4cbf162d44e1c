/*
 * Provides a filtering leaf folder for reports. It adds only the two constructors its base needs.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public class ReportsFolder : FilteringLeafFolder
{
#pragma warning disable 1591
    public ReportsFolder()
    {
    }

    public ReportsFolder(CompositeConcept parent, string name) : base(parent, name)
    {
    }
#pragma warning restore 1591
}
