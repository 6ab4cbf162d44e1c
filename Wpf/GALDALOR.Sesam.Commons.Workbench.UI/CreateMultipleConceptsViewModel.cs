/*
 * Backs a dialog that creates several concepts of one type at once, with a property grid over a
 * generator model. The constructor builds the grid's control and item factories from the injected
 * services. Initialize must then supply the model: it sets the title from the model's concept
 * type, and CanSubmit asks the model whether creation is possible.
 */
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using System.ComponentModel;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class CreateMultipleConceptsViewModel : DialogViewModel
    {
        private enum LocalizationKeys
        {
            [DefaultString("Create {0}s")]
            [Description("The title of the create multiple concepts dialog. Param 0 is the concept type name")]
            Title,
        }

        public CreateMultipleConceptsViewModel(IWorkspaceService workspaceService, ILocalizationService localizationService,
            IPresentationPreferences presentationPreferences, IDialogService dialogService, IEventAggregator eventAggregator,
            IMessageBoxService messageBoxService)
            : base(localizationService, presentationPreferences)
        {
            this.PropertyControlFactory = new LocalPropertyGridControlFactory(localizationService, dialogService, workspaceService, eventAggregator, messageBoxService, null);
            this.PropertyItemFactory = new LocalPropertyGridOperator(localizationService, workspaceService);
            Width = 820;
            Height = 450;
            MinWidth = Width;
            MinHeight = Height;
        }

        public LocalPropertyGridControlFactory PropertyControlFactory { get; private set; }

        public LocalPropertyGridOperator PropertyItemFactory { get; private set; }

        public MultipleConceptGeneratorModel MultipleConceptGeneratorModel { get; set; }

        public void Initialize(MultipleConceptGeneratorModel model)
        {
            this.MultipleConceptGeneratorModel = model;
            // With the default string, a type named Pipe gives the title "Create Pipes".
            Title = this.FormatLocalizedString(LocalizationKeys.Title, this.MultipleConceptGeneratorModel.GetConceptType().Name);
        }

        /// <summary>
        /// Depends on Initialize having set the model.
        /// </summary>
        protected override bool CanSubmit() => this.MultipleConceptGeneratorModel.CanCreateConcepts();
    }
}
