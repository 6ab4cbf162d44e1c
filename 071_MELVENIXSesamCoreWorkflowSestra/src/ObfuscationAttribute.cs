/*
 * Declares a sealed attribute that can go on an assembly, a type, a member or a parameter. It may
 * appear several times on one target, and derived types do not inherit it.
 */
using System.Runtime.CompilerServices;

[global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct |
                               global::System.AttributeTargets.Enum |
                               global::System.AttributeTargets.Method | global::System.AttributeTargets.Property |
                               global::System.AttributeTargets.Field | global::System.AttributeTargets.Event |
                               global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate |
                               global::System.AttributeTargets.Assembly | global::System.AttributeTargets.Parameter,
    AllowMultiple = true, Inherited = false)]
public sealed class ObfuscationAttribute : global::System.Attribute
{
    /// <summary>
    /// None of these backing fields is read or written by the property accessors below.
    /// </summary>
    private bool m_applyToMembers;
    private bool m_exclude;
    private string m_feature;
    private bool m_strip;

    public bool ApplyToMembers
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return true; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }

    public bool Exclude
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return true; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }

    /// <summary>
    /// Returns null regardless of any string assigned to it.
    /// </summary>
    public string Feature
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return null; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }

    public bool StripAfterObfuscation
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return true; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }
}
