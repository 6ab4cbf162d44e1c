namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

using MELVENIX.Sesam.Core.Directives;

/// <summary>
/// Assign an SN curve to elements.
/// <p/> See SESAM RAMS and FLS manual, ASSIGN SN CURVE
/// </summary>
public class SnCurve : ExecutionDirective<IAssignable>, IAssignable
{
    private string? elementName;
    public SnCurve()
    {
    }

    public SnCurve(string snCurveCollection, string snCurveId)
    {
        SnCurveCollection = snCurveCollection;
        SnCurveId = snCurveId;
    }

    /// <summary>
    /// SN curve catalog
    /// </summary>
    public string? SnCurveCollection { get; set; }

    /// <summary>
    /// SN curve identifier
    /// </summary>
    public string? SnCurveId { get; set; }

    /// <summary>
    /// Defaults to Default, so a fresh instance writes DEFAULT as its element selection until
    /// ElementName or a fluent method changes it.
    /// </summary>
    public SnCurveSelection Selection { get; set; } = SnCurveSelection.Default;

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
            // Order matters: a numeric string is taken as an element id before the DEFAULT check,
            // so "42" selects element 42 and never a set named "42". A null value fails both tests
            // and falls through to ElementSet with a null name.
            if (int.TryParse(value, out int result))
            {
                ElementId = result;
                elementName = value;
                Selection = SnCurveSelection.ElementId;
            }
            else if (string.Compare(value, "DEFAULT", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                Selection = SnCurveSelection.Default;
                // Any casing of "default" is stored as upper-case DEFAULT.
                elementName = "DEFAULT";
            }
            else
            {
                Selection = SnCurveSelection.ElementSet;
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
    /// Get/set SN curve
    /// </summary>
    /// <remarks>
    /// The property setter will parse the incoming string and will 
    /// assume that the first substring (before the hyheen) is the curve collection and the second substring the curve identifier.
    /// </remarks>
    /// <example>
    /// DEFAULT_REGULAR-D
    /// DNVGLRP-C203-2016_RINA-R7
    /// </example>
    public string? SnName
    {
        // With both parts null this still returns "-", so the getter never yields null.
        get => $"{SnCurveCollection}-{SnCurveId}";
        set
        {
            // Splits at the first hyphen only, so "DNVGLRP-C203-2016_RINA-R7" gives collection
            // "DNVGLRP" and id "C203-2016_RINA-R7". A collection name that contains a hyphen
            // cannot be set this way.
            string[] components = value.Split('-', 2);
            // A value with no hyphen is ignored and both parts are left unchanged. A null value
            // throws here.
            if (components.Length != 2) return;
            SnCurveCollection = components[0];
            SnCurveId = components[1];
        }
    }

    /// <summary>
    /// Fluent method for setting <see cref="Selection"/> to default.
    /// </summary>
    public SnCurve AsDefault()
    {
        // Only Selection changes; ElementName and ElementId keep their earlier values but ToString
        // no longer uses them.
        Selection = SnCurveSelection.Default;
        return this;
    }

    /// <summary>
    /// Fluent method for setting <see cref="Selection"/> to <see cref="SnCurveSelection.ElementId"/>.
    /// </summary>
    /// <param name="externalElementId">external element identifier.</param>
    public SnCurve AppliesToElement(int externalElementId)
    {
        Selection = SnCurveSelection.ElementId;
        ElementId = externalElementId;
        return this;
    }

    /// <summary>
    /// Fluent method for setting <see cref="Selection"/> to <see cref="SnCurveSelection.Predicate"/>.
    /// </summary>
    /// <param name="elementSelectionExpression">element selection expression. Syntax as in *ELSELECT.</param>
    public SnCurve AppliesToElements(string elementSelectionExpression)
    {
        Selection = SnCurveSelection.Predicate;
        Predicate = elementSelectionExpression;
        return this;
    }

    public override string GetMoniker() => "SN-CURVE";

    public override string ToString()
    {
        // ElementId and Predicate are written only for their own selection. Any value outside the
        // four cases is written as DEFAULT.
        string elementSelection = Selection switch
        {
            SnCurveSelection.ElementId => $"{ElementId}",
            SnCurveSelection.ElementSet => ElementName ?? "",
            SnCurveSelection.Predicate => $"PREDICATE '{Predicate}'",
            _ => "DEFAULT"
        };

        // Example: element id 12 with DEFAULT_REGULAR and D gives the base text followed by " 12
        // DEFAULT_REGULAR-D".
        return $"{base.ToString()} {elementSelection} {SnCurveCollection}-{SnCurveId}";
    }
}

/// <summary>
/// Assign an SN curve to elements.
/// <p/> See SESAM RAMS and FLS manual, ASSIGN SN CURVE
/// </summary>
public class SnCurveSorted : SnCurve
{
    public SnCurveSorted()
    {
    }


    /// <summary>
    /// selection type. Must correspond to the loaded SIF
    /// </summary>
    public string? SelectionType { get; set; }

    /// <summary>
    /// SN classification label, e.g. 'R3s'
    /// </summary>
    public string? Classification { get; set; }

    /// <summary>
    /// Uses the base ToString, so SelectionType and Classification are not written into the command
    /// text.
    /// </summary>
    public override string GetMoniker() => "SN-CURVE-SORTED";
}
