/*
 * Abstract base giving subclasses a settable parent concept and workspace service, plus hooks to
 * report a concept type and create concepts.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

using System;

public abstract class MultipleConceptGeneratorModel
{
    public CompositeConcept Parent { get; set; }

    public IWorkspaceService WorkspaceService { get; set; }

    public abstract Type GetConceptType();

    public abstract void CreateConcepts();

    public abstract bool CanCreateConcepts();
}
