/*
 * Backs a dialog where the user picks a concept type and a parent node in a tree, then creates the
 * concept when the dialog closes with OK. Initialize must run first. It builds the type list and
 * the parent tree, then selects the first type, which filters the tree, before choosing the first
 * valid parent. Each later type change filters the tree again. IDataErrorInfo validation of the
 * parent gates submission, and Close asks the workspace service to create the concept under that
 * parent.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class CreateConceptViewModel : DialogViewModel, IDataErrorInfo
    {
        #region Localization Keys
        enum LocalizationKeys
        {
            [DefaultString("Create Concept")]
            Title,
            [DefaultString("Concept Type")]
            [Description("The header for the group containing selection of concept type")]
            [Group(nameof(SelectedTypeHeader))]
            SelectedTypeHeader,
            [DefaultString("Select a type to create.")]
            [Description("The description for the group containing selection of concept type")]
            [Group(nameof(SelectedTypeDescription))]
            SelectedTypeDescription,
            [DefaultString("Parent")]
            [Description("The header for the group containing selection of parent")]
            [Group(nameof(ParentHeader))]
            ParentHeader,
            [DefaultString("Select a location to add the concept first in the tree view.")]
            [Description("The description for the group containing selection of parent")]
            [Group(nameof(ParentDescription))]
            ParentDescription,
            [DefaultString("Parent not specified.")]
            [Description("The message text displayed when no parent is specified")]
            ParentNotSpecified,
            [DefaultString("The concept cannot be added to the specified parent.")]
            [Description("The message text displayed when the concept cannot be added to the specified parent")]
            ConceptCannotBeAddedToSpecifiedParent
        }
        #endregion

        private readonly IObjectFactory objectFactory;
        private readonly IWorkspaceService workspaceService;

        public CreateConceptViewModel(ILocalizationService localizationService, IPresentationPreferences presentationPreferences,
                                      IObjectFactory objectFactory, IWorkspaceService workspaceService)
            : base(localizationService, presentationPreferences)
        {
            this.objectFactory = objectFactory;
            this.workspaceService = workspaceService;
            Title = this.GetLocalizedString(LocalizationKeys.Title);
            Width = 360;
            Height = 480;
            MinWidth = Width;
            MinHeight = Height;
            SizeToContent = System.Windows.SizeToContent.Height;
            Types = Array.Empty<ConceptTypeViewModel>();
        }

        /// <summary>
        /// Exposes the root as a one-item sequence so a tree view can bind to it as the top level;
        /// it is empty until Initialize sets Root.
        /// </summary>
        public IEnumerable<ParentViewModel> Children
        {
            get
            {
                if (Root != null)
                {
                    yield return Root;
                }
            }
        }

        public Concept CreatedConcept { get; private set; }

        /// <summary>
        /// The dialog-level error is the SelectedParent check, which covers both a missing parent
        /// and a parent the current type cannot be added to.
        /// </summary>
        public string Error => ((IDataErrorInfo) this)["SelectedParent"];

        public ParentViewModel Root { get; private set; }

        private ConceptTypeViewModel selectedConceptType;
        public ConceptTypeViewModel SelectedConceptType
        {
            get { return this.selectedConceptType; }
            set
            {
                // Filters only when the selection really changes to a non-null type; clearing the
                // selection keeps the last filter. Before Initialize, Root is null and nothing is
                // filtered.
                if (SetValue(ref this.selectedConceptType, value) && (value != null))
                {
                    Root?.Filter(value.Type);
                }
            }
        }

        private ParentViewModel selectedParent;
        public ParentViewModel SelectedParent
        {
            get { return this.selectedParent; }
            set
            {
                SetValue(ref this.selectedParent, value);
            }
        }

        public IEnumerable<ConceptTypeViewModel> Types { get; private set; }

        string IDataErrorInfo.this[string name]
        {
            get
            {
                // A missing parent is reported first. Otherwise both property names report a
                // parent that the last Filter marked invalid. An empty string means valid.
                if (name == "SelectedParent" && SelectedParent == null)
                {
                    return this.GetLocalizedString(LocalizationKeys.ParentNotSpecified);
                }
                if (name == "SelectedParent" || name == "SelectedConceptType")
                {
                    var selectedLocation = SelectedParent;
                    if (selectedLocation != null && !selectedLocation.IsValidParent)
                    {
                        return this.GetLocalizedString(LocalizationKeys.ConceptCannotBeAddedToSpecifiedParent);
                    }
                }
                return string.Empty;
            }
        }

        public override void Close()
        {
            // Creates the concept only on OK with both selections present; otherwise
            // CreatedConcept is left unset.
            if (DialogResult == DialogResult.OK
                && SelectedConceptType != null
                && SelectedParent != null)
            {
                CreatedConcept = (Concept)workspaceService.CreateConcept(SelectedConceptType.Type, SelectedParent.Concept);
            }
            base.Close();
        }

        public void Initialize(IWorkspace root, Type conceptType, Concept parent = null)
        {
            // Keeps factory types that conceptType is assignable from, sorted by their concept
            // index. The query is deferred, so each enumeration of Types builds new wrappers,
            // which still compare equal by Type.
            Types = objectFactory.GetObjectTypes()
                .Where(conceptType.IsAssignableFrom)
                .Select(t => new ConceptTypeViewModel(t))
                .OrderBy(conceptTypeViewModel => ConceptIndexAttribute.GetIndex(conceptTypeViewModel.Type));

            // Root must exist before the type is selected, because the SelectedConceptType setter
            // filters through Root, and the parent search needs that filtered tree. The optional
            // parent is handed to every node.
            Root = new ParentViewModel((CompositeConcept)root, parent);
            SelectedConceptType = Types.FirstOrDefault();
            // Null when no node can take the type, which makes validation fail.
            SelectedParent = Root.FindFirstValidParent();
        }

        /// <summary>
        /// Submission is allowed only when Error is empty: a parent is chosen and valid for the
        /// current type.
        /// </summary>
        protected override bool CanSubmit() => string.IsNullOrEmpty(((IDataErrorInfo)this).Error);
    }
}
