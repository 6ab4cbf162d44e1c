/*
 * Declares a sealed attribute that can be placed on an assembly and on classes, structs,
 * interfaces, enums, delegates, events, fields, methods, properties and parameters. It may appear
 * more than once on one target and is not passed on to derived types, and each of its four
 * properties returns a fixed value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection;

[AttributeUsage(
  AttributeTargets.Class |
  AttributeTargets.Delegate |
  AttributeTargets.Enum |
  AttributeTargets.Event |
  AttributeTargets.Field |
  AttributeTargets.Interface |
  AttributeTargets.Method |
  AttributeTargets.Parameter |
  AttributeTargets.Property |
  AttributeTargets.Struct| AttributeTargets.Assembly,
  AllowMultiple = true, 
  Inherited = false)]
public sealed class ObfuscationAttribute : Attribute 
{ 
    private bool m_applyToMembers;
    private bool m_exclude;
    private string m_feature;
    private bool m_strip;

    /// <summary>
    /// Returns true on every read; the setter body is empty, so an assigned value is not kept, and
    /// the other two bool properties behave the same way.
    /// </summary>
    public bool ApplyToMembers {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
        return true;}
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {}}
    public bool Exclude {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
        return true;}
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {}}
    /// <summary>
    /// Reads as null whatever value was assigned.
    /// </summary>
    public string Feature {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return null; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { } }
    public bool StripAfterObfuscation
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return true; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { } }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ObfuscationAttribute()
    {
    }
}
