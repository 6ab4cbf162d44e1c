namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// A structure defining the filtering of handled element line numbers, based on an input set of criterion options.
/// </summary>
public readonly struct ElementAnalysisSpecification
{
    public ElementAnalysisSpecification(
        int elementIdentifier,
        CoreDefinitions.ElementLine elementLine)
    {
        ElementIdentifier = elementIdentifier;
        ElementLine = elementLine;
    }

    public int ElementIdentifier { get; }
    public CoreDefinitions.ElementLine ElementLine { get; }

    public bool ElementLineForStressExtraction()
    {
        // This defers to CoreDefinitions with the second flag set to true.
        return CoreDefinitions.ElementLineForStressExtraction(ElementLine, true);
    }

    /// <summary>
    /// This takes ElementLevelEntry values, not specifications, and ignores AddElement.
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
