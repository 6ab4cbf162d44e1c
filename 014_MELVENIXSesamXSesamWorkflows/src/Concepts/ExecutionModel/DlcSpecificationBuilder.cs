/*
 * Turns a JSON template into a DLC specification object by round-tripping it through a typed TSpec
 * and merging the result back. Build defers all work into a Lazy, so the file is read, and any
 * read or parse exception is thrown, only when Value is first accessed.
 */
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.SesamX.SesamWorkflows.Commands.InputFile;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

// Reads a JSON template, deserializes it into a C# specification,
// applies runtime parameters, optionally restores user-customised property values,
// then deep-merges the result back into the template to preserve its other content.
internal static class DlcSpecificationBuilder
{
    /// <summary>
    /// Allows NaN and Infinity literals, and skips template properties that TSpec lacks instead of
    /// failing. Those properties survive because the untyped tree keeps them.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
        UnmappedMemberHandling = JsonUnmappedMemberHandling.Skip,
    };

    public static Lazy<JsonObject> Build<TSpec, TParams>(
        string templateFilePath,
        Func<TemplateParameterPreserver, TParams> buildParameters,
        Action<TSpec, TParams> applyParameters,
        bool preserveUserOverrides = true)
        where TSpec : AnalysisSpecification
    {
        return new Lazy<JsonObject>(() => ReadAndApply(templateFilePath, buildParameters, applyParameters, preserveUserOverrides));
    }

    private static JsonObject ReadAndApply<TSpec, TParams>(
        string templateFilePath,
        Func<TemplateParameterPreserver, TParams> buildParameters,
        Action<TSpec, TParams> applyParameters,
        bool preserveUserOverrides)
        where TSpec : AnalysisSpecification
    {
        var templateJson = File.ReadAllText(templateFilePath);
        var generatedObj = JsonNode.Parse(templateJson)!.AsObject();

        // The same text is parsed twice: once as an untyped tree that keeps every property, and
        // once into TSpec for typed edits.
        var spec = JsonSerializer.Deserialize<TSpec>(templateJson, JsonOptions)!;

        // The preserver sees the template as it was before any parameters are applied.
        // RestoreUserValues runs after applyParameters, so anything it writes wins over the newly
        // applied values.
        var preserver = new TemplateParameterPreserver(generatedObj);
        var p = buildParameters(preserver);
        applyParameters(spec, p);

        if (preserveUserOverrides)
        {
            preserver.RestoreUserValues(spec);
        }

        var specJson = JsonSerializer.Serialize(spec, JsonOptions);
        var specObj = JsonNode.Parse(specJson)!.AsObject();

        // Spec values are merged onto the template tree in place, and that same object is
        // returned.
        JsonMergeHelper.DeepMerge(generatedObj, specObj);

        return generatedObj;
    }
}
