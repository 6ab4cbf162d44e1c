using MELVENIX.Sesam.Core.Jnl.Parser;
using MELVENIX.Sesam.Core.Workflow.Network;
using McMaster.Extensions.CommandLineUtils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sesam.Connector.Commands;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Sesam.Connector.Interfaces.exceptions;
using UnrecognizedCommandParsingException = McMaster.Extensions.CommandLineUtils.UnrecognizedCommandParsingException;

namespace MELVENIX.Sesam.Core.CLI.Commands;

/// <summary>
/// Provides a command base for SESAM Core executions - providing a user API for the Core features.
/// </summary>
/// <see cref="Sesam.Connector.CLI.Program"/>
public abstract class SesamCoreCommandBase : CommandBase
{
    private readonly IConsole console;
    private readonly CommandOption debug;
    private readonly CommandOption sestraPath;

    /// <summary>
    /// Instantiate a SesamCoreCommandBase
    /// </summary>
    /// <param name="console">McMaster.Extensions.CommandLineUtils.IConsole</param>
    protected SesamCoreCommandBase(IConsole console)
    {
        this.console = console;

        debug = Option("-dbg|--debug", "Start debugger", CommandOptionType.NoValue);
        debug.ShowInHelpText = false;
        sestraPath = Option("-sp|--sestra-path <PATH>", "Path to sestra.exe", CommandOptionType.SingleValue);
        sestraPath.ShowInHelpText = false;
    }

    /// <summary>
    /// Console to use for direct output from the API to the user.
    /// </summary>
    protected IConsole Console => console;

    /// <summary>
    /// Whether the debug option is specified.
    /// </summary>
    private bool Debug => debug.Values.Count > 0;

    /// <summary>
    /// The path to the SESTRA executable.
    /// </summary>
    protected string SestraPath => sestraPath.HasValue()
        ? sestraPath.Value()
        : SestraLocator.GetSestraPath();

    /// <summary>
    /// Start the execution.
    /// </summary>
    protected virtual void Execute()
    {
        if (Debug)
        {
            Debugger.Launch();
        }
    }

    /// <summary>
    /// Gets json serializer settings.
    /// </summary>
    /// <returns>JsonSerializerSettings instance.</returns>
    protected JsonSerializerSettings GetJsonSerializerSettings()
    {
        return new JsonSerializerSettings
        {
            MissingMemberHandling = MissingMemberHandling.Ignore
        };
    }

    /// <summary>
    /// Reads an analysis input from json string.
    /// </summary>
    /// <typeparam name="T">Analysis input type.</typeparam>
    /// <param name="inputJson">Analysis input json string.</param>
    /// <param name="inputFile">Analysis input file path.</param>
    /// <returns>Deserialized analysis input instance.</returns>
    protected T DeserializeAnalysisInput<T>(string inputJson, string inputFile)
    {
        try
        {
            // The unknown-property check runs first so the warning is logged even if
            // deserialization then fails.
            CheckUnmappedProperties<T>(inputJson, inputFile);
            // Unknown members are ignored during deserialization; CheckUnmappedProperties warns
            // about them instead.
            return JsonConvert.DeserializeObject<T>(inputJson, GetJsonSerializerSettings());
        }
        catch (JsonException e)
        {
            var errorMessage = "Error in input file " + inputFile + ": " + e.Message;
            Logger.LogError(errorMessage);
            throw new ExceptionWithErrorCode(e, -100, errorMessage);
        }
    }

    private void CheckUnmappedProperties<T>(string inputJson, string inputFile)
    {
        try
        {
            var jObject = JObject.Parse(inputJson);
            // Names are compared case-insensitively, so "abc" and "ABC" both match a property Abc.
            var targetProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            
            // Collect all valid property names from the target class
            foreach (var prop in typeof(T).GetProperties())
            {
                targetProperties.Add(prop.Name);
                var jsonPropertyAttr = prop.GetCustomAttribute<JsonPropertyAttribute>();
                // Both the CLR name and any JsonProperty name are accepted, so either spelling in
                // the input is not flagged.
                if (jsonPropertyAttr != null && !string.IsNullOrEmpty(jsonPropertyAttr.PropertyName))
                {
                    targetProperties.Add(jsonPropertyAttr.PropertyName);
                }
            }

            // Find unmapped properties in the JSON
            var unmappedProperties = jObject.Properties()
                .Where(prop => !targetProperties.Contains(prop.Name))
                .Select(prop => prop.Name)
                .ToList();

            if (unmappedProperties.Count > 0)
            {
                Logger.WriteLine($"WARNING: The following properties in {new FileInfo(inputFile).Name} are not recognized and were ignored: " +
                    string.Join(", ", unmappedProperties) + ". " +
                    "Please check the property names and correct any typos.", true);
            }
        }
        catch (JsonReaderException)
        {
            // Invalid JSON - let the actual deserialization handle this error
        }
    }
}
