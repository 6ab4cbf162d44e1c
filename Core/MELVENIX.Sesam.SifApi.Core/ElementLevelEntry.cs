namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// This structure type has a constructor to make it true by default, so when we return something it is always <see cref="AddElement"/> == true.
/// </summary>
public readonly struct ElementLevelEntry
{
    public ElementLevelEntry(
        int elementIdentifier,
        CoreDefinitions.ElementLine elementLine)
    {
        // This overload always marks the entry as one to add.
        AddElement = true;
        ElementIdentifier = elementIdentifier;
        ElementLine = elementLine;
    }
    public ElementLevelEntry(
        int elementIdentifier,
        CoreDefinitions.ElementLine elementLine,
        CoreDefinitions.SesamFatigueHotSpotPatchType sesamFatigueHotSpotPatchType)
    {
        switch (sesamFatigueHotSpotPatchType)
        {
            // Only these two patch types filter the element line; every other type adds all lines.
            case CoreDefinitions.SesamFatigueHotSpotPatchType.Simplified:
            case CoreDefinitions.SesamFatigueHotSpotPatchType.Standard1x3:
            {
                AddElement = CoreDefinitions.ElementLineForStressExtraction(elementLine, true);
                break;
            }
            default:
            {
                AddElement = true;
                break;
            }
        }

        ElementIdentifier = elementIdentifier;
        ElementLine = elementLine;
    }

    /// <summary>
    /// A flag to let the caller know a specific element and element line to be salient.
    /// </summary>
    public bool AddElement { get; }

    public int ElementIdentifier { get; }
    public CoreDefinitions.ElementLine ElementLine { get; }

    /// <summary>
    /// AddElement is left out, so two entries that differ only in that flag compare equal.
    /// </summary>
    public static bool Compare(ElementLevelEntry a, ElementLevelEntry b)
    {
        if (a.ElementIdentifier == b.ElementIdentifier && a.ElementLine == b.ElementLine)
        {
            return true;
        }

        return false;
    }
}
