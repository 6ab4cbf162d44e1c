/*
 * Builds hot spot attributes for multi-directional hot spots, where an element can carry several
 * S-N curves, each covering an angle range. Both public methods walk the configured attributes in
 * the order they were given. SnCurve becomes a table of curves instead of a single text value, and
 * every other attribute takes its text from the base class's GetDataPoint. The indexed variant
 * links each attribute to its value through a key built from the attribute and the index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using Table = MELVENIX.Sesam.Insight.Integrator.HotSpotCheck.Table;

namespace MELVENIX.Sesam.Insight.Integrator.HotSpotCheck.AttributeProviders;

internal sealed class MultiDirHotSpotAttributesProvider : BaseHotSpotAttributesProvider
{
    public MultiDirHotSpotAttributesProvider(IReadOnlyCollection<HotSpotAttribute> attributes):base(attributes) {}

    public override IList<HotSpotCheck.Attribute> GetHotSpotAttributes(SifHotSpotJson element)
    {
        // SnCurve gets a single-space placeholder value with the curve table attached as metadata.
        // The table is null when the element has no curves.
        return [.. Attributes.Select(a => a == HotSpotAttribute.SnCurve
        ? new(a.GetDescription(), " ", TableMetaData: GetSnCurvesTable(element))
        : new HotSpotCheck.Attribute(a.GetDescription(), GetDataPoint(element, a) ))];
    }

    /// <summary>
    /// Retrieves attribute values for a hot spot based on the specified attributes and index, and outputs the
    /// corresponding attributes and values.
    /// </summary>
    public override (IList<HotSpotCheck.Attribute> Attributes, IList<AttributeValue> Values) GetHotSpotAttributesByRef(SifHotSpotJson element, int index)
    {
        var outAttributes = new List<HotSpotCheck.Attribute>();
        var outValues = new List<AttributeValue>();
        foreach (var attribute in Attributes)
        {
            var recordAttr = GetHotSpotAttributeWithIndex(attribute, index);
            // The value reuses the attribute's ValueId, which is how the two returned lists stay
            // paired element by element.
            var recordAttrValue = attribute == HotSpotAttribute.SnCurve
                ? new AttributeValue(recordAttr.ValueId, " ", TableMetaData: GetSnCurvesTable(element))
                : new AttributeValue(recordAttr.ValueId, GetDataPoint(element, attribute) );
            outAttributes.Add(recordAttr);
            outValues.Add(recordAttrValue);
        }

        return ([.. outAttributes], [.. outValues]);
    }

    private Table? GetSnCurvesTable(SifHotSpotJson element)
    {
        // Without a definition or with an empty curve list, no table is built.
        if (element.HotSpotDefinition?.SnCurve.Any() != true)
            return null;

        string[] columns =
        [
            "Name",
            $"{Phi} Start",
            $"{Phi} End"
        ];
        // Each curve gives one row: institution and name, then the start and end angles rounded to
        // whole units and followed by their unit symbol. For example, 44.6 in degrees becomes
        // "45°".
        return new(
            columns,
            element.HotSpotDefinition?.SnCurve?.Select(e =>
                        new string?[]
                        {
                            $"{e.Institution} {e.Name}",
                            RoundedAngle(e.Start.Angle) + UnitToSymbol(e.Start.Unit),
                            RoundedAngle(e.End.Angle) + UnitToSymbol(e.End.Unit)
                        }),
            "S-N Curves Multidirectional");
    }
}
