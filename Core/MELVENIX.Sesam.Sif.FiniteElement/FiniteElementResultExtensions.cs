using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// Convenience extensions for <see cref="IFiniteElementResult"/>.
///
/// These wrap the <see cref="PairList{T}"/> layout of the result data
/// so consumers don't need to reach into SIFAPI internals.
/// </summary>
public static class FiniteElementResultExtensions
{
    /// <summary>
    /// Returns the <see cref="StressComponents"/> at the given result-point index, or
    /// <see langword="null"/> when the result has no results or the index is out of range.
    /// </summary>
    public static StressComponents? GetStressComponents(this IFiniteElementResult result, int resultPointIndex)
    {
        // A null result, no results, or an index outside the range all return null instead of
        // throwing.
        if (result?.Results == null || resultPointIndex < 0 || resultPointIndex >= result.Results.Count)
        {
            return null;
        }

        var entry = result.Results[resultPointIndex];
        // An entry with no stress values returns null, just like an out-of-range index.
        if (entry.ListA == null || entry.ListA.Length == 0)
        {
            return null;
        }

        return StressComponents.FromSifArray(entry.ListA);
    }

    /// <summary>
    /// Returns all stress components, one per result point. Skips entries with no stress data.
    /// </summary>
    public static List<StressComponents> GetAllStressComponents(this IFiniteElementResult result)
    {
        var list = new List<StressComponents>();
        if (result?.Results == null)
        {
            return list;
        }
        foreach (var entry in result.Results)
        {
            // Skipped entries make the list shorter than Results, so list positions need not match
            // result point indices.
            if (entry.ListA != null && entry.ListA.Length > 0)
            {
                list.Add(StressComponents.FromSifArray(entry.ListA));
            }
        }
        return list;
    }

    /// <summary>
    /// Returns the number of stress components per result point.
    /// </summary>
    public static int GetStressComponentCount(this IFiniteElementResult result)
    {
        if (result?.Results == null || result.Results.Count == 0)
        {
            return 0;
        }
        // Reads only the first entry and assumes every result point has the same number of
        // components.
        return result.Results[0].ListA?.Length ?? 0;
    }

    /// <summary>
    /// Returns the number of result points (= <c>Results.Count</c>).
    /// </summary>
    public static int GetResultPointCount(this IFiniteElementResult result)
    {
        return result?.Results?.Count ?? 0;
    }

    /// <summary>
    /// Returns the Nok value from the Rdielcor card hanging off this result, or 0 when the
    /// card is missing. Wrapper so consumers don't need to reference MELVENIX.Sesam.SifApi.DataTypes.
    /// </summary>
    public static int GetNok(this IFiniteElementResult result)
    {
        // Returns the declared Nok with no check against the data; GetEffectiveNok checks it.
        return result?.GetRdielcor?.Nok ?? 0;
    }

    /// <summary>
    /// Returns the effective Nok — the count of thickness layers actually
    /// present in the result data. When the declared Rdielcor.Nok does not match the
    /// result count, this falls back to result_count / (Noi*Noj)
    /// to recover the real thickness layer count.
    /// </summary>
    public static int GetEffectiveNok(this IFiniteElementResult result)
    {
        var rdielcor = result?.GetRdielcor;
        if (rdielcor == null)
        {
            return 0;
        }
        var declaredNok = rdielcor.Nok;
        // A declared Nok of 0 or 1 is returned as it stands, even a negative value.
        if (declaredNok <= 1)
        {
            return declaredNok;
        }
        var resultCount = GetResultPointCount(result);
        if (resultCount == 0)
        {
            return 0;
        }

        // Step 1: declared Nok is self-consistent — use it
        if (resultCount == rdielcor.Noi * rdielcor.Noj * declaredNok)
        {
            return declaredNok;
        }

        // Step 2: single result point — shell rendering layer, no thickness needed
        if (resultCount <= rdielcor.Noi * rdielcor.Noj)
        {
            return 1;
        }

        // Step 3: derive Nok from actual data using declared Nok as patch-count hint
        if (resultCount % declaredNok == 0 && resultCount / declaredNok <= rdielcor.Noi * rdielcor.Noj)
        {
            return declaredNok;
        }

        // Step 4: declared Nok doesn't divide evenly — search for largest divisor <= declared
        for (var n = declaredNok - 1; n >= 1; n--)
        {
            if (resultCount % n == 0 && resultCount / n <= rdielcor.Noi * rdielcor.Noj)
            {
                return n;
            }
        }

        // Not reached when Noi*Noj is positive, because n = 1 then passes; it covers a
        // non-positive Noi*Noj.
        return 1;
    }

    /// <summary>
    /// Returns the result grid of the element (Noi × Noj × Nok from the Rdielcor card).
    /// </summary>
    public static (int Noi, int Noj, int Nok) GetResultGrid(this IFiniteElementResult result)
    {
        var rdielcor = result?.GetRdielcor;
        if (rdielcor == null)
        {
            return (0, 0, 0);
        }
        // These are the declared values; GetEffectiveNok can give a different layer count.
        return (rdielcor.Noi, rdielcor.Noj, rdielcor.Nok);
    }

    /// <summary>
    /// Returns the number of result points per thickness layer, computed
    /// from total Results.Count divided by effective Nok (not Noi*Noj*Nok). This guarantees
    /// the divisor matches the actual data layout — beams/trusses/shells work the same way.
    /// Returns 0 when Results is null/empty or effective Nok is 0.
    /// </summary>
    public static int GetResultPointsPerKPlane(this IFiniteElementResult result)
    {
        var resultCount = GetResultPointCount(result);
        var nok = GetEffectiveNok(result);
        if (resultCount == 0 || nok == 0)
        {
            return 0;
        }
        // Integer division drops any remainder. For example, 12 results and effective Nok 3 give 4
        // points per layer.
        return resultCount / nok;
    }

    /// <summary>
    /// Returns the SESAM finite element type from the Rdielcor card (for beam/truss/shell/solid
    /// classification downstream).
    /// </summary>
    public static SesamFiniteElementType? GetElementType(this IFiniteElementResult result)
    {
        return result?.GetRdielcor?.Ieltyp;
    }
}
