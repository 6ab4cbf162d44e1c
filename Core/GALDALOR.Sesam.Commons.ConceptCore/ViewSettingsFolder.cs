/*
 * A FilteringLeafFolder subtype that adds no behaviour; its constructors only forward to the base
 * class.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public class ViewSettingsFolder : FilteringLeafFolder
    {
        public ViewSettingsFolder()
        {
        }

        public ViewSettingsFolder(CompositeConcept parent, string name) : base(parent, name)
        {
        }
    }
}
