/*
 * Defines an attribute that can be placed many times on assemblies, types, members, parameters and
 * delegates, and that derived types do not inherit. Its boolean properties always read as true and
 * Feature reads as null, whatever value was assigned.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

/// <summary>
/// AllowMultiple lets several instances sit on one target, each with its own named-argument
/// settings. Inherited = false keeps them off derived classes and overriding members.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
[ExcludeFromCodeCoverage]
public sealed class ObfuscationAttribute : Attribute
{
	private bool m_applyToMembers;

	private bool m_exclude;

	private string m_feature;

	private bool m_strip;

	public bool ApplyToMembers
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
		}
	}

	public bool Exclude
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
		}
	}

	public string Feature
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return default(string);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
		}
	}

	public bool StripAfterObfuscation
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
		}
	}

	[ExcludeFromCodeCoverage]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ObfuscationAttribute()
	{
	}
}
