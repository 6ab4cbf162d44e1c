/*
 * Pulls the distinct concepts out of selected items; other entries are skipped, but SelectedTab
 * entries count.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public static class SelectedItemExtensions
{
    public static IEnumerable<IConcept> GetConcepts(this IEnumerable<SelectedItem> items)
    {
        return items.OfType<SelectedConcept>().Select(i => i.Concept).Distinct();
    }
}
