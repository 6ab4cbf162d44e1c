using GALDALOR.Sesam.Commons.ConceptCore;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts;

/// <summary>
/// A reference to a Workflow
/// </summary>
public class WorkflowReference : ReferentialObject<Workflow>
{
}
