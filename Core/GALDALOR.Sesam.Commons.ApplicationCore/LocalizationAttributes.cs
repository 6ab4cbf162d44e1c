namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// The text a localization key stands for when no localized entry exists (on the members of a
/// <c>LocalizationKeys</c> enum).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class DefaultStringAttribute(string defaultString) : Attribute
{
    public string DefaultString { get; } = defaultString;
}

/// <summary>
/// Where a localization key is shown, for the translator, and its default text.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class ContextAttribute(string context, string defaultString) : Attribute
{
    public string Context { get; } = context;

    public string DefaultString { get; } = defaultString;
}

/// <summary>
/// The group a localization key belongs to, for the translator.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class GroupAttribute(string group) : Attribute
{
    public string Group { get; } = group;
}
