/*
 * Dialog view model that walks the user through the ordered steps of a WizardModel taken from an
 * IProvidesWizard concept. Initialize has to run before the dialog opens, because OnOpened, the
 * commands and the message handlers all read the model it sets. Each move writes the local Index
 * back to model.CurrentWizardStepIndex and refreshes the step text through UpdateViewModel. When
 * the step has a concept, the move also selects that concept in WorkspaceViewModel's tree and
 * publishes a SelectionChangedMessage. Aggregator messages clear step concepts that were deleted
 * or detached, and close the dialog when the workspace closes or the wizard's own concept is
 * deleted while active.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using OBBEBEX.Sigma.ApplicationCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Commons.ModelCore;
using System.Windows;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views;

public class WizardViewModel : DialogViewModel
{
    public WizardViewModel(
        ILocalizationService localizationService,
        IPresentationPreferences presentationPreferences,
        IEventAggregator eventAggregator,
        IDialogService dialogService,
        IExceptionService exceptionService,
        ITelemetryLogger telemetryLogger) : base(localizationService, presentationPreferences, true, true)
    {
        this.eventAggregator = eventAggregator;
        this.dialogService = dialogService;
        this.exceptionService = exceptionService;
        this.telemetryLogger = telemetryLogger;

        // The width is fixed while the height follows content, so the dialog grows or shrinks when
        // the description is toggled.
        Width = 430;
        MinWidth = 420;
        SizeToContent = SizeToContent.Height;

        // Stays false until OnOpened and is reset in OnClosed, always set together with
        // model.IsActive.
        IsViewVisible = false;

        // Without an aggregator no handlers are registered, so deletions and workspace closing are
        // not tracked.
        if (this.eventAggregator != null)
        {
            eventAggregator.Subscribe<ConceptDeletedMessage>(HandleConceptDeleted);
            eventAggregator.Subscribe<WorkspaceObjectDetachedMessage>(HandleWorkspaceObjectDeleted);
            eventAggregator.Subscribe<WorkspaceChangedMessage>(HandleWorkspaceChange);
        }
    }

    #region Step
    /// <summary>
    /// Execute the suggested action
    /// </summary>
    public ICommand ConceptAction { get; set; }

    /// <summary>
    /// Show detail
    /// </summary>
    public ICommand ShowDescription { get; set; }

    /// <summary>
    /// Move Backward
    /// </summary>
    public ICommand MoveBackward { get; set; }

    /// <summary>
    /// Move Forward
    /// </summary>
    public ICommand MoveForward { get; set; }

    /// <summary>
    /// Tooltip of the wizard
    /// </summary>
    public string ToolTip => model.ToolTip;

    /// <summary>
    /// Move Backward tooltip
    /// </summary>
    public string MoveBackwardToolTip => model.MoveBackwardToolTip;

    /// <summary>
    /// Move Forward tooltip
    /// </summary>
    public string MoveForwardToolTip => model.MoveForwardToolTip;

    /// <summary>
    /// Name of the suggested action
    /// </summary>
    public string ConceptActionToolTip => model.ConceptActionToolTip;

    /// <summary>
    /// Image of the detail button
    /// </summary>
    private ImageSource showDescriptionImage;

    /// <summary>
    /// Set to the ShowDescription icon by Initialize and switched between the two icons by
    /// ShowDetail.
    /// </summary>
    public ImageSource ShowDescriptionImage
    {
        get => showDescriptionImage;
        set => SetValue(ref showDescriptionImage, value);
    }


    /// <summary>
    /// Label of the current step and its position
    /// </summary>
    private string name;

    /// <summary>
    /// Holds the localized "Step n/total" text built by UpdateViewModel.
    /// </summary>
    public string Name
    {
        get => name;

        set => SetValue(ref name, value);
    }

    /// <summary>
    /// Name of the suggested action
    /// </summary>
    private string actionName;

    /// <summary>
    /// Copied from the current step by UpdateViewModel and also passed to telemetry when a step is
    /// executed.
    /// </summary>
    public string ActionName
    {
        get => actionName;

        set => SetValue(ref actionName, value);
    }

    /// <summary>
    /// Get the visibility of the detail
    /// </summary>
    private Visibility isDescriptionVisible;

    /// <summary>
    /// The field starts at Visibility.Visible, the enum default, so the first ShowDetail collapses
    /// the description.
    /// </summary>
    public Visibility IsDescriptionVisible
    {
        get => isDescriptionVisible;
        set => SetValue(ref isDescriptionVisible, value);
    }

    /// <summary>
    /// Description of the suggested action
    /// </summary>
    private string description;

    public string Description
    {
        get => description;

        set => SetValue(ref description, value);
    }
    #endregion


    /// <summary>
    /// Index of the current wizard step
    /// </summary>
    private int Index { get; set; }

    /// <summary>
    /// True only between OnOpened and OnClosed.
    /// </summary>
    public bool IsViewVisible { get; private set; }

    /// <summary>
    /// Concept providing the wizard
    /// </summary>
    private Concept conceptWizard;
    /// <summary>
    /// Initialize reads CurrentWizardStepIndex back from this model, so initializing again with the
    /// same model resumes at the last step written.
    /// </summary>
    private WizardModel model;

    /// <summary>
    /// Must be set before any step navigation, because SelectNone and SelectConcept enumerate its
    /// children.
    /// </summary>
    public WorkspaceViewModel WorkspaceViewModel { get; set; }

    /// <summary>
    /// If the argument is not a Concept, conceptWizard stays null and the deleted-concept check
    /// never closes the dialog.
    /// </summary>
    public void Initialize(IProvidesWizard concept)
    {
        conceptWizard = concept as Concept;
        model = concept.WizardModel;
        Title = model.Name;
        Index = model.CurrentWizardStepIndex;
        // UpdateViewModel clamps a stored index that is too large, e.g. a saved index of 5 with
        // three steps is shown as step 3/3.
        UpdateViewModel();
        ShowDescriptionImage = IconProvider.GetIcon(GetType().Assembly, "ShowDescription");
        InitializeCommands();
    }

    /// <summary>
    /// Marks the model active so HandleConceptDeleted can close this dialog when the wizard's
    /// concept is removed.
    /// </summary>
    public override void OnOpened()
    {
        base.OnOpened();
        model.IsActive = IsViewVisible = true;
    }

    /// <summary>
    /// Each command is replaced by DisposeCommand's result; Initialize rebuilds them through
    /// InitializeCommands.
    /// </summary>
    public override void OnClosed()
    {
        base.OnClosed();
        model.IsActive = IsViewVisible = false;
        ConceptAction = DisposeCommand(ConceptAction);
        ShowDescription = DisposeCommand(ShowDescription);
        MoveBackward = DisposeCommand(MoveBackward);
        MoveForward = DisposeCommand(MoveForward);

    }

    /// <summary>
    /// DialogCommands is emptied first, so the wizard's four commands replace whatever commands the
    /// base dialog held.
    /// </summary>
    private void InitializeCommands()
    {
        DialogCommands.Clear();

        ConceptAction = new DelegateCommand(ExecuteStep, CanExecuteStep);
        ShowDescription = new DelegateCommand(ShowDetail);
        MoveBackward = new DelegateCommand(MoveBackwardStep, CanMoveBackwardStep);
        MoveForward = new DelegateCommand(MoveForwardStep, CanMoveForwardStep);
    }

    /// <summary>
    /// Step 0 is the first step, so backward is disabled there.
    /// </summary>
    private bool CanMoveBackwardStep()
    {
        return Index > 0;
    }

    /// <summary>
    /// The Index &gt;= 0 test holds whenever CanMoveBackwardStep allowed the move; a step without a
    /// concept just changes the text.
    /// </summary>
    private void MoveBackwardStep()
    {
        Index--;
        model.CurrentWizardStepIndex = Index;
        UpdateViewModel();

        if (Index >= 0 && model.WizardSteps[Index].Concept.HasValue)
        {
            SelectConcept(model.WizardSteps[Index].Concept.Value, model.WizardSteps[Index].TabId);
        }
    }

    /// <summary>
    /// With three steps, forward is disabled at Index 2.
    /// </summary>
    private bool CanMoveForwardStep()
    {
        return Index < model.WizardSteps.Count - 1;
    }

    /// <summary>
    /// Mirrors MoveBackwardStep: write the index back, refresh the text, then select the step's
    /// concept if it has one.
    /// </summary>
    private void MoveForwardStep()
    {
        Index++;
        model.CurrentWizardStepIndex = Index;
        UpdateViewModel();

        if (Index < model.WizardSteps.Count && model.WizardSteps[Index].Concept.HasValue)
        {
            SelectConcept(model.WizardSteps[Index].Concept.Value, model.WizardSteps[Index].TabId);
        }
    }

    /// <summary>
    /// Show/Hide the detail information
    /// </summary>
    private void ShowDetail()
    {
        IsDescriptionVisible = IsDescriptionVisible == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
        // The icon is picked from the backing field, which already holds the toggled value.
        ShowDescriptionImage = IconProvider.GetIcon(GetType().Assembly, isDescriptionVisible == Visibility.Visible ? "ShowDescription" : "HideDescription");
    }

    /// <summary>
    /// Because UpdateViewModel clamps Index to the last step, this is true whenever the model has
    /// at least one step.
    /// </summary>
    private bool CanExecuteStep()
    {
        return Index < model.WizardSteps.Count;
    }

    /// <summary>
    /// The telemetry scope wraps the whole step, and a null logger yields a null using resource,
    /// which C# allows. Exceptions are traced and not rethrown, so a failure before the index
    /// advances leaves the wizard on the same step.
    /// </summary>
    private void ExecuteStep()
    {
        using (telemetryLogger?.LogWizardStepExecuted(Title, Index, ActionName))
        {
        try
        {
            if (Index >= 0 && Index < model.WizardSteps.Count)
            {
                var selectedWizardStep = model.WizardSteps[Index];

                if (selectedWizardStep.Execute != null)
                {
                    // Regular execution passes null as the third argument; the parent-creation
                    // loop below passes the concept picked by the user.
                    selectedWizardStep.Execute(model, selectedWizardStep, null);
                }

                // Select the new concept
                if (selectedWizardStep.Concept.HasValue)
                {
                    // Only steps that already have a concept advance. E.g. with three steps,
                    // executing index 2 gives 3, which UpdateViewModel clamps back to 2, while the
                    // model keeps the unclamped 3.
                    SelectConcept(selectedWizardStep.Concept.Value, selectedWizardStep.TabId);
                    Index++;
                    model.CurrentWizardStepIndex = Index;
                    UpdateViewModel();
                }
                else
                {
                    // A step with no concept that creates one needs a parent first, which the user
                    // picks in a SelectReferenceViewModel dialog.
                    if (selectedWizardStep.IsCreateConcept)
                    {
                        Concept ancestor = null;

                        // Look for the parent of the certain concept type. 
                        var parentType = selectedWizardStep.ParentType;
                        // Follows the ParentType chain through the creation steps to find the
                        // nearest level whose step already holds a concept. The walk ends with a
                        // null ancestor when no creation step matches the current type.
                        while (model.WizardSteps.Any(s => s.ConceptType == parentType && s.IsCreateConcept))
                        {
                            // First uses the same predicate that Any just matched, so a step is
                            // always found.
                            var wizardStepParent = model.WizardSteps.First(s => s.ConceptType == parentType && s.IsCreateConcept);
                            ancestor = wizardStepParent.Concept.Value;
                            if (ancestor != null)
                            {
                                break;
                            }

                            parentType = wizardStepParent.ParentType;
                        }

                        // parentType is reset because the search loop above may have moved it up
                        // the chain.
                        parentType = selectedWizardStep.ParentType;
                        var parentStep = model.WizardSteps.FirstOrDefault(s => s.ConceptType == parentType && s.IsCreateConcept);
                        // The dialog gets the required parent type, the nearest existing ancestor,
                        // and the type one level further up (null when no creation step exists for
                        // the parent type).
                        var viewModel = dialogService.ShowDialog<SelectReferenceViewModel>(vm => vm.Initialize(selectedWizardStep.ParentType, ancestor, parentStep?.ParentType), true);
                        // A cancelled dialog or an empty reference leaves Index and the model
                        // unchanged.
                        if (viewModel.Accepted() && viewModel.Reference.GetReference() != null)
                        {
                            // Concept creation - We need to create the parent as well
                            var concept = viewModel.Reference.GetReference() as Concept;
                            // Walks up from the picked concept with GetParent, feeding each
                            // ancestor to the creation step for the current parentType and then
                            // moving parentType up one level. Levels with no matching step keep
                            // parentType, so the next ancestor is tested against the same type.
                            // Afterwards ExecuteStep runs again for the same Index.
                            while (concept != null)
                            {
                                parentStep = model.WizardSteps.FirstOrDefault(s => s.ConceptType == parentType && s.IsCreateConcept);
                                if (parentStep != null)
                                {
                                    parentStep.Execute(model, parentStep, concept);
                                    parentType = parentStep.ParentType;
                                }
                                concept = concept.GetParent();
                            }

                            // Execute again
                            ExecuteStep();
                        }
                    }
                }
            }
        }
        catch (Exception exception)
        {
            // Exceptions from the recursive call are caught by its own handler, so each exception
            // is traced once.
            this.exceptionService.Trace(exception);
        }
        }
    }

    /// <summary>
    /// Update the view's content
    /// </summary>
    private void UpdateViewModel()
    {
        // With three steps, an Index of 3 becomes 2; an empty step list would give -1.
        Index = Index < model.WizardSteps.Count ? Index : model.WizardSteps.Count - 1;

        Description = model.WizardSteps[Index].Description;
        ActionName = model.WizardSteps[Index].ActionName;
        // E.g. Index 0 of four steps gives the localized word for Step followed by "1/4".
        Name = $"{this.GetLocalizedString(LocalizationKeys.Step)} {Index + 1}/{model.WizardSteps.Count}";
    }

    private void SelectNone()
    {
        // Clears selection on every view model EnumerateChildren(true) yields, so only the
        // wizard's concept ends up selected.
        foreach (var concept in WorkspaceViewModel.EnumerateChildren(true))
        {
            concept.IsSelected = false;
        }
    }

    private void SelectConcept(IConcept concept, string tabId)
    {
        SelectNone();

        var selectedConcept = concept;
        var instanceId = tabId;
        var ancestor = (IConcept)concept.GetParent();

        // If the ancestor exclude children then select it
        if (ancestor?.GetType().GetAttribute<InvisibleChildrenAttribute>() != null)
        {
            // When the parent hides its children, the parent is selected instead and the tab id is
            // dropped.
            selectedConcept = ancestor;
            instanceId = null;
        }

        var concepts = WorkspaceViewModel.EnumerateChildren(true);
        // If the concept has no view model in the tree, the earlier SelectNone still leaves
        // nothing selected and no message is published.
        var selectedConceptViewModel = concepts.FirstOrDefault(c => c.Concept == selectedConcept);
        if (selectedConceptViewModel != null)
        {
            selectedConceptViewModel.ExpandParents();
            selectedConceptViewModel.IsSelected = true;
            // The published selection holds exactly one tab, for the chosen concept and tab id.
            eventAggregator.Publish(new SelectionChangedMessage(selectedConceptViewModel.BrowserViewModel, new[] { new SelectedTab { Concept = selectedConceptViewModel.Concept, TabId = instanceId } }));
        }
    }

    # region Event handling
    /// <summary>
    /// Handle the delete concept event ConceptDeletedMessage
    /// </summary>
    /// <param name="message"></param>
    private void HandleConceptDeleted(ConceptDeletedMessage message)
    {
        // The wizard closes only when it is open and its own concept is deleted; the step clean-up
        // below still runs.
        if (model.IsActive && Equals(message.Concept, conceptWizard))
        {
            Close();
        }

        foreach (var concept in message.Concept.GetDescendants(true))
        {
            // Only the first step referring to each descendant is cleared.
            var wizardStep = model.WizardSteps.FirstOrDefault(c => c.Concept.Value == concept);
            if (wizardStep == null) continue;
            // A cleared step has no concept, so the next ExecuteStep on it takes the
            // concept-creation path again.
            wizardStep.Concept = (Concept)null;
        }
    }

    /// <summary>
    /// Handle the delete object event WorkspaceObjectDetachedMessage
    /// </summary>
    /// <param name="message"></param>
    private void HandleWorkspaceObjectDeleted(WorkspaceObjectDetachedMessage message)
    {
        // Same clean-up as HandleConceptDeleted, for detached workspace objects, without closing
        // the dialog.
        foreach (var concept in message.WorkspaceObject.GetDescendants(true))
        {
            var wizardStep = model.WizardSteps.FirstOrDefault(c => c.Concept.Value == concept);
            if (wizardStep == null) continue;
            wizardStep.Concept = (Concept)null;
        }
    }

    /// <summary>
    /// Handle the change workspace event WorkspaceChangedMessage
    /// </summary>
    /// <param name="message"></param>
    private void HandleWorkspaceChange(WorkspaceChangedMessage message)
    {
        // Closes only when the workspace closes; other workspace changes leave the dialog open.
        if (message.Action == WorkspaceChangeAction.Closed)
        {
            Close();
        }
    }
    # endregion

    /// <summary>
    /// Also used by SelectConcept to publish selection changes.
    /// </summary>
    private readonly IEventAggregator eventAggregator;
    private readonly IDialogService dialogService;
    private readonly IExceptionService exceptionService;
    private readonly ITelemetryLogger telemetryLogger;

    /// <summary>
    /// The key passed to GetLocalizedString for the step label prefix.
    /// </summary>
    private enum LocalizationKeys
    {
        Step
    }
}
