/*
 * Builds a hot-spot fatigue results report for a floating structure and can serialize it to JSON.
 * CreateReportModel checks the input, then runs a fixed chain of steps that each fill one part of
 * the shared report field and return this. Hot spots become properties with fresh GUIDs, stored in
 * propertyMap by checkpoint id. Damage results, grouped per hot spot, are then linked to those
 * GUIDs. Each step relies on state set by earlier ones, so one instance should build one report at
 * a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using MELVENIX.Sesam.Insight.Integrator.HotSpotCheck.AttributeProviders;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.Wind.DamageResults.Floating;

namespace MELVENIX.Sesam.Insight.Integrator.HotSpotCheck;

public sealed class FloatingDamageReportGenerator
{
    private ResultsReport report;
    /// <summary>
    /// Checkpoint id to property GUID. It is filled while hot spots are added and read when results
    /// are linked, so hot spots must be added first.
    /// </summary>
    private Dictionary<int, Guid> propertyMap;
    /// <summary>
    /// False puts attribute values inline on each property. True collects them into
    /// report.AttributeValues and leaves references on the properties.
    /// </summary>
    private bool useAttributeValuesByReferenceStrategy;
    private FloatingFlsReportData reportData;
    private IHotSpotAttributeProvider attributeProvider;
    private readonly HotSpotAttributesProviderFactory attributesProviderFactory = new();
    /// <summary>
    /// Resets every per-report field, so one instance can be reused across calls. The attribute
    /// provider is picked by report type and given the default attribute list.
    /// </summary>
    private FloatingDamageReportGenerator Initialize(FloatingFlsReportData data, bool attributeValuesByReferenceStrategy)
    {
        report = new ResultsReport { Version = "2.0" };
        reportData = data;
        propertyMap = new Dictionary<int, Guid>();
        useAttributeValuesByReferenceStrategy = attributeValuesByReferenceStrategy;
        attributeProvider = attributesProviderFactory.GetAttributeProvider(data.FloatingFlsReportType, DefaultHotSpotAttributes);
        return this;
    }

    /// <summary>
    /// A null options argument falls back to DefaultJsonSerializerOptions.
    /// </summary>
    public string CreateReportJson(FloatingFlsReportData floatingFlsReportData, IEnumerable<SifHotSpotJson> hotSpotsData, JsonSerializerOptions jsonSerializerOptions = null, bool useAttributeValuesByRefStrategy = false)
    {
        var reportModel = CreateReportModel(floatingFlsReportData, hotSpotsData, useAttributeValuesByRefStrategy);
        jsonSerializerOptions ??= DefaultJsonSerializerOptions();
        return JsonSerializer.Serialize(reportModel, jsonSerializerOptions);
    }

    /// <summary>
    /// Camel-case names, indented output and enums written as names. Nulls are skipped, so null
    /// members such as a Result's fourth argument or a Table's Name are left out of the JSON.
    /// </summary>
    internal static JsonSerializerOptions DefaultJsonSerializerOptions()
    {
        return new JsonSerializerOptions
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() }
        };
    }

    internal ResultsReport CreateReportModel(FloatingFlsReportData floatingFlsReportData, IEnumerable<SifHotSpotJson> hotSpotsData, bool useAttributeValuesByRefStrategy = false)
    {
        // A null input is rejected before any state is touched.
        if (floatingFlsReportData == null)
        {
            throw new ArgumentException("Floating FLS data is required!");
        }

        // Only HotSpotPlate and HotSpotMultiDirectional pass; any other type throws here, before
        // Initialize runs.
        if (floatingFlsReportData.FloatingFlsReportType != FloatingFlsReportType.HotSpotPlate &&
            floatingFlsReportData.FloatingFlsReportType != FloatingFlsReportType.HotSpotMultiDirectional)
        {
            throw new NotSupportedException($"Report type {floatingFlsReportData.FloatingFlsReportType} is not supported.");
        }

        // The order matters: results need propertyMap from AddHotspotsData, and all steps need the
        // provider and fields set by Initialize.
        return Initialize(floatingFlsReportData, useAttributeValuesByRefStrategy)
            .AssignAttributeDefinitions()
            .DefineResultSets()
            .AddHotspotsData(hotSpotsData)
            .AddFatigueResults()
            .ReturnGeneratedReport();
    }

    // Define the result sets used in the report and associate them with the corresponding result set types
    private FloatingDamageReportGenerator DefineResultSets()
    {
        // Because of the type check in CreateReportModel, this is always the name of the report's
        // own type.
        string resultSetTypeName = reportData.FloatingFlsReportType == FloatingFlsReportType.HotSpotPlate ? FloatingFlsReportType.HotSpotPlate.ToString() : FloatingFlsReportType.HotSpotMultiDirectional.ToString();
        const string resultSetType = "FLS";
        const string entity = "Plates";
        // The single result set carries reportData.Guid, the same Guid every Result later uses to
        // point back to it.
        ResultSet result = new(reportData.Label, reportData.Description, reportData.Guid);
        report.ResultSetTypes = [
            new ResultSetType(resultSetType, resultSetTypeName, entity, [result])
        ];
        return this;
    }

    private FloatingDamageReportGenerator AssignAttributeDefinitions()
    {
        report.AttributeDefinitions = attributeProvider.GetHotSpotAttributeDefinitions();
        return this;
    }

    private FloatingDamageReportGenerator AddHotspotsData(IEnumerable<SifHotSpotJson> hotspotsMetaData)
    {
        return !useAttributeValuesByReferenceStrategy
            ? AddHotspotsDataWithAttributeValues(hotspotsMetaData)
            : AddHotspotsDataWithAttributeReference(hotspotsMetaData);

    }

    /// <summary>
    /// A new collection is built on each access, so callers cannot change a shared list.
    /// </summary>
    public static System.Collections.ObjectModel.ReadOnlyCollection<HotSpotAttribute> DefaultHotSpotAttributes => new([
            HotSpotAttribute.CheckPointId,
            HotSpotAttribute.WeldNormal,
            HotSpotAttribute.CheckpointSide,
            HotSpotAttribute.HotSpotType,
            HotSpotAttribute.HotSpotMethod,
            HotSpotAttribute.AngularTolerance,
            HotSpotAttribute.Alpha,
            HotSpotAttribute.SnCurve
    ]);

    private FloatingDamageReportGenerator AddHotspotsDataWithAttributeValues(IEnumerable<SifHotSpotJson> hotspotsMetaData)
    {
        report.Properties = [];
        hotspotsMetaData.ToList().ForEach(element =>
        {
            var propertyGuid = Guid.NewGuid();
            // TryAdd keeps the first GUID when checkpoint ids repeat. Later hot spots with that id
            // still become properties, but damage results can only link to the first one.
            propertyMap.TryAdd(element.HotSpot.CheckPointId, propertyGuid);
            report.Properties.Add(new Property(
                element.Name,
                new Coordinate3D(
                    element.HotSpot.Coordinates.X,
                    element.HotSpot.Coordinates.Y,
                    element.HotSpot.Coordinates.Z),
                propertyGuid,
                attributeProvider.GetHotSpotAttributes(element)));
        });
        return this;
    }

    private FloatingDamageReportGenerator AddHotspotsDataWithAttributeReference(IEnumerable<SifHotSpotJson> hotspotsMetaData)
    {
        report.Properties = [];
        report.AttributeValues = [];
        // Zero-based position of the hot spot, passed to the provider. For example, the third hot
        // spot gets 2.
        var index = 0;
        hotspotsMetaData.ToList().ForEach(element =>
        {
            var propertyGuid = Guid.NewGuid();
            propertyMap.TryAdd(element.HotSpot.CheckPointId, propertyGuid);
            (IEnumerable<Attribute> attributes, IEnumerable<AttributeValue> attributeValues) =
                attributeProvider.GetHotSpotAttributesByRef(element, index);
            // The cast needs the provider's attributes to already be an ICollection<Attribute>;
            // otherwise it throws InvalidCastException.
            var property = new Property(element.Name, new Coordinate3D(element.HotSpot.Coordinates.X, element.HotSpot.Coordinates.Y, element.HotSpot.Coordinates.Z), propertyGuid, (ICollection<Attribute>)attributes);
            report.Properties.Add(property);
            // Values are appended in hot spot order, following the same index sequence.
            attributeValues.ToList().ForEach(e => report.AttributeValues.Add(e));
            index++;

        });
        return this;
    }

    private FloatingDamageReportGenerator AddFatigueResults()
    {
        report.Results = [];
        // Groups are formed by HotspotName, but the property is found through the first entry's
        // CheckpointId. If that id was not among the hot spots, the lookup throws
        // KeyNotFoundException. An empty DamageResults gives an empty Results list.
        reportData.DamageResults.GroupBy(e => e.HotspotName).ToList().ForEach(hotspotGroup =>
        {
            var gridResults = hotspotGroup.ToList();
            var first = gridResults.First();
            // The worst damage in the group is reported. For example, entries with 0.1 and 0.3
            // give 0.3.
            var maximumDamage = gridResults.Max(e => e.Damage);
            // The multi-directional type gets the extra damage sector column. The plate type gets
            // the two-column table.
            report.Results.Add(new Result(
                reportData.Guid,
                propertyMap[first.CheckpointId],
                maximumDamage,
                null,
                reportData.FloatingFlsReportType == FloatingFlsReportType.HotSpotMultiDirectional ? GetExtendedDamageResultsTable(gridResults) : GetDamageResultsTable(gridResults)));
        });

        return this;
    }

    internal static Table GetDamageResultsTable(IEnumerable<FatigueDamageResultModel> results)
    {
        // One row per result: plate side and damage, in the order the group was given.
        return new Table(new string[] { "Plate Side", "Damage" }, results.Select(e => new object[] { e.PlateSide, e.Damage }));
    }
    internal static Table GetExtendedDamageResultsTable(IEnumerable<FatigueDamageResultModel> results)
    {
        // Same rows as the plain table, with DominatingDamageType shown as the "Damage Sector"
        // column between them.
        return new Table(new string[] { "Plate Side", "Damage Sector", "Damage" }, results.Select(e => new object[] { e.PlateSide, e.DominatingDamageType, e.Damage }));
    }

    private ResultsReport ReturnGeneratedReport()
    {
        return report;
    }
}
