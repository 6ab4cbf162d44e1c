using System;
using System.Collections.Generic;
using System.Linq;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Represents a custom Reference Property Editor.
    /// </summary>
    public class ReferencePropertyItem : PropertyItem
    {
        private readonly IWorkspaceService workspaceService;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:GALDALOR.Sesam.Commons.Workbench.UI.ReferencePropertyItem" /> class.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        /// <param name="properties">The collection describing all properties.</param>
        /// <param name="workspaceService">The Workspace service</param>
        public ReferencePropertyItem(System.ComponentModel.PropertyDescriptor descriptor,
            System.ComponentModel.PropertyDescriptorCollection properties, IWorkspaceService workspaceService)
            : base(descriptor, properties)
        {
            this.workspaceService = workspaceService;
        }

        /// <summary>
        /// Gets all concepts of the given type that can be referenced from the property editor
        /// </summary>
        public virtual IEnumerable<Concept> AllConcepts
        {
            get
            {
                var workspace = workspaceService.GetCurrentWorkspace();

                if (workspace != null)
                {
                    var conceptType = GetConceptType();

                    // Only descendants of the current workspace are offered, filtered by the
                    // property's generic argument type.
                    var concepts = workspace
                        .GetDescendants()
                        .Where(conceptType.IsInstanceOfType)
                        .Cast<Concept>()
                        .ToList();

                    // A null entry is appended so the editor can offer an empty choice that clears
                    // the reference; callers must expect one null item in the list.
                    concepts.Add(null);

                    return concepts;
                }

                // With no workspace open the list is empty, without the null entry.
                return new List<Concept>();
            }
        }

        /// <summary>
        /// Gets the name of the type which can be returned
        /// </summary>
        public string ConceptTypeName
        {
            get { return Descriptor.PropertyType.Name; }
        }

        /// <summary>
        /// Assumes the property type is generic and takes its first type argument; a non-generic
        /// property type makes the index throw.
        /// </summary>
        public Type GetConceptType()
        {
            return Descriptor.PropertyType.GetGenericArguments()[0];
        }

        public void SetValue(object instance, object value)
        {
            Descriptor.SetValue(instance, value);
            // Raised after every set so bound views re-read the candidate list.
            RaisePropertyChanged(nameof(AllConcepts));
        }
    }
}
