using OBBEBEX.One.TaskExecution.ExecutionModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace MELVENIX.SesamX.SesamWorkflows.Commands.InputFile;

/// <summary>
/// Task implementation for InputFileCommand.
/// Contains the executable logic that generates a JSON input file for Sesam analysis.
/// </summary>
public partial class InputFileTask : ExecutableTaskBase<InputFileContext>
{
    /// <summary>
    /// Pre-computed serializer options shared across all InputFileTask instances.
    /// Reused to avoid repeated JsonSerializerOptions allocation and reflection metadata resolution.
    /// </summary>
    private static readonly JsonSerializerOptions CachedJsonOptions = new JsonSerializerOptions
    {
        WriteIndented = true,
        NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
    };

    /// <summary>
    /// Regex to find Windows paths with escaped backslashes in JSON (e.g. "C:\\path\\to\\file").
    /// JsonSerializer escapes backslashes in string values.
    /// This pattern matches quoted Windows paths with escaped backslashes.
    /// </summary>
    private static readonly Regex PathRegex = PathExpression();

    protected override void ExecuteTask(IScope scope, InputFileContext data)
    {
        // The parent folder is created first so that writing to a nested InputFileName does not
        // fail.
        var inputFilePath = Path.Combine(data.WorkingDirectory, data.InputFileName);

        var directory = Path.GetDirectoryName(inputFilePath);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        string serializedJson = SerializeSpecification(GetSpecification(data));
        // The file gets the escaped JSON; only the console copy has its path backslashes
        // unescaped, so that copy may not be valid JSON.
        System.IO.File.WriteAllText(inputFilePath, serializedJson);
        System.Console.WriteLine(UnescapePathsInJson(serializedJson));
    }

    /// <summary>
    /// Un-escapes backslashes in Windows paths within JSON text.
    /// JsonSerializer outputs "\\" for a single "\" in string values.
    /// Converts "C:\\path\\file" to "C:\path\file".
    /// </summary>
    private static string UnescapePathsInJson(string json)
    {
        // Only quoted values that start with a drive letter are changed, e.g. "C:\\\\a\\\\b"
        // prints as C:\a\b without the quotes.
        return PathRegex.Replace(json, match =>
        {
            return match.Groups["path"].Value.Replace("\\\\", "\\");
        });
    }

    /// <summary>
    /// Serializes the specification context to JSON with proper settings.
    /// Preserves the original type when possible - no reflection or property copying needed.
    /// </summary>
    private static string SerializeSpecification(object specification)
    {
        // If already a JsonObject, serialize it directly
        if (specification is JsonObject jsonObject)
        {
            // Null members are removed from the caller's JsonObject in place, because
            // WhenWritingNull does not apply to JsonObject nodes.
            StripNullProperties(jsonObject);
            return jsonObject.ToJsonString(CachedJsonOptions);
        }

        // The runtime type is used so that members of derived types are written, not just those of
        // the declared object type.
        return JsonSerializer.Serialize(specification, specification.GetType(), CachedJsonOptions);
    }

    /// <summary>
    /// Recursively removes properties that are JSON null from a JsonObject tree.
    /// </summary>
    private static void StripNullProperties(JsonObject jsonObject)
    {
        // Keys are collected first and removed afterwards, because removing them while enumerating
        // would invalidate the enumerator.
        var nullKeys = new List<string>();

        foreach (var (key, node) in jsonObject)
        {
            if (node == null)
            {
                nullKeys.Add(key);
            }
            else if (node is JsonObject childObj)
            {
                // Only nested objects are visited; nulls inside arrays, and objects within arrays,
                // are kept.
                StripNullProperties(childObj);
            }
        }

        foreach (var key in nullKeys)
        {
            jsonObject.Remove(key);
        }
    }

    /// <summary>
    /// A Lazy&lt;T&gt; is unwrapped through reflection, which forces its value to be created here;
    /// any other object is returned unchanged.
    /// </summary>
    private static object GetSpecification(InputFileContext data)
    {
        var specification = data.Specification;
        var type = specification.GetType();
        if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Lazy<>))
        {
            return specification;
        }

        var valueProperty = specification.GetType().GetProperty("Value");
        if (valueProperty != null)
        {
            specification = valueProperty.GetValue(specification);
        }
        else
        {
            throw new InvalidOperationException("Unable to retrieve the Value property from Lazy<T>.");
        }

        return specification;
    }

    [GeneratedRegex("\"(?<path>[a-zA-Z]:\\\\\\\\(?:[^\"]+\\\\\\\\)*[^\"]+)\"", RegexOptions.Compiled)]
    private static partial Regex PathExpression();
}

/// <summary>
/// Merges modified into original in place.
/// </summary>
internal static class JsonMergeHelper
{
    /// <summary>
    /// Objects present on both sides are merged key by key; every other value overwrites, including
    /// null, and is deep-cloned so that no node gets two parents.
    /// </summary>
    internal static void DeepMerge(JsonObject original, JsonObject modified)
    {
        foreach (var (modifiedKey, modifiedValue) in modified)
        {
            var originalValue = original[modifiedKey] as JsonObject;
            if (originalValue != null && modifiedValue is JsonObject modifiedObject)
            {
                DeepMerge(originalValue, modifiedObject);
                continue;
            }
            original[modifiedKey] = modifiedValue?.DeepClone();
        }
    }
}
