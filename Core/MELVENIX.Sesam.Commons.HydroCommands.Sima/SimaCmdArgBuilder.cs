/*
 * Turns two JSON objects into one argument string for the Sima runner. Each object is deserialized
 * to a dictionary, and every value goes through HandleValue. Scalars become key=value pairs.
 * Nested objects are either resolved as file specifications to paths or flattened recursively.
 * Anything else is dropped. Paths depend on the constructor's working directory and on the process
 * current directory at call time.
 */
using System.Collections;
using System.Reflection;

using MELVENIX.One.Workflow.CommandModel.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MELVENIX.Sesam.Commons.HydroCommands.Sima;

public class SimaCmdArgBuilder
{
    private readonly JObject inputs;
    private readonly JObject commands;
    private readonly string workingDirectory;

    public SimaCmdArgBuilder(JObject inputs, JObject commands, string workingDirectory)
    {
        this.inputs = inputs;
        this.commands = commands;
        this.workingDirectory = workingDirectory;
    }

    public string GetArguments()
    {
        // Only the inputs get the separator, so commands {"a":1} with inputs {"x":2,"y":"z"} yield
        // `a=1  input="x=2; y=z; "`.
        string seperator = ";";
        string inputsAsString = GetTaskCommandLineArguments(inputs.ToString(), seperator);
        string commandsAsString = GetTaskCommandLineArguments(commands.ToString());
        var commandsListString = string.Empty;
        if (!string.IsNullOrEmpty(inputsAsString))
        {
            commandsListString = $" input=\"{inputsAsString}\"";
        }

        return $"{commandsAsString}{commandsListString}";
    }

    private static string TaskWorkingDirectory()
    {
        return Environment.CurrentDirectory;
    }

    private static string FormatValue(string key, object value, string? separator)
    {
        // Dash keys give flag and value with no '=' or separator: ("-f", 3) gives "-f 3 ", but
        // ("n", 3, ";") gives "n=3; ".
        return !key.StartsWith("-") ? $"{key}={value}{separator} " : $"{key} {value} ";
    }

    private static bool IsPrimitiveValueTypeOrString(object value)
    {
        Type? valueType = value?.GetType();
        return valueType != null && (valueType.IsPrimitive || valueType.IsValueType || value is string);
    }

    private string GetTaskCommandLineArguments(string commandsJson, string? separator = null)
    {
        var result = string.Empty;
        // Nested objects arrive as JObject and arrays as JArray, and a null result gives an empty
        // string.
        Dictionary<string, object>? dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(commandsJson);

        if (dict == null)
        {
            return result;
        }

        foreach (string key in dict.Keys)
        {
            object value = dict[key];
            result += HandleValue(key, value, separator);
        }

        return result;
    }

    /// <summary>
    /// Nulls and arrays match neither case, so they add nothing to the arguments.
    /// </summary>
    private string HandleValue(string key, object value, string? separator) => value switch
    {
        _ when IsPrimitiveValueTypeOrString(value) => FormatValue(key, value, separator),
        JObject jObject => HandleJObject(key, jObject, separator),
        _ => string.Empty
    };

    /// <summary>
    /// Yields default unless the JSON holds every public property of T, matched case-insensitively.
    /// Type-name metadata is ignored when deserializing.
    /// </summary>
    private static T? GetObjectFromJObject<T>(JToken jObject) where T : new()
    {
        var obj = new T();

        IEnumerable<string> objectProperties = obj.GetType().GetProperties().Select(m => m.Name);
        var jObjectDictionary = new Dictionary<string, JToken>(jObject.ToObject<IDictionary<string, JToken>>() ?? throw new InvalidOperationException(), StringComparer.CurrentCultureIgnoreCase);

        // Put their respective properties in a list and check if all classes member's are in the dictionary.
        if (!objectProperties.All(jObjectDictionary.ContainsKey))
        {
            obj = default;
            return obj;
        }

        JsonSerializer settings = JsonSerializer.CreateDefault(new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None });
        return jObject.ToObject<T>(settings);
    }

    /// <summary>
    /// A non-file object is flattened without separator into the value, e.g. {"opts":{"a":1}} with
    /// ";" gives "opts=a=1 ; ".
    /// </summary>
    private string HandleJObject(string key, JObject jObject, string? separator) => GetObjectFromJObject<FileSpecification>(jObject) switch
    {
        FileSpecification => FormatValue(key, GetFilePath(jObject.ToObject<FileSpecification>()!), separator),
        _ => FormatValue(key, GetTaskCommandLineArguments(jObject.ToString()), separator)
    };

    private string LoadCasePath()
    {
        string sepratedPath = workingDirectory.Replace('\\', Path.DirectorySeparatorChar);
        return Path.Combine(TaskWorkingDirectory(), sepratedPath);
    }

    private string GetFilePath(FileSpecification file)
    {
        string localFilePath = LoadCasePath();
        string filePath;

        // A non-empty Directory resolves against the current directory, not the load case. With no
        // Directory, current directory /work, working directory "case1" and Filename "m.txt", the
        // result is /work/case1/m.txt.
        if (file.SharedFolder)
        {
            string? sharedFilesDirectory = Environment.GetEnvironmentVariable("OC_SHARED_FOLDER");

            if (string.IsNullOrEmpty(sharedFilesDirectory))
            {
                throw new InvalidOperationException("Shared files directory not set.");
            }

            filePath = Path.Combine(sharedFilesDirectory, file.Directory);
        }
        else if (!string.IsNullOrEmpty(file.Directory))
        {
            filePath = Path.Combine(TaskWorkingDirectory(), file.Directory);
        }
        else
        {
            filePath = localFilePath;
        }

        return Path.Combine(filePath, file.Filename).Replace('\\', Path.DirectorySeparatorChar);
    }
}
