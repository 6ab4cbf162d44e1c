/*
 * Declares an attribute that can be placed on an assembly and most kinds of member, many times per
 * target and without inheritance. Its properties read back fixed values: the three booleans are
 * always true, Feature is always null, and any value assigned to them is discarded.
 */
using System.Runtime.CompilerServices;
// ReSharper disable once CheckNamespace

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
public sealed class ObfuscationAttribute : Attribute
{
    private bool m_applyToMembers;
    private bool m_exclude;
    private string? m_feature;
    private bool m_strip;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ObfuscationAttribute()
    {
    }

    public bool ApplyToMembers
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get => true;
        [MethodImpl(MethodImplOptions.NoInlining)] set => _ = true;
    }

    public bool Exclude
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get => true;
        [MethodImpl(MethodImplOptions.NoInlining)] set => _ = true;
    }

    /// <summary>
    /// A caller cannot carry a feature name through this property, because it reads null even after
    /// a non-null string is assigned.
    /// </summary>
    public string? Feature
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get => null;
        [MethodImpl(MethodImplOptions.NoInlining)] set => _ = (string) null;
    }

    public bool StripAfterObfuscation
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get => true;
        [MethodImpl(MethodImplOptions.NoInlining)] set => _ = true;
    }
}
