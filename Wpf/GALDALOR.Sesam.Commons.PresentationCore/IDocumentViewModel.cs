/*
 * A content view model bound to a concept, with a check on whether it may close.
 */
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public interface IDocumentViewModel : IContentViewModel
    {
        ConceptCore.IConcept Concept { get; set; }

        bool CanClose();
    }
}
