using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace OBBEBEX.Sigma.IO;

/// <summary>
///     A simple helper enabling program start parameters to be read and extracted.
/// </summary>
/// <code>
///   CommandLine args = new CommandLine(arguments);
///   Console.WriteLine("Arguments in and their parsed values");
///   foreach (KeyValuePair&lt;string, string&gt; parameter in args.Parameters)
///   {
///      Console.WriteLine($"{parameter.Key}  =  {parameter.Value}");
///   }
///  Console.ReadKey();
/// </code>
public class CommandLine
{
    /// <summary>
    ///     Store the arguments as key=value, or key=default if the argument(s) were missing
    /// </summary>\
    public Dictionary<string, string> Parameters { get; private set; }

    /// <summary>
    /// Throws KeyNotFoundException when the name was not given.
    /// </summary>
    public string this[string name] => Parameters[name];

    public string GetValue(string name, string defaultValue) =>
        Parameters.ContainsKey(name) ? Parameters[name] : defaultValue;

    /// <summary>
    /// Accepts only "true" or "false" in any case. Any other text throws FormatException.
    /// </summary>
    public bool GetValue(string name, bool defaultValue) =>
        Parameters.ContainsKey(name) ? Convert.ToBoolean(this[name]) : defaultValue;

    /// <summary>
    /// Invariant culture makes "1.5" read the same on every machine. Text that is not a number
    /// throws.
    /// </summary>
    public double GetValue(string name, double defaultValue) =>
        Parameters.ContainsKey(name) ? double.Parse(this[name], CultureInfo.InvariantCulture) : defaultValue;

    public int GetValue(string name, int defaultValue) =>
        Parameters.ContainsKey(name) ? int.Parse(this[name]) : defaultValue;

    /// <summary>
    /// Enum names match case-insensitively. A missing or unparseable value returns the default
    /// instead of throwing.
    /// </summary>
    public T GetValue<T>(string name, T defaultValue) where T : struct, IConvertible
    {
        if (!typeof(T).IsEnum)
        {
            throw new ArgumentException("T must be an enumerated type");
        }

        if (Parameters.TryGetValue(name, out var value) && Enum.TryParse<T>(value, true, out var v))
        {
            return v;
        }

        return defaultValue;
    }

    public CommandLine(IEnumerable<string> arguments)
    {
        // Keys compare case-sensitively, so -Out and -out become separate entries.
        Parameters = new Dictionary<string, string>();

        // Splits off a leading "-", "--" or "/" and the first "=" or ":", giving at most 3 parts.
        // For example, "--Param1:value1" gives "", "Param1", "value1"; "/Param3" gives "",
        // "Param3"; "--a:b:c" gives "", "a", "b:c".
        var parameterRegex = new Regex("^-{1,2}|^/|=|:", RegexOptions.IgnoreCase);
        // Strips at most one quote at each end. For example, "\"value4 ecc.\"" becomes value4 ecc.
        var removeEnclosingQuotesRegex = new Regex("^['\"]?(.*?)['\"]?$", RegexOptions.IgnoreCase);
        string currArgName = null;

        foreach (var arg in arguments)
        {
            // param(s) can be in
            // Param1 Param2 value1 value2
            // Param1 value2 Param2 value2
            // Param1=value1 Param2=value2
            // Param1:value1 Param2:value2
            // Param1=value1 Param2:value2 Param3=value3 Param5=300
            // /Param1:value1 Param2 /Param3=value3 -Param4:value4
            // --Param1:value1 Param2 --Param3=value3 -Param4:value4
            // -Param1:value1 Param2 /Param3=value3 -Param4:value4
            // '-Param1:value1 ecc.' "-Param2:value2 ecc." "--Param3:value3 ecc." '/Param4:"value4 ecc."' → enclosing quotes will be ignored
            // Valid values can also contain whitespace such as "value1 ecc.", these must be enclosed in double quotes
            // While a key waits for its value, an argument with no leading "-" or "/", or a negative
            // number, is that value whole, even with a ":" or "=" in it, such as a drive path or a URL.
            var parts = currArgName != null && (!arg.StartsWith('-') && !arg.StartsWith('/') || double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                ? new[] { arg }
                : parameterRegex.Split(arg, 3);
            if (parts.Length > 1 && parts[0].Length > 0)
            {
                // An unprefixed key=value or key:value has no empty leading part, so add one.
                var keyValue = parameterRegex.Split(arg, 2);
                parts = new[] { string.Empty, keyValue[0], keyValue[1] };
            }

            // The part count decides the role: 1 is a value for the pending key, 2 is a key, and 3
            // is a key with its value.
            switch (parts.Length)
            {
                // value
                case 1:
                    // current argument without value
                    if (currArgName != null)
                    {
                        // A repeated key keeps its first value. Later values are dropped.
                        if (!Parameters.ContainsKey(currArgName))
                        {
                            parts[0] = removeEnclosingQuotesRegex.Replace(parts[0], "$1");
                            Parameters.Add(currArgName, parts[0]);
                        }

                        currArgName = null;
                    }

                    break;
                // key
                case 2:
                    // current argument without value, i.e. previous arg
                    if (currArgName != null)
                    {
                        // A key followed directly by another key is a switch and gets "true".
                        Parameters.TryAdd(currArgName, "true");
                    }

                    // keep key and set current argument to key
                    currArgName = parts[1];
                    break;
                // key:value, key=value
                case 3:
                    // current argument without value, i.e. previous arg
                    if (currArgName != null)
                    {
                        Parameters.TryAdd(currArgName, "true");
                    }

                    currArgName = parts[1];
                    if (!Parameters.ContainsKey(currArgName))
                    {
                        // remove enclosing quotes from value
                        parts[2] = removeEnclosingQuotesRegex.Replace(parts[2], "$1");
                        Parameters.Add(currArgName, parts[2]);
                    }

                    currArgName = null;
                    break;
            }
        }

        // check if the last Parameter was a standalone, i.e switch
        if (currArgName != null)
        {
            // A trailing key with no value is also a switch set to "true".
            Parameters.TryAdd(currArgName, "true");
        }
    }
}
