/*
 * Dialog view model that creates and configures a reference object for a given type. The
 * constructor fixes the dialog's title and size and builds the property grid factories from the
 * injected services. Initialize must then be called to fill Reference. It scans the assembly of
 * the given type for a concrete ReferentialObjectBase subclass whose generic base is closed over
 * that type. It then instantiates that class and gives it the current workspace plus the ancestor
 * and parent-type filters. If no such class exists, Reference is left as it was, which is null on
 * a fresh instance.
 */
using System;
using System.Linq;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class SelectReferenceViewModel : DialogViewModel
    {
        private readonly IWorkspaceService workspaceService;
        private readonly IObjectFactory objectFactory;

        public SelectReferenceViewModel(ILocalizationService localizationService, IPresentationPreferences presentationPreferences,
            IWorkspaceService workspaceService, IDialogService dialogService, IEventAggregator eventAggregator, IObjectFactory objectFactory, IMessageBoxService messageBoxService) : 
            base(localizationService, presentationPreferences, true, true)
        {
            this.workspaceService = workspaceService;
            this.objectFactory = objectFactory;

            Title = this.GetLocalizedString(LocalizationKeys.Title);
            // The dialog opens at 360 by 180, and those values become its minimums;
            // SizeToContent.Height then lets the height grow to fit the content while the width
            // stays set.
            Width = 360;
            Height = 180;
            MinWidth = Width;
            MinHeight = Height;
            SizeToContent = System.Windows.SizeToContent.Height;

            PropertyItemFactory = new LocalPropertyGridOperator(localizationService, workspaceService, PropertyViewType.PropertiesView);
            PropertyControlFactory = new LocalPropertyGridControlFactory(localizationService, dialogService, workspaceService, eventAggregator,messageBoxService,null);
        }

        public LocalPropertyGridControlFactory PropertyControlFactory { get; private set; }

        public LocalPropertyGridOperator PropertyItemFactory { get; private set; }

        public ReferentialObjectBase Reference { get; private set; }

        public void Initialize(Type type, Concept ancestor ,Type parentType)
        {
            //Get correct type of reference based on type
            var referenceType = GetReferenceType(type);
            if (referenceType != null)
            {
                // The found class needs a public parameterless constructor; otherwise
                // Activator.CreateInstance throws, and nothing here catches it.
                var instance = Activator.CreateInstance(referenceType);
                Reference = instance as ReferentialObjectBase;
                if (Reference != null)
                {
                    Reference.CurrentWorkspaceBase = workspaceService.GetCurrentWorkspace();
                    Reference.AncestorFilter = ancestor;
                    Reference.ParentTypeFilter = parentType;
                }
            }
        }

        private Type GetReferenceType(Type type)
        {
            foreach (var objectType in type.Assembly.GetTypes().Where(t=>!t.IsAbstract && t.IsSubclassOf(typeof(ReferentialObjectBase))))
            {
                var containsReference = false;
                // Walks from the candidate class up its base chain, stopping before
                // ReferentialObjectBase. It flags the candidate when any generic class on the way
                // has the requested type as its first type argument.
                for (var tType = objectType; tType != null && tType != typeof(ReferentialObjectBase); tType = tType.BaseType)
                {
                    if (tType.IsGenericType && tType.GenericTypeArguments[0] == type)
                        containsReference = true;
                }
                // The first matching class in the order GetTypes yields them wins; null is
                // returned when none matches.
                if (containsReference)
                    return objectType;
            }
            return null;
        }

        #region Localization

        private enum LocalizationKeys
        { Title }

        #endregion Localization
    }
}
