/*
 * Dialog that hosts a plot wizard model in a property grid. The constructor sets the size and
 * builds the grid factories, but Model stays null until Initialize runs. Initialize must therefore
 * come before CanSubmit or Submit. Initialize gets the model from the concept, re-resolves the
 * title with the model's type, and ties the model's validation to the Submit button's enabled
 * state. Submit closes through the base class, then asks the model to create the plot through the
 * workspace service.
 */
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
	public class PlotWizardViewModel : DialogViewModel
	{
		#region Nested Types

		private enum LocalizationKeys
		{
			[Context( "Title in the plot wizard dialog.", "Plot wizard" )] Title
		}

		#endregion

		#region Fields

		private readonly IWorkspaceService workspaceService;

		#endregion

		#region Properties

		public PlotWizardModel Model { get; private set; }

		public LocalPropertyGridControlFactory PropertyControlFactory { get; private set; }
        public LocalPropertyGridOperator PropertyItemFactory { get; private set; }

		#endregion

		#region Constructors

		public PlotWizardViewModel(IWorkspaceService workspaceService, ILocalizationService localizationService, IPresentationPreferences presentationPreferences, IDialogService dialogService, IEventAggregator eventAggregator, IMessageBoxService messageBoxService)
			: base( localizationService, presentationPreferences, true, true )
		{
			Title = this.GetLocalizedString( LocalizationKeys.Title );
			Width = 600;
			Height = 600;
			MinWidth = 600;
			MinHeight = 300;

			this.workspaceService = workspaceService;

			PropertyItemFactory = new LocalPropertyGridOperator( localizationService, null, PropertyViewType.PropertiesView );
            PropertyControlFactory = new LocalPropertyGridControlFactory(localizationService, dialogService, workspaceService, eventAggregator, messageBoxService, null);
        }

		#endregion

		#region Methods

		public void Initialize(IProvidesPlotWizardModel concept)
		{
			Model = concept.CreatePlotWizardModel();
			// Passing the model's type to the localization service lets each wizard model resolve
			// its own title.
			Title = LocalizationService.GetString( LocalizationKeys.Title, Model.GetType() );
			// Re-evaluates CanSubmit whenever the model's validation errors change.
			Model.ErrorsChanged += (s, e) => SubmitCommand.RaiseCanExecuteChanged();
		}

		public override void Submit()
		{
			base.Submit();
			// Runs after base.Submit, so the plot is created after the dialog's own submit
			// handling.
			Model.CreatePlot( workspaceService );
		}

		protected override bool CanSubmit()
		{
			return !Model.HasErrors;
		}

		#endregion
	}
}
