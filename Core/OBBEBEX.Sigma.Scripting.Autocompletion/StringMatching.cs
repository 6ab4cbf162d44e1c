/*
 * Decides whether a name matches typed text, first by a case-insensitive prefix and then by a
 * prefix of the acronym built from the name's uppercase letters.
 */
using System;

namespace OBBEBEX.Sigma.Scripting.Autocompletion;

public static class StringMatching
{
    public static bool Matches(this string thisString, string otherString)
    {
        if (thisString.StartsWith(otherString, true, System.Globalization.CultureInfo.InvariantCulture))
        {
            return true;
        }
        // This is the fallback for camel-case shorthand: StringMatching gives the acronym SM, so
        // typing sm matches even though the name does not start with it.
        var acronym = thisString.GetAcronym();
        if (!string.IsNullOrEmpty(acronym))
        {
            if (acronym.StartsWith(otherString, true, System.Globalization.CultureInfo.InvariantCulture))
            {
                return true;
            }
        }
        return false;
    }

    public static string GetAcronym(this string thisString)
    {
        var acronym = "";
        foreach (var c in thisString)
        {
            if (char.IsLetterOrDigit(c) || c == '_')
            {
                // Only uppercase letters are kept; digits, underscores and lowercase letters pass
                // the check but add nothing.
                if (char.IsUpper(c))
                {
                    acronym += c;
                }
            }
            else
            {
                // only identifier characters are allowed - anything else yields an empty acronym
                acronym = "";
                break;
            }
        }

        return acronym;
    }
}
