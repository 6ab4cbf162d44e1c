namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

/// <summary>
/// Marks a property that its creator may set after construction (SestraPeakAndValleyMappingNode's
/// principal stress history observer); a marker only.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class InjectAttribute : Attribute
{
}
