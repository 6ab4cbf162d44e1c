namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

using MELVENIX.Sesam.Core.Directives;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Supports *ASSIGN STRESS-TYPE-K-FACTORS
/// </summary>
public class StressTypeKFactors : ExecutionDirective<IAssignable>, IAssignable
{
    private string? elementName;
    public StressTypeKFactors()
    {
    }
    public StressTypeKFactors(List<double> stressConcentrationFactors)
    {
        StressConcentrationFactors = stressConcentrationFactors;
    }

    /// <summary>
    /// User specified stress concentration or intensity factors.
    /// Concentration factors for stress types [1-5]
    /// </summary>
    public List<double>? StressConcentrationFactors { get; set; }

    public StressTypeKFactorSelection Selection { get; set; } = StressTypeKFactorSelection.Default;

    /// <summary>
    /// Set the assignment to a single element (if integer) or element group name, or to default.
    /// </summary>
    /// <remarks>
    /// The default value is DEFAULT.
    /// </remarks>
    public string? ElementName
    {
        get => elementName;
        set
        {
            // Same rule as SnCurve.ElementName: a numeric string wins over DEFAULT, and anything
            // else, null included, becomes a named element set.
            if (int.TryParse(value, out int result))
            {
                ElementId = result;
                elementName = value;
                Selection = StressTypeKFactorSelection.ElementId;
            }
            else if (string.Compare(value, "DEFAULT", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                Selection = StressTypeKFactorSelection.Default;
                elementName = "DEFAULT";
            }
            else
            {
                Selection = StressTypeKFactorSelection.ElementSet;
                elementName = value;
            }
        }
    }

    /// <summary>
    /// External element number
    /// </summary>
    public int ElementId { get; set; }

    /// <summary>
    /// Selection predicate (GQL)
    /// </summary>
    public string? Predicate { get; set; }

    /// <summary>
    /// Fluent method for setting <see cref="Selection"/> to default.
    /// </summary>
    public StressTypeKFactors AsDefault()
    {
        // Leaves ElementId and Predicate as they were; only Selection decides what ToString
        // writes.
        Selection = StressTypeKFactorSelection.Default;
        return this;
    }

    /// <summary>
    /// Fluent method for setting <see cref="Selection"/> to <see cref="StressTypeKFactorSelection.ElementId"/>.
    /// </summary>
    /// <param name="externalElementId">external element identifier.</param>
    public StressTypeKFactors AppliesToElement(int externalElementId)
    {
        Selection = StressTypeKFactorSelection.ElementId;
        ElementId = externalElementId;
        return this;
    }

    /// <summary>
    /// Fluent method for setting <see cref="Selection"/> to <see cref="StressTypeKFactorSelection.Predicate"/>.
    /// </summary>
    /// <param name="elementSelectionExpression">element selection expression. Syntax as in *ELSELECT.</param>
    public StressTypeKFactors AppliesToElements(string elementSelectionExpression)
    {
        Selection = StressTypeKFactorSelection.Predicate;
        Predicate = elementSelectionExpression;
        return this;
    }

    public override string GetMoniker() => "STRESS-TYPE-K-FACTOR";

    public override string ToString()
    {
        string elementSelection = Selection switch
        {
            StressTypeKFactorSelection.ElementId => $"{ElementId}",
            StressTypeKFactorSelection.ElementSet => ElementName ?? "",
            StressTypeKFactorSelection.Predicate => $"PREDICATE '{Predicate}'",
            _ => "DEFAULT"
        };

        string kFactor = string.Empty;
        // A null or empty factor list adds nothing, so the line ends with the element selection.
        if (StressConcentrationFactors is not null && StressConcentrationFactors.Count > 0)
        {
            // Factors are joined with single spaces using invariant-culture number formatting.
            // Example: [1.2, 1, 2.5] gives " 1.2 1 2.5".
            kFactor = " " + string.Join(" ", StressConcentrationFactors.Select(f => f.ToString(CultureInfo.InvariantCulture)));
        }

        // Example: element set "BRACE" with factors [1.2, 1.5] gives the base text followed by "
        // BRACE 1.2 1.5".
        return base.ToString() + " " + elementSelection + kFactor;
    }
}
