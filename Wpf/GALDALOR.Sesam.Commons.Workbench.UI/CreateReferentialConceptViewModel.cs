/*
 * Backs a dialog that edits a new referential concept in a property grid. Initialize instantiates
 * the given type. If the result is a ReferentialConceptBase, Initialize attaches the current
 * workspace and sets the title. Submission is allowed only once the model yields a reference.
 */
using System;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using System.ComponentModel;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class CreateReferentialConceptViewModel : DialogViewModel
    {
        private enum LocalizationKeys
        {
            [DefaultString("Create Concept")]
            [Description("The title of the create referential concept dialog. Param reference type name")]
            Title,
        }

        private readonly IWorkspaceService workspaceService;

        public CreateReferentialConceptViewModel(IWorkspaceService workspaceService, ILocalizationService localizationService,
            IPresentationPreferences presentationPreferences, IDialogService dialogService, IEventAggregator eventAggregator,
            IMessageBoxService messageBoxService)
            : base(localizationService, presentationPreferences)
        {
            this.workspaceService = workspaceService;
            this.PropertyControlFactory = new LocalPropertyGridControlFactory(localizationService, dialogService, workspaceService, eventAggregator, messageBoxService, null);
            this.PropertyItemFactory = new LocalPropertyGridOperator(localizationService, workspaceService);
            Width = 480;
            Height = 320;
            MinWidth = Width;
            MinHeight = Height;
        }

        public LocalPropertyGridControlFactory PropertyControlFactory { get; private set; }

        public LocalPropertyGridOperator PropertyItemFactory { get; private set; }
        
        public ReferentialConceptBase Model { get; private set; }

        public void Initialize(Type type)
        {
            // The type needs a public parameterless constructor; an instance that is not a
            // ReferentialConceptBase leaves Model null.
            var obj = Activator.CreateInstance(type);
            Model = obj as ReferentialConceptBase;

            // With a null Model, neither the workspace nor the title is set here.
            if (Model != null)
            {
                Model.CurrentWorkspaceBase = this.workspaceService.GetCurrentWorkspace();
                Title = this.FormatLocalizedString(LocalizationKeys.Title, this.Model.GetReferenceType().Name);
            }
        }

        /// <summary>
        /// False while Model is null or has no reference, so OK stays disabled until a reference is
        /// chosen.
        /// </summary>
        protected override bool CanSubmit() => this.Model?.GetReference() != null;
    }
}
