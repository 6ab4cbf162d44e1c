using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using MELVENIX.Sesam.Sif.Json;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using Table = MELVENIX.Sesam.Insight.Integrator.HotSpotCheck.Table;

namespace MELVENIX.Sesam.Insight.Integrator.HotSpotCheck.AttributeProviders;

/// <summary>
/// Provides methods for generating hot spot attribute definitions and values based on specified attribute types.
/// </summary>
/// <remarks>This class serves as a base for implementing hot spot attribute providers and defines common logic
/// for attribute retrieval and transformation.</remarks>
internal abstract class BaseHotSpotAttributesProvider : IHotSpotAttributeProvider
{
    /// <summary>
    /// Phi labels the start and end angle columns of the S-N curve table; Deg is the symbol
    /// appended to angles given in degrees.
    /// </summary>
    protected const char Phi = 'Φ';
    protected const char Deg = '°';
    protected readonly IReadOnlyCollection<HotSpotAttribute> Attributes;

    /// <summary>
    /// Initializes a new instance of the BaseHotSpotAttributesProvider class using the specified attribute
    /// collection.
    /// </summary>
    /// <param name="attributes">The collection of hot spot attributes to be used by the provider. Each attribute in the collection defines
    /// specific characteristics for hot spot analysis.</param>
    protected BaseHotSpotAttributesProvider(IReadOnlyCollection<HotSpotAttribute> attributes)
    {
        // The collection is stored as given, and its order sets the order of the attributes every
        // provider returns.
        Attributes = attributes;
    }

    public abstract IList<HotSpotCheck.Attribute> GetHotSpotAttributes(SifHotSpotJson element);
    public abstract (IList<HotSpotCheck.Attribute> Attributes, IList<AttributeValue> Values) GetHotSpotAttributesByRef(
        SifHotSpotJson element, int index);

    /// <summary>
    /// Retrieves the attribute definitions of the hot spot attributes used by this provider.
    /// </summary>
    /// <returns>A collection with one attribute definition per hot spot attribute. The collection is empty if
    /// the provider has no attributes.</returns>
    public ICollection<AttributeDefinition> GetHotSpotAttributeDefinitions()
    {
        return Attributes.Select(GetHotSpotAttributeDefinition).ToList();
    }

    /// <summary>
    /// Gets the attribute definition for the specified hot spot attribute.
    /// </summary>
    /// <param name="attributeType">The hot spot attribute to retrieve the definition for.</param>
    /// <returns>An <see cref="AttributeDefinition"/> object containing the definition of the specified attribute.</returns>
    protected virtual AttributeDefinition GetHotSpotAttributeDefinition(HotSpotAttribute attributeType)
    {
        // Every attribute is declared as a string, including Alpha, whose data point is built as
        // text that joins the value and its method.
        return new(attributeType.GetDescription(), false, true, "string");
    }

    /// <summary>
    /// Creates the attribute for the specified attribute type, identified by a key built from the type and index.
    /// </summary>
    /// <param name="attributeType">The hot spot attribute to create.</param>
    /// <param name="index">The index used to build the value identifier of the attribute.</param>
    /// <returns>The created attribute.</returns>
    protected HotSpotCheck.Attribute GetHotSpotAttributeWithIndex(HotSpotAttribute attributeType, int index)
    {
        return new(attributeType.GetDescription(), null, GetSimpleHash(attributeType, index));
    }
    /// <summary>
    /// Builds a short key from the capital letters of the description, lowercased, followed by the
    /// index with no separator. For example, "Hot Spot Type" with index 3 gives "hst3". Two
    /// descriptions with the same capitals and the same index give the same key.
    /// </summary>
    internal static string GetSimpleHash( HotSpotAttribute attributeType, int index)
    {
        string _SEPARATOR = "";
        Span<object> prefixes = [Regex.Replace(attributeType.GetDescription(), @"[^A-Z]", "").ToLowerInvariant(), index];
        return string.Join(_SEPARATOR, prefixes);
    }

    protected object? GetDataPoint(SifHotSpotJson element, HotSpotAttribute attributeType)
    {
        // Any missing part of the definition yields an empty piece rather than an exception, so a
        // hot spot with no definition still gives strings such as " " or "[  ;  ;  ]". Attribute
        // types not listed here give null.
        return attributeType switch
        {
            HotSpotAttribute.Alpha => string.Concat(
                element.HotSpotDefinition?.Alpha?.Value.ToString(CultureInfo.InvariantCulture),
                " ",
                element.HotSpotDefinition?.Alpha?.Method),
            HotSpotAttribute.AngularTolerance => string.Concat(
                        RoundedAngle(element.HotSpotDefinition?.AngularTolerance?.Angle),
                        UnitToSymbol(element.HotSpotDefinition?.AngularTolerance?.Unit)
                ),
            HotSpotAttribute.CheckPointId => element.HotSpot.CheckPointId,
            HotSpotAttribute.CheckpointSide => element.HotSpotDefinition?.FatigueCheckPointSide.ToString(),
            HotSpotAttribute.HotSpotMethod => element.HotSpotDefinition?.HotSpotMethod.ToString(),
            HotSpotAttribute.HotSpotType => element.HotSpotDefinition?.HotSpotType.ToString(),
            HotSpotAttribute.WeldNormal => $"[ {element.WeldNormalLine?.Vector?.X.ToString(CultureInfo.InvariantCulture)} ; {element.WeldNormalLine?.Vector?.Y.ToString(CultureInfo.InvariantCulture)} ; {element.WeldNormalLine?.Vector?.Z.ToString(CultureInfo.InvariantCulture)} ]",
            HotSpotAttribute.SnCurve => string.Concat(element.HotSpotDefinition?.SingleSnCurve?.Institution, " ", element.HotSpotDefinition?.SingleSnCurve?.Name),
            _ => default
        };
    }

    /// <summary>
    /// Math.Round uses banker's rounding by default, so 2.5 gives "2" and 3.5 gives "4". A missing
    /// angle gives an empty string.
    /// </summary>
    protected static string RoundedAngle(double? angle) => angle == null
                ? string.Empty
                : Math.Round(angle.Value, 0).ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// A percentage unit is shown by its enum name, not by a symbol, and an unknown or missing unit
    /// adds nothing.
    /// </summary>
    protected static string UnitToSymbol(SesamFatigueAngleUnit? unit) =>
        unit switch
        {
            SesamFatigueAngleUnit.Degree => $"{Deg}".ToString(),
            SesamFatigueAngleUnit.Percentage => $"{unit}",
            _ => string.Empty,
        };
}
