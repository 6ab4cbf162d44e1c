using System;

namespace MELVENIX.Sesam.Sif.Json;

/// <summary>
/// Json file for Ultimate Limit State code check models.
/// Encapsulates a single <see cref="EntSGCMn"/> capacity model (either SGC or MCN).
/// </summary>
/// <seealso cref="EntSGCMn"/>
public class SifULSModelJson : IEquatable<SifULSModelJson>, ISifULSModelJson
{
    public EntSGCMn CapacityModel { get; set; }

    /// <summary>
    /// A same-instance check short-cuts the capacity model comparison.
    /// </summary>
    public bool Equals(SifULSModelJson other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        return EntSGCMn.AreEqual(this.CapacityModel, other.CapacityModel);
    }

    public override bool Equals(object obj) => Equals(obj as SifULSModelJson);

    /// <summary>
    /// Combines the capacity model's own hash, which must agree with EntSGCMn.AreEqual.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(CapacityModel);
    }

    /// <summary>
    /// Unlike the hot spot helpers, two nulls count as equal here.
    /// </summary>
    public static bool AreEqual(SifULSModelJson a, SifULSModelJson b)
    {
        if (a is null && b is null) return true;
        if (a is null || b is null) return false;
        return a.Equals(b);
    }
}
