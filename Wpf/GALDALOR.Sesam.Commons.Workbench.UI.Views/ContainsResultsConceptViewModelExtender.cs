using System.Linq;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using IExecutable = GALDALOR.Sesam.Commons.ConceptCore.IExecutable;
using OBBEBEX.Sigma.ConceptCore.ConceptModel;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// Browser view extender for adding visual support for concepts that support execution.
    /// </summary>
    public class ContainsResultsConceptViewModelExtender : ConceptViewModelExtender
    {
        /// <summary>
        /// Creates a new instance of the extender.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="localizationService"></param>
        public ContainsResultsConceptViewModelExtender(ConceptViewModel owner, ILocalizationService localizationService)
            : base(owner, localizationService)
        { }

        private enum LocalizationKeys
        {
            /// <summary>
            /// The enum member names are used as localization keys through ToString, so renaming a
            /// member changes the key that is looked up.
            /// </summary>
            AnalysisIsNotExecutedToolTip,
            ResultsAreOutOfDateToolTip,
            AllActivitiesNotUpToDateToolTip
        }

        /// <summary>
        /// Boolean value for determining if the concept is out of date and requires an execution.
        /// Special case for workflows. If this is true, the results of the workflow are up to date.
        /// The term "results" is used, because not all concepts in this extender can be executed,
        /// e.g. results and simplified boundary condition activities.
        /// </summary>
        public bool AreResultsUpToDate
        {
            get
            {
                // Workflows, their children and grandchildren always report up to date, so no
                // out-of-date mark is shown inside a workflow.
                if (ShouldIgnoreResults())
                {
                    return true;
                }

                if (Concept is IExecutable executable)
                {
                    // An executable that has never run is out of date even if it also reports
                    // up-to-date results.
                    if (!executable.Executed)
                    {
                        return false;
                    }

                    if (Concept is IContainsResults results)
                    {
                        return results.AreResultsUpToDate;
                    }

                    // An executed concept that holds no results counts as up to date.
                    return true;
                }

                //This has to be checked last.
                //Assume that null means true
                var containsResults = Concept as IContainsResults;
                // A concept that is neither executable nor holds results is treated as up to date.
                return containsResults == null || containsResults.AreResultsUpToDate;
            }
        }

        /// <summary>
        /// Special case for workflow child concepts and concepts within composite activities.
        /// Returns if the concept is within a workflow, or if this concept is a workflow,
        /// and thus should be ignored.
        /// </summary>
        /// <returns></returns>
        private bool ShouldIgnoreResults()
        {
            // The grandparent check casts the parent to Concept, so a parent of another type makes
            // the cast throw. A null parent stops at the null-conditional.
            return Concept is IWorkflowConcept ||
                Concept.GetParent() is IWorkflowConcept ||
                ((Concept) Concept.GetParent())?.GetParent() is IWorkflowConcept;
        }

        /// <summary>
        /// Gets the localized tooltip for the results state checkbox.
        /// Special case for composite activity. Will indicate that no results are available if that
        /// is the case.
        /// </summary>
        public string ResultsAreOutOfDateToolTip
        {
            get
            {
                // A composite activity takes only this branch. When none of its executable
                // children is unexecuted, it falls through to an empty tooltip, whatever its own
                // Executed or result state.
                if (Concept is CompositeActivity)
                {
                    if (Concept is CompositeConcept compositeExecutable &&
                        compositeExecutable
                        .Children
                        .Where(p => p is IExecutable)
                        .Cast<IExecutable>()
                        .Any(c => c.Executed == false))
                    {
                        return this.GetLocalizedString(LocalizationKeys.AllActivitiesNotUpToDateToolTip.ToString());
                    }
                }
                else if (Concept is IExecutable executable && !executable.Executed)
                {
                    // Not executed takes priority over out-of-date results, which matches the
                    // order used in AreResultsUpToDate.
                    return this.GetLocalizedString(LocalizationKeys.AnalysisIsNotExecutedToolTip.ToString());
                }
                else if (Concept is IContainsResults results &&
                         !results.AreResultsUpToDate)
                {
                    return this.GetLocalizedString(LocalizationKeys.ResultsAreOutOfDateToolTip.ToString());
                }

                // An empty tooltip is what is returned whenever no problem applies.
                return string.Empty;
            }
        }

        /// <summary>
        /// Call-back triggered when the owner concept has had a property change.
        /// </summary>
        /// <param name="message"></param>
        public override void HandleConceptPropertyChanged(PropertyChangedMessage message)
        {
            var propertyName = message.PropertyName;

            // Both the state and its tooltip are raised together, because the tooltip text depends
            // on the same Executed and AreResultsUpToDate values.
            if (propertyName.Equals("AreResultsUpToDate"))
            {
                RaisePropertyChanged("AreResultsUpToDate");
                RaisePropertyChanged("ResultsAreOutOfDateToolTip");
            }

            // An Executed change can flip both the up-to-date state and the tooltip, since
            // unexecuted takes priority in each.
            if (propertyName.Equals("Executed"))
            {
                RaisePropertyChanged("AreResultsUpToDate");
                RaisePropertyChanged("ResultsAreOutOfDateToolTip");
            }
        }
    }
}
