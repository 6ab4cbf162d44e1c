/*
 * Forms an abstract base for tool panels that show the current concept selection, keeping
 * SelectedConcepts in step with selection, workspace and property-change messages. Derived classes
 * react through the OnSelectionChanged, OnSelectedConceptsChanged, OnConceptPropertyChanged and
 * OnWorkspaceChanged hooks, each called after the base has updated its own state. ConceptName and
 * ConceptIcon are derived from the selection and announced again whenever it is replaced. For a
 * single selection, ConceptName can also be written to rename that concept through the scripting
 * environment.
 */
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using PropertyTools.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
	public abstract class SelectedConceptsViewModel : ToolViewModel
	{
		#region Fields
		private readonly IMessageBoxService messageBoxService;
		private readonly IScriptingEnvironment scriptingEnvironment;
		private bool isInRenameMode;
		private IEnumerable<IConcept> selectedConcepts;
		#endregion

		#region Constructors
		protected SelectedConceptsViewModel(ILocalizationService localizationService, IEventAggregator eventAggregator, IWorkspaceService workspaceService, IScriptingEnvironment scriptingEnvironment, IDialogService dialogService, IMessageBoxService messageBoxService, ITelemetryLogger telemetryLogger = null) : base(localizationService)
		{
			if(eventAggregator != null)
			{
				eventAggregator.Subscribe<SelectionChangedMessage>(this.HandleSelectionChanged);
				eventAggregator.Subscribe<WorkspaceChangedMessage>(this.HandleWorkspaceChanged);
				eventAggregator.Subscribe<PropertyChangedMessage>(this.HandleConceptPropertyChanged);
			}

			this.scriptingEnvironment = scriptingEnvironment;
			this.messageBoxService = messageBoxService;

			this.PropertyControlFactory = new LocalPropertyGridControlFactory(localizationService, dialogService, workspaceService, eventAggregator, this.messageBoxService, telemetryLogger);
			// Setting SelectedConcepts here calls the virtual OnSelectedConceptsChanged before a
			// derived class's constructor body has run and before RenameCommand is created.
			this.SelectedConcepts = workspaceService.GetSelectedConcepts().ToList();

			// Create commands.
			this.RenameCommand = new DelegateCommand(() => this.IsInRenameMode = true, () => this.SelectedConcept != null);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Uses the icon of the biggest common type of the selection; null for no selection or when
		/// no common type is found.
		/// </summary>
		public ImageSource ConceptIcon
		{
			get
			{
				if(this.SelectedConcepts == null || !this.SelectedConcepts.Any())
				{
					return null;
				}

				// Find the common base type of the concepts.
				var type = TypeHelper.FindBiggestCommonType(this.SelectedConcepts);
				return type != null ? IconProvider.GetConceptIcon(type) : null;
			}
		}

		public string ConceptName
		{
			get
			{
				if(this.SelectedConcepts == null)
				{
					return null;
				}

				// Get names. If there are multiple concepts, the string contains "<number> <Type>" instead.
				if(!this.SelectedConcepts.Any())
				{
					return null;
				}

				// Example: three selected concepts whose common type is named Node produce the
				// localized format with 3 and "Node"; a null common type passes a null name.
				if(this.SelectedConcepts.Count() == 1)
				{
					return this.SelectedConcepts.First().Name;
				}

				var t = TypeHelper.FindBiggestCommonType(this.SelectedConcepts);
				return this.FormatLocalizedString(LocalizationKeys.MultiSelectionFormatString, this.SelectedConcepts.Count(), t?.Name);
			}
			set
			{
				// Renaming needs exactly one selected concept. An unchanged name, compared
				// ordinally, does nothing; a ConceptException from the rename is shown in an error
				// box, while other exceptions reach the caller.
				var concept = this.SelectedConcept;
				if(concept == null)
				{
					throw new InvalidOperationException("Can't change concept name when there are no selection or multiple selection");
				}

				if(string.Equals(value, concept.Name, StringComparison.Ordinal))
				{
					return;
				}

				try
				{
					this.scriptingEnvironment.Rename(concept, value);
				}
				catch(ConceptException x)
				{
					this.messageBoxService.Show(this.FormatLocalizedString(LocalizationKeys.InvalidConceptName, x.Message), this.GetLocalizedString(LocalizationKeys.ConceptRenameErrorTitle), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Turned on by RenameCommand; nothing in this class turns it off.
		/// </summary>
		public bool IsInRenameMode
		{
			get
			{
				return this.isInRenameMode;
			}
			set
			{
				SetValue(ref this.isInRenameMode, value);
			}
		}

		/// <summary>
		/// Message to show if no concepts are selected.
		/// </summary>
		public string NoConceptsSelectedMessage => this.GetLocalizedString(LocalizationKeys.NoConceptsSelectedMessage);

		public IPropertyGridControlFactory PropertyControlFactory { get; private set; }

		public IPropertyGridOperator PropertyItemFactory { get; protected set; }

		public ICommand RenameCommand { get; private set; }

		/// <summary>
		/// Null unless exactly one concept is selected; RenameCommand's can-execute check depends
		/// on this.
		/// </summary>
		public IConcept SelectedConcept
		{
			get
			{
				if(this.SelectedConcepts == null || this.SelectedConcepts.Count() != 1)
				{
					return null;
				}

				return this.SelectedConcepts.First();
			}
		}

		public IEnumerable<IConcept> SelectedConcepts
		{
			get
			{
				return this.selectedConcepts;
			}
			set
			{
				// Reference equality: the same collection instance is ignored, but a new array
				// with the same concepts still raises all notifications and calls the hook.
				if(this.selectedConcepts == value)
				{
					return;
				}

				SetValue(ref this.selectedConcepts, value);
				this.RaisePropertyChanged(nameof(this.ConceptIcon));
				this.RaisePropertyChanged(nameof(this.ConceptName));
				this.OnSelectedConceptsChanged();
			}
		}
		#endregion

		#region Methods
		protected virtual void OnSelectionChanged(SelectionChangedMessage msg)
		{
		}

		protected virtual void OnSelectedConceptsChanged()
		{
		}

		protected virtual void OnConceptPropertyChanged(PropertyChangedMessage msg)
		{
		}

		protected virtual void OnWorkspaceChanged(WorkspaceChangedMessage msg)
		{
		}

		private void HandleConceptPropertyChanged(PropertyChangedMessage msg)
		{
			// Contains<object> compares the message source with each selected concept by object
			// equality, so changes on unselected concepts are dropped and no hook is called.
			if(this.SelectedConcepts == null || !this.SelectedConcepts.Contains<object>(msg.Source))
			{
				return;
			}

			// Only a change of the Name property announces ConceptName again; every change on a
			// selected concept still reaches OnConceptPropertyChanged.
			if(ExpressionUtilities.Equals<IConcept, string>(msg.PropertyName, x => x.Name))
			{
				this.RaisePropertyChanged(nameof(this.ConceptName));
			}

			this.OnConceptPropertyChanged(msg);
		}

		private void HandleSelectionChanged(SelectionChangedMessage msg)
		{
			// The new selection is stored first, so OnSelectionChanged already sees it through
			// SelectedConcepts.
			this.SelectedConcepts = msg.GetSelectedConcepts().ToArray();
			this.OnSelectionChanged(msg);

		}

		void HandleWorkspaceChanged(WorkspaceChangedMessage msg)
		{
			// Closed clears the selection; OnWorkspaceChanged runs for every action.
			switch(msg.Action)
			{
				case WorkspaceChangeAction.Closed:
					this.SelectedConcepts = null;
					break;
			}

			this.OnWorkspaceChanged(msg);
		}
		#endregion

		#region Types
		private enum LocalizationKeys
		{
			MultiSelectionFormatString,
			NoConceptsSelectedMessage,
			InvalidConceptName,
			ConceptRenameErrorTitle
		}
		#endregion
	}
}
