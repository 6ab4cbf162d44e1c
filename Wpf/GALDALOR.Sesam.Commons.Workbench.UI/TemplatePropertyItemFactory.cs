/*
 * Extends the property grid item factory so that reference-typed properties get a filtered
 * reference item carrying the given reference property type, while the base factory builds all
 * other properties. The workspace service and view type pass through to the base and are reused
 * for the filtered item.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using PropertyTools.Wpf;
using System.ComponentModel;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class TemplatePropertyItemFactory : LocalPropertyGridOperator
    {
        private readonly string referencePropertyType;

        public TemplatePropertyItemFactory(ILocalizationService localizationService,
                                           string referencePropertyType,
                                           IWorkspaceService workspaceService = null,
                                           PropertyViewType viewType = PropertyViewType.PropertiesView)
            : base(localizationService, workspaceService: workspaceService, viewType: viewType)
        {
            this.referencePropertyType = referencePropertyType;
        }

        protected override PropertyItem CreateCore(PropertyDescriptor pd, PropertyDescriptorCollection properties)
        {
            PropertyItem propertyItem;
            // A property counts as a reference when ReferenceInterface is assignable from its
            // declared type, which includes derived interfaces and implementing classes.
            if (ReferenceInterface.IsAssignableFrom(pd.PropertyType))
            {
                propertyItem = new FilteredReferencePropertyItem(pd, properties, this.WorkspaceService, this.referencePropertyType);
            }
            else
            {
                propertyItem = base.CreateCore(pd, properties);
            }

            return propertyItem;
        }
    }
}
