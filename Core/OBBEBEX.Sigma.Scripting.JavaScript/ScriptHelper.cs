/*
 * Compares member names treating only the first character case-insensitively, so "count" matches
 * "Count" but "COUNT" does not match "Count".
 */
using System;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    public class ScriptHelper
    {
        public static bool CompareMemberNames(string name1, string name2)
        {
            if (name1 == name2)
            {
                return true;
            }

            // Lengths must match before indexing, so an empty name never matches a non-empty one;
            // two identical names already returned true above.
            if (name1.Length != name2.Length)
            {
                return false;
            }

            if (char.ToLower(name1[0]) != char.ToLower(name2[0]))
            {
                return false;
            }

            if (name1.Length > 1)
            {
                for (int i = 1; i < name1.Length; i++)
                {
                    if (name1[i] != name2[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
