/*
 * Narrows the concepts offered by a reference property to those whose runtime type's full name
 * equals a given string, leaving everything else to ReferencePropertyItem.
 */
using GALDALOR.Sesam.Commons.ConceptCore;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class FilteredReferencePropertyItem : ReferencePropertyItem
    {
        private readonly string propertyType;

        public FilteredReferencePropertyItem(PropertyDescriptor descriptor,
                                             PropertyDescriptorCollection properties,
                                             IWorkspaceService workspaceService,
                                             string propertyType)
            : base(descriptor, properties, workspaceService)
        {
            this.propertyType = propertyType;
        }

        /// <summary>
        /// Null entries and types that differ from the full name, subclasses included, are dropped,
        /// and a new list is built on every read.
        /// </summary>
        public override IEnumerable<Concept> AllConcepts => base.AllConcepts.Where(x => x?.GetType().FullName == this.propertyType).ToList();
    }
}
