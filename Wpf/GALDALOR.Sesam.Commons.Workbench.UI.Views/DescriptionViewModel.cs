/*
 * Tool view model that shows and edits the Description of the selected concepts. A selection
 * message replaces SelectedConcepts with a new array, and closing the workspace sets it to null. A
 * change to any concept's Description raises ConceptDescription again so the bound text refreshes.
 * Reading ConceptDescription gives the description the selection shares, and writing it sets the
 * description on every selected concept.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using System.Collections.Generic;
using System.Linq;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public class DescriptionViewModel : ToolViewModel
    {
        private IEnumerable<IConcept> selectedConcepts;

        public DescriptionViewModel(ILocalizationService localizationService, IEventAggregator eventAggregator) :
            base(localizationService)
        {
            Title = this.GetLocalizedString(LocalizationKeys.Title);

            eventAggregator?.Subscribe<SelectionChangedMessage>(HandleSelectionChanged);
            eventAggregator?.Subscribe<WorkspaceChangedMessage>(HandleWorkspaceChanged);
            eventAggregator?.Subscribe<PropertyChangedMessage>(HandlePropertyChanged);
        }

        public string ConceptDescription
        {
            get
            {
                // Returns the shared description, or null when the selection is null, empty or
                // mixed. Example: descriptions "A","A" give "A", while "A","B" return null at the
                // second item. Every item must be a Concept, or Cast throws while the items are
                // enumerated.
                if (SelectedConcepts == null)
                    return null;
                string description = null;
                foreach (var concept in SelectedConcepts.Cast<Concept>())
                {
                    if (description != null && !string.Equals(concept.Description, description))
                        return null;
                    description = concept.Description ?? string.Empty;
                }

                return description;
            }

            set
            {
                if (SelectedConcepts == null)
                    return;

                // A null selection makes the write do nothing. Otherwise the same value goes to
                // each selected concept. Each of those writes may itself publish a change message
                // that refreshes ConceptDescription.
                foreach (var concept in SelectedConcepts.Cast<Concept>())
                {
                    concept.Description = value;
                }
            }
        }

        public IEnumerable<IConcept> SelectedConcepts
        {
            get => selectedConcepts;
            set
            {
                // Equals compares array references here, so a selection message notifies whenever
                // it yields a different array instance.
                if (Equals(selectedConcepts, value))
                    return;
                selectedConcepts = value;
                RaisePropertyChanged(nameof(SelectedConcepts));
                RaisePropertyChanged(nameof(ConceptDescription));
            }
        }

        private void HandleSelectionChanged(SelectionChangedMessage msg)
        {
            // ToArray takes a snapshot of the selection, so later enumerations in
            // ConceptDescription see this fixed set of concepts.
            SelectedConcepts = msg.GetSelectedConcepts().ToArray();
        }

        private void HandleWorkspaceChanged(WorkspaceChangedMessage msg)
        {
            switch (msg.Action)
            {
                case WorkspaceChangeAction.Closed:
                    SelectedConcepts = null;
                    break;
            }
        }

        private void HandlePropertyChanged(PropertyChangedMessage message)
        {
            // A Description change on any concept refreshes ConceptDescription, even when that
            // concept is not selected.
            if (message.PropertyName.Equals<Concept, string>(x => x.Description))
            {
                RaisePropertyChanged(nameof(ConceptDescription));
            }
        }

        private enum LocalizationKeys
        {
            Title,
        }
    }
}
