/*
 * Folder that may sit under a Workflow or CompositeActivity and accepts only Run children; HasRuns
 * reports whether any Run child currently exists.
 */
using OBBEBEX.Sigma.ConceptCore.ConceptModel;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts
{
    [RequiredParent(typeof(Workflow), typeof(CompositeActivity))]
    [HideFromAddConceptContextMenu]
    [NotSelectable]
    [ValidConceptChildTypes(typeof(Run))]
    public class RunsFolder : Folder
    {
        public RunsFolder()
        {
        }

        public RunsFolder(CompositeConcept parent, string name) : base(parent, name)
        {
        }

        public bool HasRuns()
        {
            return Children.OfType<Run>().Any();
        }
    }
}
