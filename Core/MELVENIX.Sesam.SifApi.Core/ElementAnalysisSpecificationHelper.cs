/*
 * Checks whether two sorted dictionaries of element-line entry lists hold the same keys and, for
 * each key, equal entries in the same order.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public static class ElementAnalysisSpecificationHelper
{
    /// <summary>
    /// A comparison function that compares the structure of two dictionaries for element line entries.
    /// </summary>
    public static bool CompareElementLevelStructure(
        SortedDictionary<int, List<ElementLevelEntry>> expectedList,
        SortedDictionary<int, List<ElementLevelEntry>> actualList)
    {
        // Equal counts plus every expected key being found in the actual dictionary means the two
        // key sets match exactly.
        if (expectedList.Count != actualList.Count)
        {
            return false;
        }

        foreach (KeyValuePair<int, List<ElementLevelEntry>> elementLevelEntryPair in expectedList)
        {
            if (!actualList.TryGetValue(elementLevelEntryPair.Key, out List<ElementLevelEntry>? value))
            {
                return false;
            }

            if (elementLevelEntryPair.Value.Count != value.Count)
            {
                return false;
            }

            for (int j = 0; j < elementLevelEntryPair.Value.Count; j++)
            {
                // Entries are matched position by position on identifier and element line only, so
                // AddElement is ignored and a reordered list counts as different.
                if (!ElementLevelEntry.Compare(elementLevelEntryPair.Value[j], value[j]))
                {
                    return false;
                }
            }
        }

        return true;
    }
}
