/*
 * Provides a filtering folder for tables. It adds only the two constructors its base needs.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public class TablesFolder : FilteringFolder
{
#pragma warning disable 1591
    public TablesFolder()
    {
    }

    public TablesFolder(CompositeConcept parent, string name) : base(parent, name)
    {
    }
#pragma warning restore 1591
}
