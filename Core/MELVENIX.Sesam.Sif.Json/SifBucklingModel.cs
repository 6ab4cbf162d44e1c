/*
 * Holds the root of a buckling check document: a header, engineering limits and tolerances, and a
 * list of capacity models, each marked Required. Equality compares the three parts in turn through
 * their own AreEqual helpers and a collection comparer, stopping at the first mismatch. The hash
 * uses only the header, the tolerances and the list length.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System.ComponentModel.DataAnnotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamGcmDefinitionsMn;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamScmDefinitionsMn;

namespace MELVENIX.Sesam.Sif.Json;

/// <summary>
/// Top-level SIF JSON model for SGC and MCN checks containing header, tolerances, and buckling models.
/// </summary>
public class SifBucklingModel : IEquatable<SifBucklingModel>, ISifBucklingModel
{

    [Required]
    public SifHeaderJson Header { get; set; }
    [Required]
    public EntEngineeringLimitsTolerances EngineeringLimitsTolerances { get; set; }

    
    [Required]
    public List<EntSGCMn> BucklingModels { get; set; }

    /// <summary>
    /// The explicit interface member returns the same list instance as read-only, so edits made
    /// through the class property show through the interface.
    /// </summary>
    IReadOnlyList<EntSGCMn> ISifBucklingModel.BucklingModels => this.BucklingModels;

    /// <summary>
    /// Value equality. Uses collection comparer for lists.
    /// </summary>
    public bool Equals(SifBucklingModel other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;

        // SifHeaderJson.AreEqual gives false whenever this model's header is null, so two models
        // that both lack a header are unequal here.
        if (!SifHeaderJson.AreEqual(this.Header, other.Header))
            return false;

        if (!EntEngineeringLimitsTolerances.AreEqual(this.EngineeringLimitsTolerances, other.EngineeringLimitsTolerances))
            return false;

        if (!CollectionComparer.SequenceEquals(this.BucklingModels, other.BucklingModels))
            return false;

        return true;
    }

    public override bool Equals(object obj) => this.Equals(obj as SifBucklingModel);

    public override int GetHashCode()
    {
        // Hash of components, using shape-only list size
        return HashCode.Combine(
            Header,
            EngineeringLimitsTolerances,
            BucklingModels?.Count
        );
    }

    /// <summary>
    /// Null-safe value equality helper.
    /// </summary>
    public static bool AreEqual(SifBucklingModel a, SifBucklingModel b)
    {
        // Two nulls count as equal in this helper, unlike the per-part helpers used inside Equals.
        if (a is null && b is null) return true;
        if (a is null || b is null) return false;
        return a.Equals(b);
    }

}
