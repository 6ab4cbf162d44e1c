using System;

namespace GALDALOR.Sesam.Commons.IO;

/// <summary>
/// The product family an assembly belongs to, as <see cref="AssemblyExtensions.GetProductFamily"/> reads it.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly)]
public sealed class AssemblyProductFamilyAttribute(string productFamily) : Attribute
{
    public string ProductFamily { get; } = productFamily;
}

/// <summary>
/// The home page of an assembly's product, as <see cref="AssemblyExtensions.GetProductHomePage"/> reads it.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly)]
public sealed class AssemblyProductHomePageAttribute(string homePage) : Attribute
{
    public string HomePage { get; } = homePage;
}
