using System;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// Extension methods for <see cref="ISuperElementAssemblyReader"/> that read result
/// records (result cases, stresses, forces and nodal displacements) from the
/// result reader of a substructural element.
/// </summary>
public static class SuperElementResultQueries
{
    // ── Result case reference read ────────────────────────────────

    /// <summary>
    /// Reads all result case reference records (<c>RDRESREF</c>)
    /// from the substructural element's result reader. Returns an empty list when the
    /// card is absent.
    /// </summary>
    /// <param name="assembly">The assembly reader.</param>
    /// <param name="ihref">Substructure IHREF.</param>
    public static System.Collections.Generic.IReadOnlyList<Rdresref> GetResultCases(this ISuperElementAssemblyReader assembly, int ihref)
    {
        if (assembly is null)
            throw new ArgumentNullException(nameof(assembly));

        // A null result reader from GetResultReader is rejected by ReadResultCases with
        // ArgumentNullException.
        return SuperElementTransform.ReadResultCases(
            assembly.GetResultReader(ihref));
    }

    // ── Result record read ───────────────────────────────────────────────────

    /// <summary>
    /// Reads all stress result records (<c>RVSTRESS</c>)
    /// and filters by result case ID. Optionally filters by element ID.
    /// Returns an empty list when the card is absent.
    /// </summary>
    /// <param name="assembly">The assembly reader.</param>
    /// <param name="ihref">Substructure IHREF.</param>
    /// <param name="ires">Result case ID to filter by.</param>
    /// <param name="elementId">Element number to filter by (optional).</param>
    public static System.Collections.Generic.IReadOnlyList<Rvstress> GetStressResults(
        this ISuperElementAssemblyReader assembly,
        int ihref,
        int ires,
        int? elementId = null)
    {
        if (assembly is null)
            throw new ArgumentNullException(nameof(assembly));

        // The whole card set is read before filtering, so every call costs a full RVSTRESS read
        // regardless of the filters.
        return SuperElementTransform.FilterStressResults(
            SuperElementTransform.ReadStressResults(assembly.GetResultReader(ihref)),
            ires,
            elementId);
    }

    // ── Force results ───────────────────────────────────────────────────────

    /// <summary>
    /// Reads all force/moment result records (<c>RVFORCES</c>)
    /// and filters by result case ID. Optionally filters by element ID.
    /// Returns an empty list when the card is absent.
    /// </summary>
    public static System.Collections.Generic.IReadOnlyList<Rvforces> GetForceResults(
        this ISuperElementAssemblyReader assembly,
        int ihref,
        int ires,
        int? elementId = null)
    {
        if (assembly is null)
            throw new ArgumentNullException(nameof(assembly));

        // A null elementId keeps all elements for the result case.
        return SuperElementTransform.FilterForceResults(
            SuperElementTransform.ReadForceResults(assembly.GetResultReader(ihref)),
            ires,
            elementId);
    }

    // ── Nodal displacements ─────────────────────────────────────────────────

    /// <summary>
    /// Reads all nodal displacement/rotation result records
    /// (<c>RVNODDIS</c>)
    /// and filters by result case ID. Optionally filters by node ID.
    /// Returns an empty list when the card is absent.
    /// </summary>
    public static System.Collections.Generic.IReadOnlyList<Rvnoddis> GetNodalDisplacements(
        this ISuperElementAssemblyReader assembly,
        int ihref,
        int ires,
        int? nodeId = null)
    {
        if (assembly is null)
            throw new ArgumentNullException(nameof(assembly));

        // A null nodeId keeps all nodes for the result case.
        return SuperElementTransform.FilterNodalDisplacements(
            SuperElementTransform.ReadNodalDisplacements(assembly.GetResultReader(ihref)),
            ires,
            nodeId);
    }
}
