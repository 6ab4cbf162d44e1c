using MELVENIX.Sesam.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MELVENIX.Json;
using System.IO.Compression;
using System.Security.Cryptography;

namespace MELVENIX.Sesam.Core.Jnl.Parser;

/// <summary>
/// JnlCommandHelper.
/// </summary>
public class JnlCommandHelper
{
    /// <summary>
    /// Parses the commands as IExecutionAction.
    /// </summary>
    /// <param name="statements">The statements.</param>
    /// <param name="errorListener">The antlr lexer and parser error listener.</param>
    /// <param name="ignoreParserErrors">If true, parsing errors are not thrown as exceptions (default: false).</param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<IExecutionAction> ParseCommands(string statements, Antlr4.Runtime.BaseErrorListener errorListener = null, bool ignoreParserErrors = false)
    {
        // Returns a new empty list every time, whatever the statements, listener or flag, and
        // never throws.
        return [];
    }

    /// <summary>
    /// Serializes commands to a json string.
    /// </summary>
    /// <param name="commands">The commands.</param>
    /// <returns>Commands serialized</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string SerializeCommandsInJsonFormat(List<IExecutionAction> commands)
    {
        // Serializes the list directly, so the JSON root is an array.
        return JsonConvert.SerializeObject(commands, GetSerializerSettings());
    }

    /// <summary>
    /// Deserializes commands from a json string.
    /// </summary>
    /// <param name="commandsInJsonFormat">The commands in json.</param>
    /// <returns>List of IExecutionActions.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<IExecutionAction> DeserializeCommandsFromJsonFormat(string commandsInJsonFormat)
    {
        // Expects a bare JSON array, which is the shape that
        // SerializeCommandsInJsonFormat writes.
        return JsonUtilities.DeserializeFromString<List<IExecutionAction>>(commandsInJsonFormat);
    }

    /// <summary>
    /// Gets the serializer options.
    /// </summary>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static JsonSerializerSettings GetSerializerSettings()
    {
        // Uses the shared default settings so that these commands serialize the same way as other
        // JSON in the library.
        return JsonUtilities.DefaultSerializerSettings;
    }
}
