using System;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
///     A class attribute used to decorate concepts indicating that a file can be contained within a subdirectory of the
///     project's xml directory.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class AllowSubFolderAttribute : Attribute
{
}
