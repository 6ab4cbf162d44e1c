using System;
using System.Linq;

/// <summary>
/// Indicates that the Dotfuscator Community Edition preprocessor should process
/// the applied item in the given way. Applies to both obfuscation and other features.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class
  | AttributeTargets.Struct | AttributeTargets.Enum
  | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
public sealed class ObfuscationAttribute : Attribute
{
    /// <summary>
    /// Defaults to true, so the attribute covers all members of the item unless this is set to
    /// false.
    /// </summary>
    private bool m_applyToMembers = true;
    /// <summary>
    /// Defaults to true, so applying the attribute excludes the item from processing unless this is
    /// set to false.
    /// </summary>
    private bool m_exclude = true;
    /// <summary>
    /// Null here means no feature was named; the remarks on Feature describe renaming as the
    /// default.
    /// </summary>
    private string m_feature = null;
    /// <summary>
    /// Defaults to true, so the attribute itself is removed from the metadata after processing.
    /// </summary>
    private bool m_strip = true;

    /// <summary>
    ///  Specifies whether the attribute applies to the item
    ///  and all of its members (if any). Defaults to True.
    /// </summary>
    public bool ApplyToMembers
    {
        get { return m_applyToMembers; }
        set { m_applyToMembers = value; }
    }

    /// <summary>
    /// Specifies whether the item should be excluded from the processing.
    /// Defaults to True.
    /// </summary>
    public bool Exclude
    {
        get { return m_exclude; }
        set { m_exclude = value; }
    }

    /// <summary>
    /// Dotfuscator normally processes all items. Specify "renaming"
    /// (the default) to exclude that item from renaming (obfuscation).
    /// Other features will affect that item, however. For example, by
    /// default a method is stripped even if it's been excluded from renaming.
    /// </summary>
    public string Feature
    {
        get { return m_feature; }
        set { m_feature = value; }
    }

    /// <summary>
    /// Specifies whether the item (usually a custom attribute type)
    /// should be stripped from the metadata.
    /// </summary>
    public bool StripAfterObfuscation
    {
        get { return m_strip; }
        set { m_strip = value; }
    }
}
