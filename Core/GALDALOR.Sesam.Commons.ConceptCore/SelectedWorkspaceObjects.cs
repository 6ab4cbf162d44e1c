/*
 * A selected concept that also carries a set of workspace objects in Parts.
 */
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public class SelectedWorkspaceObjects : SelectedConcept
    {
        public IEnumerable<WorkspaceObject> Parts { get; set; }
    }
}
