/*
 * Declares a sealed attribute allowed several times on assemblies, types, members, parameters and
 * delegates, not inherited by derived targets. It carries three boolean flags that default to true
 * and a string Feature that is null unless set.
 */
using System;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
public sealed class ObfuscationAttribute : Attribute
{
    public bool ApplyToMembers { get; set; } = true;

    public bool Exclude { get; set; } = true;

    public string Feature { get; set; }

    public bool StripAfterObfuscation { get; set; } = true;
}
