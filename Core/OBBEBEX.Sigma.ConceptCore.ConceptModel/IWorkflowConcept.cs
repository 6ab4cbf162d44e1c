// Missing own type of this namespace, written from its callers (the workflow path, 014's Workflow,
// 053's view extenders): marks the concept that a workflow's paths start below.
namespace OBBEBEX.Sigma.ConceptCore.ConceptModel
{
    public interface IWorkflowConcept
    {
    }
}
