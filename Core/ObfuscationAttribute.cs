using System;
// ReSharper disable once CheckNamespace

/// <summary>
/// Indicates that an assembly, type, or type member should be obfuscated or that a serializable type
/// member should be renamed during obfuscation.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Delegate |
                AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field |
                AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Parameter |
                AttributeTargets.Property | AttributeTargets.Struct,
    AllowMultiple = true,
    Inherited = false)]
public sealed class ObfuscationAttribute : Attribute
{
    private bool m_applyToMembers; // Does the attribute apply to the type's members or just the type?
    private bool m_exclude; // Does this attribute exclude or include the program element?
    private string m_feature;
    private bool m_strip;

    /// <summary>
    /// Indicates whether types and all of their members should be obfuscated or whether
    /// just the members should be obfuscated.
    /// <seealso cref="Exclude" />
    /// </summary>
    public bool ApplyToMembers
    {
        get { return m_applyToMembers; }
        set { m_applyToMembers = value; }
    }

    /// <summary>
    /// Indicates whether the program element should be excluded from obfuscation.
    /// <seealso cref="ApplyToMembers" />
    /// </summary>
    public bool Exclude
    {
        get { return m_exclude; }
        set { m_exclude = value; }
    }

    /// <summary>
    /// The name of the obfuscation feature the attribute applies to.
    /// </summary>
    public string Feature
    {
        get { return m_feature; }
        set { m_feature = value; }
    }

    /// <summary>
    /// Indicates whether the attribute should be removed after obfuscation.
    /// </summary>
    public bool StripAfterObfuscation
    {
        get { return m_strip; }
        set { m_strip = value; }
    }
}
