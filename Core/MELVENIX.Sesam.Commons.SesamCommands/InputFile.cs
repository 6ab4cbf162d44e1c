using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MELVENIX.Sesam.Commons.SesamCommands;

/// <summary>
/// InputFile object to handle states and contents of an input file used in a Sesam workflow.
/// </summary>
public class InputFile
{
    /// <summary>
    /// Fills the template with the parameters.
    /// </summary>
    /// <param name="template">The template.</param>
    /// <param name="parameters">The parameters.</param>
    /// <returns></returns>
    public static string FillTemplate(string template, IDictionary<string, string> parameters)
    {
        // A null dictionary leaves the template unchanged rather than failing.
        return parameters == null
            ? template
            : FillTemplate(template, parameters.ToList());
    }

    /// <summary>
    /// Fills the template with the parameters.
    /// </summary>
    /// <param name="template">The template.</param>
    /// <param name="parameters">The parameters.</param>
    /// <returns></returns>
    public static string FillTemplate(string template, List<KeyValuePair<string, string>> parameters)
    {
        if (parameters != null)
        {
            foreach (var keyValueParam in parameters)
            {
                // Parameters are applied in list order, so a value that itself contains a later
                // placeholder will be replaced again by that later parameter.
                template = FillParameter(template, keyValueParam.Key, keyValueParam.Value);
            }
        }

        return template;
    }
    
    private static string FillParameter(string input, string paramName, string paramValue)
    {
        Match match;
        // The parameter name is inserted into the pattern unescaped, so regex metacharacters in a
        // name change what matches.
        match = Regex.Match(input, "#[.]*" + paramName + "#");
        if (!match.Success)
        {
            // A missing placeholder only logs a warning; the template is returned unchanged for
            // that parameter.
            System.Console.WriteLine("Warning: " + paramName + " not found in template file.");
        }

        while (match.Success)
        {
            string matchValue = match.Value;
            int numPadding = matchValue.Length - paramValue.Length;
            // Values shorter than the placeholder are left-padded with spaces to keep the
            // placeholder's width, e.g. "#RUN#" (5 chars) with "7" becomes "    7"; longer values
            // are inserted as they are, widening the line.
            string paramValueActual = numPadding > 0 ? paramValue.PadLeft(numPadding + paramValue.Length, ' ') : paramValue;
            // Replace swaps every occurrence of this match text at once, not just the current
            // match.
            input = input.Replace(matchValue, paramValueActual);
            match = match.NextMatch();
        }

        return input;
    }
}
