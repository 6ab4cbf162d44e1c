/*
 * Immutable records for attribute definitions, attribute values, and properties that sit at a 3D
 * position and carry a collection of attributes.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Insight.Integrator.HotSpotCheck;

public record AttributeDefinition(string DefinitionName, bool EnableColorCoding, bool ShowAttributeName, string Type);

public record AttributeValue(string ValueId, object Value, object Metadata = null, Table TableMetaData = null);

public record Property(
    string Name,
    Coordinate3D Position,
    System.Guid PropertyId,
    ICollection<Attribute> Attributes);

/// <summary>
/// Every member except DefinitionName defaults to null, so an attribute can name a definition
/// without carrying a value.
/// </summary>
public record Attribute(
    string DefinitionName,
    object Value = null,
    string ValueId = null,
    object Metadata = null,
    Table TableMetaData = null);
