/*
 * Disposable contract for a whole finite element model built from a model file. CreateModel takes
 * the file path and a flag for processing selected data types. Counts, id collections and
 * per-number accessors then cover elements, nodes and result cases. Nodal and element results are
 * addressed by an element or node number paired with a result case number. Table of contents
 * writers, the underlying ISifDataReader and several clearing methods complete the contract.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementModel : IDisposable
    {
        int Id { get; }
        int NumberOfFiniteElements { get; }
        int NumberOfFiniteElementNodes { get; }
        int NumberOfNodesWithBoundaryConditions { get; }
        int NumberOfNodesWithTransformations { get; }
        int NumberOfResultCases { get; }
        long TotalNumberOfFiniteElementNodeResults { get; }
        long TotalNumberOfFiniteElementResults { get; }
        long TotalNumberOfFiniteElementBeamResults { get; }
        int CreateModel(string finiteElementModelFile, bool processSelectedDataTypes);
        /// <summary>
        /// The three id collections are IFiniteElementCollection instances, so each is IDisposable
        /// and keyed by long even though the accessors below take int numbers.
        /// </summary>
        IFiniteElementCollection GetFiniteElementIds { get; }
        IFiniteElementCollection GetFiniteElementNodeIds { get; }
        IFiniteElementCollection GetFiniteElementResultCaseIds { get; }
        IFiniteElement GetFiniteElement(int elementNumber);
        (ISesamCoreElement? SesamCoreElement, ISesamCoreMaterial? SesamCoreMaterial) GetSesamCoreElement(int elementNumber, double delta);
        /// <summary>
        /// Callers that omit geono pass -1.
        /// </summary>
        IFiniteElementNode GetFiniteElementNode(int nodeNumber, int geono = -1);
        IFiniteElementResultCase GetFiniteElementResultCase(int resultCaseNumber);
        IFiniteElementNodeResult GetFiniteElementNodeAcceleration(int nodeNumber, int resultCaseNumber);
        IFiniteElementNodeResult GetFiniteElementNodeDisplacement(int nodeNumber, int resultCaseNumber);
        IFiniteElementNodeResult GetFiniteElementNodeVelocity(int nodeNumber, int resultCaseNumber);
        IFiniteElementResult GetFiniteElementStress(int elementNumber, int resultCaseNumber);
        IFiniteElementResult GetFiniteElementStrain(int elementNumber, int resultCaseNumber);
        IFiniteElementResult GetFiniteElementForce(int elementNumber, int resultCaseNumber);
        /// <summary>
        /// Fills the caller-supplied sorted dictionary instead of returning one. The entries are
        /// keyed by int and come from the given node and the ids of the beams connected to it.
        /// </summary>
        void GetFiniteElementBeamEnd(SortedDictionary<int, IFiniteElementBeamEnd> beamEndData, int node, List<int> connectedBeamIds);
        /// <summary>
        /// Write-only switch: there is no getter, so the current setting cannot be read back
        /// through this interface.
        /// </summary>
        bool ComputeExtrapolationMatrix { set; }
        IFiniteElementResult GetFiniteElementResult(int elementNumber, int resultCaseNumber);
        /// <summary>
        /// One overload takes a file path, the other an already open StreamWriter.
        /// </summary>
        void WriteFiniteElementModelTableOfContents(string finiteElementModelTableOfContentsFile);
        void WriteFiniteElementModelTableOfContents(StreamWriter finiteElementModelTableOfContentsFile);
        /// <summary>
        /// Takes the data type names as a list of strings, together with an open StreamWriter to
        /// write to.
        /// </summary>
        void WriteFiniteElementModelSelectedDataTypes(List<string> listOfDataTypes, StreamWriter finiteElementModelTableOfContentsFile);
        /// <summary>
        /// Exposes the ISifDataReader behind the model, the same reader type that
        /// IFiniteElementResultCollection.BuildResultCases takes.
        /// </summary>
        ISifDataReader CoreModel { get; }
        void ClearResultPointDefinition();
        void ClearSmallContainers();
        void Close();
    }
}
