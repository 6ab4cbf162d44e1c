/*
 * Immutable records that group result sets by category, plus single results that point to a result
 * set and a property definition by Guid.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.Insight.Integrator.HotSpotCheck;

public record ResultSetType(
    string Category,
    string SubCategory,
    string AppliesOn,
    ICollection<ResultSet> ResultSets);

public record ResultSet(
    string Name,
    string Description,
    Guid Id   
   );

/// <summary>
/// Only the two reference Guids get shortened JSON names. The other members keep the serializer's
/// default naming.
/// </summary>
public record Result(
    [property: JsonPropertyName("rsRef")]
    Guid ResultSetRef,
    [property: JsonPropertyName("pRef")]
    Guid PropertyDefinitionRef,
    double Value,
    object Metadata, 
    Table Table);
