using GALDALOR.Sesam.Commons.ApplicationCore;
using System;
using System.Collections.Generic;
using System.Linq;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Sesam.Commons.PresentationCore.Actipro;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Provides management of views in the UI.
    /// </summary>
    public class ViewManager : GALDALOR.Sesam.Commons.PresentationCore.Actipro.ViewManager
    {
        /// <summary>
        /// Maps view model types to view types.
        /// </summary>
        private readonly Dictionary<Type, Type> viewTypes = new Dictionary<Type, Type>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewManager"/> class.
        /// </summary>
        /// <param name="viewModelFactory">An <see cref="IViewModelFactory"/> instance.</param>
        /// <param name="eventAggregator">The instance of an <see cref="IEventAggregator"/>.</param>
        public ViewManager(IViewModelFactory viewModelFactory, IEventAggregator eventAggregator)
            : base(viewModelFactory, eventAggregator)
        {
            this.eventAggregator.Subscribe<OpenDocumentViewMessage>(OpenDocumentView);
            this.eventAggregator.Subscribe<OpenToolViewMessage>(OpenToolView);
            this.eventAggregator.Subscribe<WorkspaceLoadedMessage>(HandleWorkspaceLoadedMessage);
        }

        /// <summary>
        /// Configures a view model type with a specific view type.
        /// </summary>
        /// <param name="sourceType">The type of view, resolved by type.</param>
        /// <param name="type">The type of view, resolved by type.</param>
        public override void Configure(Type sourceType, Type type)
        {
            // Configuring the same view model type again replaces the earlier mapping.
            viewTypes[sourceType] = type;
        }

        private void OpenDocumentView(OpenDocumentViewMessage message)
        {
            var documentType = message.ViewModelType;
            if (documentType == null)
            {
                // Takes the first mapping whose key is assignable from the concept type and whose
                // value is a document view model; with several matches, dictionary order decides
                // which is used.
                var pair = viewTypes
                    .FirstOrDefault(kvp => kvp.Key.IsAssignableFrom(message.ConceptType) && typeof(IDocumentViewModel).IsAssignableFrom(kvp.Value));

                documentType = pair.Value;
            }

            if (documentType == null)
            {
                return;
            }

            // Check if there is an existing document view
            var existingDocuments = new List<IDocumentViewModel>();
            foreach (var existingDocument in GetDocuments())
            {
                // A document matches only on exact view model type and the same concept reference.
                if (existingDocument.GetType() == documentType && existingDocument.Concept == message.Concept)
                {
                    // Without an update request the existing document is activated and no new one
                    // is opened; with an update request every match is closed and replaced by a
                    // fresh document.
                    if (message.UpdateDocument)
                    {
                        existingDocuments.Add(existingDocument);
                    }
                    else
                    {
                        ActivateDocument(existingDocument);
                        return;
                    }
                }
            }

            // Close old documents, if any
            foreach (var existingDocument in existingDocuments)
            {
                CloseDocument(existingDocument);
            }

            // Open it, if not
            var document = (IDocumentViewModel)ViewModelFactory.CreateViewModel(documentType);
            document.Concept = message.Concept;
            OpenDocument(document);

            if (message.IsUserInitiated)
            {
                // Only user-initiated opens publish the default view selection with reload.
                PrepareDefaultVisualizationView(ActiveContent, true);
            }
        }

        private void HandleWorkspaceLoadedMessage(WorkspaceLoadedMessage message)
        {
            // After a workspace loads, the last document is announced without reload; with no
            // documents nothing is published.
            var documentToActivate = Documents.LastOrDefault();
            PrepareDefaultVisualizationView(documentToActivate, false);
        }

        private void PrepareDefaultVisualizationView(IContentViewModel activatedViewModel, bool shouldReload)
        {
            if (activatedViewModel == null)
            {
                return;
            }

            eventAggregator.Publish(new DefaultViewSelectedMessage(activatedViewModel, shouldReload));
        }

        private void OpenToolView(OpenToolViewMessage message)
        {
            var toolType = viewTypes
                .FirstOrDefault(kvp => kvp.Key.IsAssignableFrom(message.ConceptType) && typeof(IToolViewModel).IsAssignableFrom(kvp.Value))
                .Value;

            // Concept types with no matching tool view are ignored silently.
            if (toolType == null)
            {
                return;
            }

            ShowTool(toolType);
        }
    }
}
