/*
 * Base for run builders. Build records the shared state and then streams the nodes from a
 * subclass's BuildCore, which can read that state, count runs and fetch the current load case
 * selection.
 */
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Sestra.Utilities;
using MELVENIX.Sesam.Core.Workflow.Network;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders
{
    public abstract class RunTypeBuilderBase : IRunTypeBuilder
    {
        protected UlsSharedWorkflowState SharedState { get; private set; } = null!;

        public int NumberOfRuns { get; private set; }

        public IEnumerable<IAnalysisNetworkNode> Build(UlsSharedWorkflowState sharedState)
        {
            // Build is an iterator, so this null check and assignment happen on the first
            // MoveNext, not when Build is called; a null state throws only when enumeration
            // starts.
            SharedState = sharedState ?? throw new ArgumentNullException(nameof(sharedState));

            foreach (var node in BuildCore())
            {
                yield return node;
            }
        }

        protected abstract IEnumerable<IAnalysisNetworkNode> BuildCore();

        protected void IncrementRunCount()
        {
            NumberOfRuns++;
        }

        protected void ClearSharedDirectives()
        {
            SharedState.MaterialFactorDirectiveIsAssigned = false;
            SharedState.LoadCaseSelectionDirectiveIsDefined = false;
        }

        protected IEnumerable<StringOrNumber>? GetLoadCasesFromDirective(bool currentIsSelectedForThisRunCommand)
        {
            // Returns null when this run does not use a selection, or when no selection has been
            // defined since the last clear.
            if (!currentIsSelectedForThisRunCommand || !SharedState.LoadCaseSelectionDirectiveIsDefined)
            {
                return null;
            }

            var directive = SharedState.LoadCaseSelectionDirective!;
            // Ids come first, then names mapped to standard result case names. For ids 3 and 7 and
            // one name, the list holds 3, 7 and the mapped name. ToList takes a snapshot, so later
            // edits to the directive's lists do not change the result.
            return directive.LoadCaseIds
                .Select(id => (StringOrNumber)id)
                .Concat(directive.LoadCaseNames.Select(ConvertLoadCaseNameToResultCase))
                .ToList();
        }

        private static StringOrNumber ConvertLoadCaseNameToResultCase(string? loadCaseName)
        {
            // A null name gets here when a selected name was null, and the throw aborts building
            // the whole list.
            if (loadCaseName == null)
            {
                throw new InvalidOperationException($"Load case name is null. This should not happen. Inspect JNL commands and load case selection directives.");
            }

            return StandardResultCaseName.GetStandard(loadCaseName);
        }      
    }
}
