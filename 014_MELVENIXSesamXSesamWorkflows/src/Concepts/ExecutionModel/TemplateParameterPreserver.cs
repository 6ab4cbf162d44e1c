/*
 * The constructor scans a template JSON object and deep-copies each mapped field that holds a
 * non-default value into one of three lists: Sima paths, Morison load-time settings, and the load
 * factors nested under ReconstructionInput. CreateStrippedTemplate serializes a specification and
 * removes those same fields, and CreateTemplateSpecification chooses between the full
 * specification and a lazily built stripped copy. RestoreUserValues later writes the saved values
 * onto an AnalysisSpecification through each mapping's Restore delegate.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

using MELVENIX.Sesam.Core.Messages;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

/// <summary>
/// Preserves user-entered parameter values of a template specification so that
/// they can be restored after the defaults have been applied.
/// </summary>
internal sealed class TemplateParameterPreserver
{
    /// <summary>
    /// Omits null properties from the serialized template and lets NaN or infinity serialize as
    /// named literals instead of failing.
    /// </summary>
    static readonly JsonSerializerOptions StripSerializerOptions = new()
    {
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    /// <summary>
    /// A path counts as a user value only when it is a non-blank string; an empty or
    /// whitespace-only string is treated as unset.
    /// </summary>
    static readonly FieldMapping[] SimaFieldMappings =
    [
        new("SimaForcePath", Restore : (s, n) => s.SimaForcePath = n.GetValue<string>() , IsNonDefault : IsNonWhiteSpacePath),
        new("SimaMotionsPath", Restore : (s, n) => s.SimaMotionsPath = n.GetValue<string>() , IsNonDefault : IsNonWhiteSpacePath),
        new("SimaWavePath", Restore : (s, n) => s.SimaWavePath = n.GetValue<string>() , IsNonDefault : IsNonWhiteSpacePath),
        new("SimaWaveComponentsPath", Restore : (s, n) => s.SimaWaveComponentsPath = n.GetValue<string>() , IsNonDefault : IsNonWhiteSpacePath),
        new("BladedRunPath", Restore : (s, n) => s.BladedRunPath = n.GetValue<string>() , IsNonDefault : IsNonWhiteSpacePath),
        new("SimaDriftMotionsPath", Restore : (s, n) => s.SimaDriftMotionsPath = n.GetValue<string>() , IsNonDefault : IsNonWhiteSpacePath)

    ];

    /// <summary>
    /// Morison time fields default to zero, so a delta of 0.05 is captured while 0 is not.
    /// </summary>
    static readonly FieldMapping[] MorisonFieldMappings =
    [
        new("MorisonLoadTimeInitial", Restore : (s, n) => s.MorisonLoadTimeInitial = AsDouble(n) , IsNonDefault : n => !IsDefault(n, 0d)),
        new("MorisonLoadTimeDelta", Restore : (s, n) => s.MorisonLoadTimeDelta = AsDouble(n) , IsNonDefault : n => !IsDefault(n, 0d)),
        new("MorisonLoadNumberOfSteps", Restore : (s, n) => s.MorisonLoadNumberOfSteps = n.GetValue<int>() , IsNonDefault : n => n.GetValue<int>() != 0)

    ];

    /// <summary>
    /// These names are looked up inside the ReconstructionInput object, not at the top level, and
    /// default to 1, so a factor of 1.5 is captured and 1.0 is not.
    /// </summary>
    static readonly FieldMapping[] LoadFactorFieldMappings =
    [
        new("LoadFactorStatic", Restore : (s, n) =>
        {
            // ReconstructionInput is a nullable value, so it is copied, changed and assigned back;
            // RestoreUserValues calls this only after checking HasValue.
            var i = s.ReconstructionInput!.Value;
            i.LoadFactorStatic = AsDouble(n);
            s.ReconstructionInput = i;
        } , IsNonDefault : n => !IsDefault(n, 1d)),
        new("LoadFactorDynamic", Restore : (s, n) =>
        {
            var i = s.ReconstructionInput!.Value;
            i.LoadFactorDynamic = AsDouble(n);
            s.ReconstructionInput = i;
        } , IsNonDefault : n => !IsDefault(n, 1d))

    ];

    /// <summary>
    /// Computed once from the load-factor mappings, so stripping removes exactly the fields that
    /// can be restored.
    /// </summary>
    static readonly string[] LoadFactorJsonPropertyNames = Array.ConvertAll(LoadFactorFieldMappings, static m => m.JsonPropertyName);


    /// <summary>
    /// Each list pairs a mapping with its detached copy of the template value and is filled in
    /// mapping order by the constructor.
    /// </summary>
    readonly List<(FieldMapping, JsonNode)> savedSimaValues = [];

    readonly List<(FieldMapping, JsonNode)> savedMorisonValues = [];

    readonly List<(FieldMapping, JsonNode)> savedLoadFactorValues = [];


    /// <summary>
    /// Captures all user-provided parameter values from the template JSON.
    /// User values are those that differ from the defaults and aren't empty.
    /// </summary>
    /// <param name="templateJson"> the full AnalysisSpecification JSON node. </param>
    public TemplateParameterPreserver(JsonObject templateJson)
    {
        CaptureUserOverrides(templateJson, SimaFieldMappings, savedSimaValues);
        CaptureUserOverrides(templateJson, MorisonFieldMappings, savedMorisonValues);
        // Load factors are captured only when ReconstructionInput is a JSON object; otherwise that
        // list stays empty.
        if (templateJson["ReconstructionInput"] is JsonObject reconNode)
        {
            CaptureUserOverrides(reconNode, LoadFactorFieldMappings, savedLoadFactorValues);
        }
        HasUserSimaValues = savedSimaValues.Count > 0;
        HasUserMorisonTimeValues = savedMorisonValues.Count > 0;
        HasUserLoadFactorValues = savedLoadFactorValues.Count > 0;
    }


    public bool HasUserLoadFactorValues { get; }

    public bool HasUserMorisonTimeValues { get; }

    public bool HasUserSimaValues { get; }


    /// <summary>
    /// Creates a stripped version of the template for workflow mode, without the preserved parameters.
    /// </summary>
    internal static JsonObject CreateStrippedTemplate<TSpec>(TSpec specification)
    {
        // Round-trips the specification through JSON text to get a mutable node tree from which
        // fields can be removed.
        var parsed = JsonNode.Parse(JsonSerializer.Serialize(specification, StripSerializerOptions))!.AsObject();
        RemoveFields(parsed, SimaFieldMappings);
        RemoveFields(parsed, MorisonFieldMappings);
        if (parsed["ReconstructionInput"] is not JsonObject reconNode)
        {
            return parsed;
        }
        foreach (var name in LoadFactorJsonPropertyNames)
        {
            _ = reconNode.Remove(name);
        }
        return parsed;
    }


    /// <summary>
    /// Creates the template specification for AnalysisSpecificationHandler.
    /// In full mode, returns the full specification.
    /// In workflow mode, returns a lazily created stripped JSON object.
    /// </summary>
    internal static object CreateTemplateSpecification<TSpec>(Lazy<TSpec> fullSpecification, bool isWorkflowMode)
    {
        // Full mode returns the Lazy itself, not its value; workflow mode wraps it, so the full
        // specification is built only when the stripped object is first requested.
        if (!isWorkflowMode)
        {
            return fullSpecification;
        }
        return new Lazy<JsonObject>(() => CreateStrippedTemplate(fullSpecification.Value));
    }


    /// <summary>
    /// Restores the user-provided values that were captured from the template.
    /// </summary>
    public void RestoreUserValues(AnalysisSpecification spec)
    {
        RestoreSavedValues(spec, savedSimaValues);
        RestoreSavedValues(spec, savedMorisonValues);
        // The target spec needs its own ReconstructionInput; without it the saved load factors are
        // dropped, because their Restore delegates read its value.
        if (!spec.ReconstructionInput.HasValue)
        {
            return;
        }
        RestoreSavedValues(spec, savedLoadFactorValues);
    }


    static void CaptureUserOverrides(JsonObject json, FieldMapping[] mappings, List<(FieldMapping, JsonNode)> target)
    {
        foreach (var mapping in mappings)
        {
            if (IsUserOverride(json, mapping, out var value))
            {
                // Deep-cloned so the saved value is not part of the template's node tree and later
                // edits to that tree don't change it.
                target.Add((mapping, value!.DeepClone()));
            }
        }
    }

    static bool IsUserOverride(JsonObject json, FieldMapping mapping, out JsonNode? node)
    {
        // The indexer yields null both for a missing property and for a JSON null, so neither is
        // captured.
        var val = json[mapping.JsonPropertyName];
        if (val is null)
        {
            node = null;
            return false;
        }
        node = val;
        // A value is a user override if it differs from its default
        return mapping.IsNonDefault is null || mapping.IsNonDefault(val);
    }


    static void RestoreSavedValues(AnalysisSpecification spec, List<(FieldMapping, JsonNode)> savedValues)
    {
        foreach (var (mapping, node) in savedValues)
        {
            mapping.Restore(spec, node);
        }
    }


    /// <summary>
    /// Tries double, then int, then long, so nodes holding any of these numeric types convert; the
    /// final GetValue throws when none of them fits.
    /// </summary>
    static double AsDouble(JsonNode node)
    {
        var val = node.AsValue();
        if (val.TryGetValue<double>(out var d))
        {
            return d;
        }
        if (val.TryGetValue<int>(out var i))
        {
            return i;
        }
        if (val.TryGetValue<long>(out var l))
        {
            return l;
        }
        return val.GetValue<double>();
    }

    /// <summary>
    /// Compares within 1e-10, so 1.00000000001 still counts as the default 1.
    /// </summary>
    static bool IsDefault(JsonNode node, double defaultValue) => Math.Abs(AsDouble(node) - defaultValue) < 1e-10;

    static bool IsNonWhiteSpacePath(JsonNode node)
    {
        return !string.IsNullOrWhiteSpace(node.GetValue<string>());
    }


    static void RemoveFields(JsonObject json, FieldMapping[] mappings)
    {
        foreach (var mapping in mappings)
        {
            _ = json.Remove(mapping.JsonPropertyName);
        }
    }


    /// <summary>
    /// Leaving IsNonDefault null makes every present value count as a user override.
    /// </summary>
    private readonly record struct FieldMapping(string JsonPropertyName, Action<AnalysisSpecification, JsonNode> Restore, Func<JsonNode, bool>? IsNonDefault = null)
    {
    }
}
