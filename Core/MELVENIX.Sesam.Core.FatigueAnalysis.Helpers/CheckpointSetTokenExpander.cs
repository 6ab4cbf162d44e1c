using System;
using System.Collections.Generic;
using System.Globalization;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Helpers;

/// <summary>
/// Expands the token list of a SESTRA <c>CHECKPOINT-SET</c> directive into the union
/// of referenced checkpoint IDs.
/// </summary>
/// <remarks>
/// <para>
/// A <c>CHECKPOINT-SET</c> directive in a SESTRA-style script names a set by a sequence
/// of tokens; each token is either a literal checkpoint ID, an inclusive range
/// <c>"start-end"</c>, or the keyword <c>ALL</c>.
/// </para>
/// <para>
/// Expansion rules:
/// </para>
/// <list type="bullet">
///   <item><description>Empty or null token list → returns <c>null</c> (semantically equivalent to no filter — "all checkpoints on the setting structure").</description></item>
///   <item><description>Any token equal to <c>"ALL"</c> (case-insensitive) → returns <c>null</c>; the entire token list is treated as a no-filter marker, regardless of any other tokens present.</description></item>
///   <item><description>Range token <c>"start-end"</c> → integers in [start, end] inclusive. Reversed ranges throw <see cref="ArgumentException"/>.</description></item>
///   <item><description>Single integer token → that ID directly. Non-integer tokens (other than the handled cases above) throw <see cref="ArgumentException"/>.</description></item>
///   <item><description>Blank tokens are skipped.</description></item>
/// </list>
/// <para>
/// Plain <c>int.TryParse</c> accepts negative numbers (e.g. <c>"-5"</c>); the range-detection
/// path uses <see cref="string.IndexOf(char, int)"/> from index 1 so a leading minus sign in a
/// single ID does not get treated as a range separator.
/// </para>
/// </remarks>
public static class CheckpointSetTokenExpander
{
    /// <summary>
    /// Expand the token list of a <c>CHECKPOINT-SET</c> directive into the union of referenced
    /// checkpoint IDs. Returns <c>null</c> when the directive should be interpreted as a no-filter
    /// marker (empty/null list or presence of <c>ALL</c>).
    /// </summary>
    /// <param name="tokens">All tokens following the set name on the directive line.</param>
    /// <returns>Set of checkpoint IDs, or <c>null</c> for the no-filter interpretation.</returns>
    public static HashSet<int> Expand(IReadOnlyList<string> tokens)
    {
        // Null or empty means no filter, not an empty set; callers must treat null as "all
        // checkpoints".
        if (tokens == null || tokens.Count == 0)
        {
            return null;
        }

        // A HashSet makes overlapping tokens collapse, so "1-3 2 3" yields {1, 2, 3}.
        var result = new HashSet<int>();
        foreach (var raw in tokens)
        {
            // Blank tokens are ignored, so a list of only blanks returns an empty set rather than
            // null.
            if (string.IsNullOrWhiteSpace(raw))
            {
                continue;
            }

            // Returning here means tokens before ALL are discarded and tokens after it are never
            // validated.
            if (raw.Equals("ALL", StringComparison.OrdinalIgnoreCase))
            {
                // ALL supersedes any other tokens — see class docs.
                return null;
            }

            // Range parsing runs before plain integer parsing; "-5" still reaches the integer
            // branch because the dash search starts at index 1.
            if (TryParseRange(raw, out var start, out var end))
            {
                // Equal bounds are allowed, so "7-7" adds just 7.
                if (end < start)
                {
                    throw new ArgumentException(
                        $"Descending range is not allowed: '{raw}'. Start ({start}) must be less than or equal to end ({end}).");
                }

                // A wide range such as "1-1000000" adds every ID in between; with end equal to
                // int.MaxValue the counter would wrap after the last add.
                for (var i = start; i <= end; i++)
                {
                    result.Add(i);
                }

                continue;
            }

            // Invariant culture keeps parsing independent of the machine locale; leading or
            // trailing whitespace and a leading sign are accepted.
            if (int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id))
            {
                result.Add(id);
                continue;
            }

            // Any token that is not blank, ALL, a range or an integer aborts the whole expansion,
            // discarding IDs gathered so far.
            throw new ArgumentException(
                $"Invalid checkpoint ID token: '{raw}'. Expected an integer, a range (e.g. '5-10'), or 'ALL'.");
        }

        return result;
    }

    /// <summary>
    /// Detect and parse a "start-end" range token. A range requires a <c>-</c> at
    /// position ≥ 1 (so a leading minus on a single ID like <c>"-5"</c> is not mistaken for a
    /// range). Both halves must independently parse as integers.
    /// </summary>
    static bool TryParseRange(string token, out int start, out int end)
    {
        // Out parameters must be assigned before the early return.
        start = 0;
        end = 0;

        // Starting at 1 skips a leading sign, so "-5-3" splits into -5 and 3, while "5--3" splits
        // into 5 and -3.
        var dashIndex = token.IndexOf('-', 1);
        // A trailing dash such as "5-" is not a range; it then fails the integer parse and throws.
        if (dashIndex < 0 || dashIndex == token.Length - 1)
        {
            // No dash after the first character, or trailing dash.
            return false;
        }

        var startSpan = token.AsSpan(0, dashIndex);
        var endSpan = token.AsSpan(dashIndex + 1);

        // If either half fails, the token falls through to plain integer parsing, e.g. "a-b" ends
        // up as an invalid token.
        return int.TryParse(startSpan, NumberStyles.Integer, CultureInfo.InvariantCulture, out start)
            && int.TryParse(endSpan, NumberStyles.Integer, CultureInfo.InvariantCulture, out end);
    }
}
