/*
 * Wraps one validation ErrorEntry for display, keeping its message, a warning flag from its
 * severity, the object it was raised on, the property name, and the concept that owns that object,
 * whose name becomes SourceName.
 */
using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public class StatusItem : ObservableObject
    {
        public StatusItem(ErrorEntry result, IRelationalObject source, string propertyName)
        {
            Message = result.ErrorMessage;

            Source = source ?? throw new System.ArgumentNullException(
                         "source",
                         "The source should be specified, and must be an IRelationalObject.");

            // The source itself when it is a concept, otherwise its IConcept ancestor; SourceName
            // is null when neither is found.
            Concept = source as IConcept ?? source.GetAncestor<IConcept>(false);
            PropertyName = propertyName;
            IsWarning = result.Severity == Severity.Warning;
        }

        public bool IsWarning { get; set; }

        public string Message { get; private set; }

        public string PropertyName { get; private set; }

        public IRelationalObject Source { get; private set; }

        public IConcept Concept { get; private set; }

        public string SourceName => Concept?.Name;
    }
}
