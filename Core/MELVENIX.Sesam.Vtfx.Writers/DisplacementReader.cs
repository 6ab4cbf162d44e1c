/*
 * Reads node displacements from a SIF results reader and caches them per result number and node
 * number, including the misses. `GetDisplacements` checks the cache first and stores whatever the
 * reader returns, turning "no data" into an empty marker so the reader is not asked again.
 * `AppendCombinedDisplacements` builds a weighted combination of several results for one node.
 * `AppendXYZScalars` accumulates squared component values across calls.
 */
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Core;
using MELVENIX.Sesam.Vtfx.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Vtfx.Writers;

internal class DisplacementReader
{
    private readonly SifResultsReader reader;
    /// <summary>
    /// Outer key is the result number and inner key is the node number; a cached empty value means
    /// the reader had nothing for that pair.
    /// </summary>
    private readonly Dictionary<long, Dictionary<long, DisplacementResult>> displacementCache = new Dictionary<long, Dictionary<long, DisplacementResult>>();

    public DisplacementReader(SifResultsReader reader)
    {
        this.reader = reader;
    }

    internal DisplacementResult? GetDisplacements(long ires, Gnode gnode, bool isComplexCase)
    {
        DisplacementResult? displacements = GetDisplacementFromCache(ires, gnode.Nodeno);

        if (!displacements.HasValue)
        {
            displacements = GetDisplacementsFromReader(ires, gnode, isComplexCase);

            if (!displacements.HasValue)
            {
                // Caching the empty marker means a later call for the same pair returns null
                // without querying the reader again.
                AddToCache(ires, gnode.Nodeno, DisplacementResult.Empty());
                return null;
            }

            AddToCache(ires, gnode.Nodeno, displacements.Value);
        }

        // Both a fresh miss and a cached empty marker reach the caller as null.
        return displacements.Value.IsEmpty
            ? null
            : displacements.Value;
    }

    internal void AppendCombinedDisplacements(bool isComplexResult, Rdrescmb rdrescmbs, Gnode gnode,
        List<DisplacementResult> displacements, List<DisplacementResult> scalars)
    {
        // Starts from a zero displacement for this node and adds each referenced result scaled by
        // the factor at the same position in `Fact`, e.g. results [11, 12] with factors [1.0, 0.5]
        // add all of result 11 and half of result 12.
        var result = new DisplacementResult(gnode.Nodeno, 0, 0, 0, 0, 0, 0);
        int index = 0;

        foreach (var ires in rdrescmbs.Iress)
        {
            var displacement = GetDisplacements(ires, gnode, isComplexResult);
            var factor = (float)rdrescmbs.Fact[index];

            result.AddDisplacement(displacement!.Value, factor);
            index++;
        }

        displacements.Add(result);
        // The same combined value goes to both lists.
        scalars.Add(result);
    }

    private DisplacementResult? GetDisplacementsFromReader(long ires, Gnode gnode, bool isComplexCase)
    {
        var output = reader.GetDisplacement(ires, gnode, isComplexCase);

        if (output == null)
            return null;

        return new DisplacementResult(gnode.Nodeno, isComplexCase, output.Real, output.Imag);
    }

    private DisplacementResult? GetDisplacementFromCache(long ires, int nodeno)
    {
        if (displacementCache.ContainsKey(ires))
        {
            var iresDisplacements = displacementCache[ires];

            if (iresDisplacements.ContainsKey(nodeno))
            {
                return iresDisplacements[nodeno];
            }
        }

        return null;
    }

    private void AddToCache(long ires, int nodeno, DisplacementResult displacement)
    {
        if (!displacementCache.ContainsKey(ires))
        {
            displacementCache.Add(ires, new Dictionary<long, DisplacementResult>());
        }

        displacementCache[ires].Add(nodeno, displacement);
    }

    /// <summary>
    /// Builds a running sum of squares across components: index 0 starts the list with squares, and
    /// later indices add their squares element by element. For example, values [3] followed by [4]
    /// leave [25].
    /// </summary>
    internal void AppendXYZScalars(int index, List<float> scalarsSum, List<float> values)
    {
        if (index == 0)
        {
            scalarsSum.AddRange(values.Select(p => (float)Math.Pow(p, 2)));
        }
        else if (scalarsSum.Count != values.Count)
        {
            // A component whose length differs from the running sum is skipped without any error,
            // so it has no effect on the result.
            return;
        }
        else
        {
            for (int i = 0; i < values.Count; i++)
            {
                scalarsSum[i] += (float)Math.Pow(values[i], 2);
            }
        }
    }
}
