// Marks the concept that a workflow's paths start below; used by the workflow path, the SesamX
// workflows' Workflow and the workbench views' concept view model extenders.
namespace OBBEBEX.Sigma.ConceptCore.ConceptModel
{
    public interface IWorkflowConcept
    {
    }
}
