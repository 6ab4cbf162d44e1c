using System.Linq;
using System.Windows;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using OBBEBEX.Sigma.ConceptCore.ConceptModel;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// Browser view extender for toggling if a concept should be created
    /// in a script or not.
    /// </summary>
    public class CheckboxConceptViewModelExtender : ConceptViewModelExtender
    {
        /// <summary>
        /// Creates a new instance of the extender.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="localizationService"></param>
        public CheckboxConceptViewModelExtender(ConceptViewModel owner, ILocalizationService localizationService)
            : base(owner, localizationService)
        {

        }

        /// <summary>
        /// Gets the visibility of the checkbox.
        /// </summary>
        public Visibility GetVisibility => IsSelectable ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Toggles if the concept is checked or not.
        /// Will use <see cref="IWorkflowChildConcept"/>
        /// to toggle when the extender is bound to a
        /// workflow child concept.
        /// </summary>
        public bool IsChecked
        {
            // Unchecked is reported whenever the concept is not selectable, so the cast to
            // IWorkflowChildConcept is only reached once IsSelectable has held.
            get => IsSelectable && ((IWorkflowChildConcept) Concept).IsCheckedInWorkflow;
            set
            {
                // Writes for a non-selectable concept are dropped without any change notification,
                // so a two-way bound checkbox keeps showing its previous state.
                if (IsSelectable)
                {
                    ((IWorkflowChildConcept) Concept).IsCheckedInWorkflow = value;
                    // Notification is raised only after the model has been updated, so a binding
                    // that re-reads the property sees the new value.
                    RaisePropertyChanged(nameof(IsChecked));
                }
            }
        }

        /// <summary>
        /// Call-back triggered when the owner concept has had a property change.
        /// </summary>
        /// <param name="message"></param>
        public override void HandleConceptPropertyChanged(PropertyChangedMessage message)
        {
            // Changes made to IsCheckedInWorkflow on the model side are relayed here, which keeps
            // the checkbox in step even when the value was not set through IsChecked.
            if (message.PropertyName == nameof(IWorkflowChildConcept.IsCheckedInWorkflow))
            {
                RaisePropertyChanged(nameof(IsChecked));
            }
        }

        /// <summary>
        /// A concept is selectable only when its direct parent is a workflow and its type,
        /// including inherited attributes, is not marked NotSelectable. A null concept counts as
        /// not selectable.
        /// </summary>
        private bool IsSelectable => Concept?.GetParent() is IWorkflowConcept && !Concept.GetType()
                                         .GetCustomAttributes(typeof(NotSelectableAttribute), true)
                                         .Any();
    }
}
