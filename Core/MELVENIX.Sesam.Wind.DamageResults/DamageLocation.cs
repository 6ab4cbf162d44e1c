/*
 * Identifies one hotspot in the results by element name, position number, side, joint name and
 * hotspot number. Equality and hashing use all five fields, so instances work as value keys in
 * dictionaries and sets. Only the element and joint names can change after construction. Changing
 * them alters the hash code, which strands an instance already stored in a hash-based collection.
 */
using System;

namespace MELVENIX.Sesam.Wind.DamageResults;

[Serializable]
public class DamageLocation
{
    public DamageLocation(string? elementname, int positionnr, string? side, string? jointname, int hotspotnr)
    {
        ElementName = elementname;
        PositionNr = positionnr;
        SideDescription = side;
        JointName = jointname;
        HotspotNr = hotspotnr;
    }

    public string? ElementName { get; private set; }

    public int PositionNr { get; private set; }

    public string? SideDescription { get; private set; }

    public string? JointName { get; private set; }

    public int HotspotNr { get; private set; }

    /// <summary>
    /// The exact type check means an instance of a derived type never equals a DamageLocation.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        if (obj.GetType() != typeof(DamageLocation))
        {
            return false;
        }

        return Equals((DamageLocation)obj);
    }

    /// <summary>
    /// Gives false whenever either side is null, including when both are null. Equals(x, null) here
    /// is the static object.Equals, which does not call this operator.
    /// </summary>
    public static bool operator ==(DamageLocation? left, DamageLocation? right)
    {
        if (Equals(left, null) || Equals(right, null))
        {
            return false;
        }

        // String fields are compared with ==, which is ordinal and case-sensitive.
        return left.ElementName == right.ElementName && left.HotspotNr == right.HotspotNr && left.JointName == right.JointName && left.PositionNr == right.PositionNr && left.SideDescription == right.SideDescription;
    }

    /// <summary>
    /// Mirrors ==: any null operand gives true, and otherwise any differing field gives true.
    /// </summary>
    public static bool operator !=(DamageLocation? left, DamageLocation? right)
    {
        if (Equals(left, null) || Equals(right, null))
        {
            return true;
        }

        return left.ElementName != right.ElementName || left.HotspotNr != right.HotspotNr || left.JointName != right.JointName || left.PositionNr != right.PositionNr || left.SideDescription != right.SideDescription;
    }

    public void SetElementName(string elementName)
    {
        ElementName = elementName;
    }

    public string? GetElementName()
    {
        return ElementName;
    }

    public int GetPositionNr()
    {
        return PositionNr;
    }

    public string? GetSideDescription()
    {
        return SideDescription;
    }

    public void SetJointName(string jointName)
    {
        JointName = jointName;
    }

    public string? GetJointName()
    {
        return JointName;
    }

    public int GetHotspotNr()
    {
        return HotspotNr;
    }

    /// <summary>
    /// Field-by-field comparison that both public Equals and hashing consumers rely on; the fields
    /// must stay in step with GetHashCode.
    /// </summary>
    private bool Equals(DamageLocation? other)
    {
        if (Equals(other, null))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return Equals(other.ElementName, ElementName) && other.PositionNr == PositionNr && Equals(other.SideDescription, SideDescription) && Equals(other.JointName, JointName) && other.HotspotNr == HotspotNr;
    }

    public override int GetHashCode()
    {
        // The multiply-xor overflow wraps silently under unchecked. Example: null ElementName and
        // PositionNr 3 give 0 * 397 ^ 3 = 3 before the remaining fields are mixed in.
        unchecked
        {
            int hashCode = ElementName != null ? ElementName.GetHashCode() : 0;
            hashCode = (hashCode * 397) ^ PositionNr;
            hashCode = (hashCode * 397) ^ (SideDescription != null ? SideDescription.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (JointName != null ? JointName.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ HotspotNr;
            return hashCode;
        }
    }
}
