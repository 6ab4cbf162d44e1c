/*
 * Dialog view model for editing a data-source referencer in a property grid. The constructor sets
 * the dialog size, the localized title and the control factory. One of the Initialize overloads
 * must then supply the model and an item factory built for the referencer's source property type.
 * Submitting is allowed only once a model is set and reports that all its items are set.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using PropertyTools.DataAnnotations;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class SettingReferenceViewModel : DialogViewModel
    {
        private readonly IWorkspaceService workspaceService;

        public SettingReferenceViewModel(
            IWorkspaceService workspaceService,
            ILocalizationService localizationService,
            IPresentationPreferences presentationPreferences,
            IDialogService dialogService,
            IEventAggregator eventAggregator,
            IMessageBoxService messageBoxService) : base(localizationService, presentationPreferences, true, true)
        {
            Width = 600;
            Height = 400;
            MinWidth = 600;
            MinHeight = 300;

            Title = this.GetLocalizedString(LocalizationKeys.Title);
            this.workspaceService = workspaceService;

            PropertyControlFactory = new LocalPropertyGridControlFactory(
                localizationService,
                dialogService,
                workspaceService,
                eventAggregator,
                messageBoxService,
                null);
        }

        public IReferencer Model { get; private set; }

        public LocalPropertyGridControlFactory PropertyControlFactory { get; private set; }

        public LocalPropertyGridOperator PropertyItemFactory { get; private set; }

        /// <summary>
        /// Both overloads do the same work for the two referencer types; calling either again
        /// replaces the item factory and the model together.
        /// </summary>
        public void Initialize(DataSourceReferencer referencer)
        {
            this.PropertyItemFactory = new TemplatePropertyItemFactory(LocalizationService, referencer.SourcePropertyType, workspaceService, PropertyViewType.PropertiesView);
            this.Model = referencer;
        }

        public void Initialize(PlottableDataSourceReferencer referencer)
        {
            this.PropertyItemFactory = new TemplatePropertyItemFactory(LocalizationService, referencer.SourcePropertyType, workspaceService, PropertyViewType.PropertiesView);
            this.Model = referencer;
        }

        protected override bool CanSubmit()
        {
            // False until Initialize has supplied a model.
            return Model?.AreAllItemsSet ?? false;
        }

        private enum LocalizationKeys
        {
            Title
        }
    }
}
