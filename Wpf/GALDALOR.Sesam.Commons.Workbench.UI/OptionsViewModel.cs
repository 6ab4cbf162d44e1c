/*
 * Builds the options dialog from every concrete PreferenceModel type found in the assemblies of
 * loaded extensions. Each model is created by reflection, with its constructor arguments resolved
 * from the container. The models are ordered for display, and their ErrorsChanged events drive the
 * Submit button's enabled state until OnClosed detaches them. Submit saves each model, then the
 * preferences service, then publishes PreferencesChangedMessage. It offers a restart only when the
 * extension list changed.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using System.Linq;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using OBBEBEX.Sigma.ApplicationCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using ILocalizable = GALDALOR.Sesam.Commons.ApplicationCore.ILocalizable;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
	using System.Reflection;

	public class OptionsViewModel : DialogViewModel
	{
		#region Nested Types

		/// <summary>
		/// Each Context attribute pairs a translator note with the default text for the key.
		/// </summary>
		private enum LocalizationKeys
		{
			[Context( "Title of the options dialog.", "Options" )] Title,
			[Context( "Label of the reset button in the options dialog.", "Reset" )] Reset
		}

		#endregion

		#region Fields

		private readonly IPreferencesService preferencesService;
		private readonly IEventAggregator eventAggregator;
		private readonly IMessageBoxService messageBoxService;
		private readonly IApplicationPreferences applicationPreferences;
		private readonly IWorkspaceService workspaceService;
		private PreferenceModel selectedModel;

		#endregion

		#region Properties
		/// <summary>
		/// Plain strings resolved through GetLocalizedString with a lambda, rather than enum keys.
		/// </summary>
		private static string RestartRequiredMessage => "Do you want to restart now?";
		private static string RestartRequiredTitle => "A restart is required.";

		public List<PreferenceModel> PreferenceModels { get; set; }

		public PreferenceModel SelectedModel
		{
			get { return selectedModel; }
			set
			{
				selectedModel = value;
				RaisePropertyChanged("SelectedModel");
			}
		}

		public LocalPropertyGridControlFactory PropertyControlFactory { get; private set; }
        public LocalPropertyGridOperator PropertyItemFactory { get; private set; }

        #endregion
        #region Constructors

        public OptionsViewModel(IExtensionService extensionService, IContainerFacade containerFacade,
			ILocalizationService localizationService, IPresentationPreferences presentationPreferences,
            IPreferencesService preferencesService, IEventAggregator eventAggregator, IMessageBoxService messageBoxService,
			IApplicationPreferences applicationPreferences, IWorkspaceService workspaceService, IDialogService dialogService)
			: base( localizationService, presentationPreferences, true, true )
		{
		    Title = this.GetLocalizedString(LocalizationKeys.Title);
			Icon = IconProvider.GetConceptIcon( GetType() );
			Width = 1000;
			Height = 600;
			MinWidth = 600;
			MinHeight = 300;

			this.preferencesService = preferencesService;
			this.eventAggregator = eventAggregator;
			this.messageBoxService = messageBoxService;
			this.applicationPreferences = applicationPreferences;
			this.workspaceService = workspaceService;

			PropertyItemFactory = new LocalPropertyGridOperator( localizationService, null, PropertyViewType.PropertiesView );
            PropertyControlFactory = new LocalPropertyGridControlFactory( localizationService, dialogService, null, null, null, null );

            // Distinct drops types repeated when several extensions share one assembly. A type
            // without HiddenFeatureAttribute is included; one with it depends on IsEnabled. A
            // missing DisplayOrderAttribute counts as order 0. Models are instantiated before
            // sorting because Title comes from the instance. Example: "General" (0), "Appearance"
            // (0) and "Advanced" (5) sort to Appearance, General, Advanced.
            PreferenceModels = new List<PreferenceModel>(
                from x in (
                    from t in GetPreferenceModelTypes(extensionService).Distinct()
                    where t.GetCustomAttribute<HiddenFeatureAttribute>()?.IsEnabled ?? true
					let attribute = t.GetCustomAttribute<DisplayOrderAttribute>()
					select new { Type = t, Order = attribute?.Order ?? 0 } )
				select new { Model = CreatePreferenceModel( containerFacade, x.Type ), x.Order } into x
				orderby x.Order, x.Model.Title
                select x.Model);

			// Null when no preference model types were found.
			SelectedModel = PreferenceModels.FirstOrDefault();

			// Each handler added here is removed in OnClosed.
			foreach ( var vm in PreferenceModels )
				vm.ErrorsChanged += RaiseCanExecuteChanged;

			AddDialogCommand( LocalizationKeys.Reset, Reset, null );
		}

        #endregion

        /// <summary>
        /// Delegates to each model's Reset; nothing is persisted until Submit.
        /// </summary>
        public void Reset()
        {
            foreach(var model in  PreferenceModels)
            {
                model.Reset();
            }
        }

        #region Methods

        public override void Submit()
		{
			base.Submit();

			//save extensions for later change detection
			var originalExtensions = string.Join(";", applicationPreferences.Extensions.Select(x=>(x).ToString()));

			foreach ( var p in PreferenceModels )
				p.Save();

			//Compare extensions to check if we should ask about restart
			var newExtensions = string.Join(";", applicationPreferences.Extensions.Select(x => (x).ToString()));
            bool notifyOnRestart = originalExtensions != newExtensions;

			// The service is saved only after every model has written its values.
			preferencesService.Save();
			eventAggregator.Publish( new PreferencesChangedMessage() );

			//NOTE: full application restart
			if (!notifyOnRestart)
			    return;

			// On Cancel the preferences stay saved; only the restart is skipped.
			if (messageBoxService.Show(this.GetLocalizedString(() => RestartRequiredMessage), this.GetLocalizedString(() => RestartRequiredTitle), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
				workspaceService.SaveAndRestart();
		}

		public override void OnClosed()
		{
			base.OnClosed();

			foreach ( var vm in PreferenceModels )
				vm.ErrorsChanged -= RaiseCanExecuteChanged;
		}

		/// <summary>
		/// Submit is enabled only while no model reports validation errors.
		/// </summary>
		protected override bool CanSubmit()
		{
			return !PreferenceModels.Any( vm => vm.HasErrors );
		}

		private void RaiseCanExecuteChanged(object sender, DataErrorsChangedEventArgs e)
		{
			SubmitCommand.RaiseCanExecuteChanged();
		}

		private IEnumerable<Type> GetPreferenceModelTypes(IExtensionService extensionService)
		{
			// Matches non-abstract types assignable to PreferenceModel.
			Func<Type, bool> isPreferenceModelType = type => typeof(PreferenceModel).IsAssignableFrom(type) && !type.IsAbstract;
			return extensionService.Get<IExtension>().SelectMany(e => e.GetType().Assembly.GetTypes().Where(isPreferenceModelType));
		}

		private PreferenceModel CreatePreferenceModel(IContainerFacade containerFacade, Type preferenceModelType)
		{
			// Takes the first public constructor and resolves each parameter from the container by
			// its declared type. A type with no public constructor fails here with an index
			// exception.
			var ctor = preferenceModelType.GetConstructors()[0];
			return (PreferenceModel)ctor.Invoke( ctor.GetParameters().Select( p => containerFacade.Resolve( p.ParameterType ) ).ToArray() );
		}

		#endregion
	}
}
