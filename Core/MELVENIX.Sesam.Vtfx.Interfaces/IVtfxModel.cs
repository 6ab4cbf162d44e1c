using MELVENIX.Sesam.Vtfx.Core;
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Vtfx.Interfaces;

/// <summary>
/// Defines the contract for a VTF model that supports defining cases and appending results.
/// </summary>
/// <remarks>The IVtfxModel interface specifies methods for defining cases with results, defining mesh-only cases,
/// and appending result sets to existing cases.</remarks>
public interface IVtfxModel : IDisposable
{
    /// <summary>
    /// Defines a new result case with the specified label, description, state label, and model reference.
    /// </summary>
    /// <remarks>Use this method to initialize a new case for result collection, typically before adding
    /// results. The returned CaseRef can be used in subsequent operations that require a case
    /// context.</remarks>
    /// <param name="caseLabel">The user-defined label that identifies the case.</param>
    /// <param name="description">A descriptive text that provides additional information about the case.</param>
    /// <param name="stateLabel">The label that specifies the initial state of the case.</param>
    /// <param name="modelRef">An optional integer that references the base model associated with this case.</param>
    /// <returns>A CaseRef object representing the newly defined case.</returns>
    CaseRef DefineCaseWithResults(
        string caseLabel,
        string description,
        string stateLabel,
        LegendSetup? legendSetup = null,
        PartsVisibilitySetup? partsVisibilitySetup = null,
        ModelSetup? modelSetup = null,
        int? modelRef = null
        );

    /// <summary>
    /// Defines a case that is intended for exporting mesh-only results.
    /// </summary>
    /// <remarks>Use this method to create a case that will export only mesh data. The returned CaseRef can be used
    /// in subsequent export operations.</remarks>
    /// <param name="caseLabel">The label that identifies the case.</param>
    /// <param name="description">A descriptive text that provides additional information about the case.</param>
    /// <param name="modelRef">An optional integer that references the base model associated with this case.</param>
    /// <returns>A CaseRef object representing the newly defined mesh-only case.</returns>
    CaseRef DefineMeshCase(
        string caseLabel,
        string description,
        PartsVisibilitySetup? partsVisibilitySetup = null,
        string stateLabel = "Mesh only",
        ModelSetup? modelSetup = null,
        int? modelRef = null);

    /// <summary>Append result sets to the case.</summary>
    bool AppendResultSets(int caseId, IEnumerable<VtfxResultSet> resultSets);

    /// <summary>
    /// Model reference used when a case is defined without an explicit modelRef.
    /// </summary>
    int BaseModelRef { get; }

}

/// <summary>
/// Explicit byte values keep the stored numbers stable if members are reordered.
/// </summary>
public enum AboveBelowOptions : byte
{
    Always = 0,
    Auto = 1,
    Never = 2
}

/// <summary>
/// Holds one scalar result per element for a single state; ElementResults exposes the appended
/// pairs read-only.
/// </summary>
public interface IVtfxScalarState
{
    /// <summary>
    /// Adds one element result to this state; ResultCount reports how many are held.
    /// </summary>
    void AppendElementResult(int elementId, double resultValue);

    int StateId { get; set; }
    IReadOnlyCollection<KeyValuePair<int, double>> ElementResults { get; }
    int ResultCount { get; }
}
