using MELVENIX.Sesam.Core.Workflow.Sestra.ElementNodeMappingCommon;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping
{
    /// <summary>
    /// Application of element sets and assignments of arbitrary objects of generic type T to elements.
    /// </summary>
    /// <typeparam name="T">Type to be assigned.</typeparam>
    public class ElementMapper<T> : IElementMapper<T>
    {
        /// <summary>
        /// Manager of element sets required to make assignments to element sets.
        /// </summary>
        private readonly IElementSets elementSets;

        /// <summary>
        /// Assignments of default value, individual element values and element set values.
        /// </summary>
        private readonly Dictionary<int, T> elementAssignments;
        /// <summary>
        /// Set names are stored trimmed, and lookups trim too, so surrounding spaces do not affect
        /// matching.
        /// </summary>
        private readonly Dictionary<string, T> elementSetAssignments;
        /// <summary>
        /// Holds default(T) until a default is set, which is null for reference types such as
        /// string.
        /// </summary>
        private T defaultAssignment;

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementMapper{T}" /> class.
        /// </summary>
        public ElementMapper(IElementSets elementSets)
        {
            // elementSets may be null; set assignments are then never found, and lookups fall back
            // to the default.
            this.elementSets = elementSets;

            elementAssignments = new Dictionary<int, T>();
            elementSetAssignments = new Dictionary<string, T>();
        }

        /// <summary>
        /// Set the default object value.
        /// </summary>
        /// <param name="assignedObject">Assigned object default value.</param>
        public void SetDefaultObject(T assignedObject)
        {
            defaultAssignment = assignedObject;
        }

        /// <summary>
        /// Assign an individual value to the specified element id.
        /// </summary>
        /// <param name="elementId">ElementId id.</param>
        /// <param name="assignedObject">Assigned object.</param>
        public void AssignObject(int elementId, T assignedObject)
        {
            elementAssignments[elementId] = assignedObject;
        }

        /// <summary>
        /// Add new element set assignment.
        /// </summary>
        /// <param name="elementSet">ElementId set.</param>
        /// <param name="assignedObject">Assigned object.</param>
        public void AssignObject(string elementSet, T assignedObject)
        {
            // A null set name throws here because Trim is called on it.
            elementSetAssignments[elementSet.Trim()] = assignedObject;
        }

        /// <summary>
        /// Assign list or <see cref="Assignment{T}"/> values.
        /// </summary>
        /// <param name="assignments">Assignments.</param>
        public void AssignObjects(IEnumerable<Assignment<T>> assignments)
        {
            foreach (var assignment in assignments)
            {
                if (assignment is ElementAssignment<T> elementAssignment)
                {
                    AssignObject(elementAssignment.ElementId, elementAssignment.Value);
                }
                else if (assignment is ElementSetAssignment<T> elementSetAssignment)
                {
                    AssignObject(elementSetAssignment.ElementSet, elementSetAssignment.Value);
                }
                else
                {
                    // Every unrecognised assignment type replaces the default, so the last one in
                    // the sequence wins.
                    SetDefaultObject(assignment.Value);
                }
            }
        }

        /// <summary>
        /// Assign a list of <see cref="Assignment{T}"/> values, translating from external to internal ElementId ids.
        /// </summary>
        /// <param name="assignments">Assighnements.</param>
        public void AssignObjects(IEnumerable<Assignment<T>> assignments, IDictionary<int, int> externalToInternalElementIds)
        {
            foreach (var assignment in assignments)
            {
                if (assignment is ElementAssignment<T> elementAssignment)
                {
                    // The indexer throws KeyNotFoundException when an external id has no internal
                    // mapping.
                    var internalElementId = externalToInternalElementIds[elementAssignment.ElementId];
                    AssignObject(internalElementId, elementAssignment.Value);
                }
                else if (assignment is ElementSetAssignment<T> elementSetAssignment)
                {
                    AssignObject(elementSetAssignment.ElementSet, elementSetAssignment.Value);
                }
                else
                {
                    SetDefaultObject(assignment.Value);
                }
            }
        }

        /// <summary>
        /// Find the assigned value for a specific elementId id.
        /// </summary>
        /// <param name="internalElementId">Element id.</param>
        /// <returns>Value assigned to the elementId id given.</returns>
        public T FindAssignedObjectForElement(int internalElementId)
        {
            // Lookup order: an individual element assignment first, then the first assigned set in
            // the order returned by FindElementSets, then the default.
            if (elementAssignments.TryGetValue(internalElementId, out var foundAssignment))
                return foundAssignment;

            var setsOfElement = elementSets?.FindElementSets(internalElementId);

            if (setsOfElement == null || !setsOfElement.Any())
                return defaultAssignment;

            foreach (var readElementSet in setsOfElement)
            {
                // A set the element belongs to but that has no assignment is skipped, and the
                // search goes on to the next set.
                if (elementSetAssignments.TryGetValue(readElementSet.Trim(), out foundAssignment))
                    return foundAssignment;
            }

            return defaultAssignment;
        }

        /// <summary>
        /// Get the default object assignment, if any.
        /// </summary>
        /// <returns>Default assignment.</returns>
        public T GetDefaultObject()
        {
            return defaultAssignment;
        }
    }
}
