/*
 * Builds hot spot attributes for plate hot spots, turning each configured attribute into one text
 * value from the base class's GetDataPoint, in the order given. GetHotSpotAttributes returns named
 * attributes with their values inline. GetHotSpotAttributesByRef instead returns two parallel
 * lists, attributes and values, linked by a key built from the attribute and the index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using Table = MELVENIX.Sesam.Insight.Integrator.HotSpotCheck.Table;

namespace MELVENIX.Sesam.Insight.Integrator.HotSpotCheck.AttributeProviders;

internal sealed class UniHotSpotAttributesProvider : BaseHotSpotAttributesProvider
{
    public UniHotSpotAttributesProvider(IReadOnlyCollection<HotSpotAttribute> attributes):base(attributes) {}

    public override IList<HotSpotCheck.Attribute> GetHotSpotAttributes(SifHotSpotJson element)
    {
        return [.. Attributes.Select(a => new HotSpotCheck.Attribute(a.GetDescription(), GetDataPoint(element, a) ))];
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
            // The key is the description's capital letters, lowercased, followed by the index.
            // With index 0, a description such as "Check Point Id" gives "cpi0".
            var recordAttr = GetHotSpotAttributeWithIndex(attribute, index);
            var recordAttrValue = new AttributeValue(recordAttr.ValueId, GetDataPoint(element, attribute) );
            outAttributes.Add(recordAttr);
            outValues.Add(recordAttrValue);
        }

        return ([.. outAttributes], [.. outValues]);
    }
}
