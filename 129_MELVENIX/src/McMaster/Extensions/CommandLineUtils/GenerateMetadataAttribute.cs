/*
 * Marker attribute for classes that carries no data, cannot be repeated and is not inherited.
 */
namespace McMaster.Extensions.CommandLineUtils;

[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
internal sealed class GenerateMetadataAttribute : Attribute { }
