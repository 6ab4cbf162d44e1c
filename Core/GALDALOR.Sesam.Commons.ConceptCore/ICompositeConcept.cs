/*
 * Contract for parent concepts: add a child, check whether a child type may be added, suggest
 * names.
 */
using System;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public interface ICompositeConcept : IConcept
{
    void Add(IConcept concept);

    bool CanAdd(Type childConceptType, bool throwException = false, bool includeMultiplicityCheck = true);

    string SuggestConceptName(string newName);
}
