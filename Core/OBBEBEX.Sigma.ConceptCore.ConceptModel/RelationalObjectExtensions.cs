/*
 * Joins the names of the object and its ancestors, stopping before the first IWorkflowConcept, in
 * reverse enumeration order, using the platform path separator.
 */
using System.IO;
using System.Linq;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace OBBEBEX.Sigma.ConceptCore.ConceptModel {
    public static class RelationalObjectExtensions {
        public static string GetWorkflowPath(this IRelationalObject relationalObject) {
            return Path.Combine(relationalObject.GetAncestors(includeSelf: true).TakeWhile(c => !(c is IWorkflowConcept)).Select(c => ((IConcept)c).Name).Reverse().ToArray());
        }
    }
}
