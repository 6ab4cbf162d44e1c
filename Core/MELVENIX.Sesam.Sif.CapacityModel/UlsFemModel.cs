using System.Collections.Generic;

using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// ISesamCoreCapacityModel
    /// - This class  is a help-class to compute a Sesam Core capacity model
    /// </summary>
    public class UlsFemModel : IUlsFemModel, System.IDisposable
    {
        /// <summary>
        /// The whole wrapper reads through this one model; every map and lookup method below works
        /// on its CoreModel, so it must be set before any of them is called.
        /// </summary>
        private IFiniteElementModel FiniteElementModel { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="location"></param>
        /// <param name="modelFileName"></param>
        /// <param name="outputFolder"></param>
        /// <returns></returns>
        public UlsFemModel(string location, string modelFileName, string outputFolder)
        {
            // The model is fetched once here and held for the lifetime of this object; Dispose
            // releases it, so no method should be called after disposal.
            FiniteElementModel = UlsCoreModel.Get("UlsFemModel", location, modelFileName, outputFolder);
        }

        ///////////////////////////////////////////////////////////////////////////////////////
        // Part 2

        /// <summary>
        /// ExternalInternalNodeMap: Create a map for node numbers -- Global External -> Global Internal
        /// - The key to the map is the External Node Id and the value is the internal Node Id
        /// </summary>
        /// <returns> The map Global External -> Global Internal </returns>
        public SortedDictionary<int, int> ExternalInternalNodeMap() =>
            DecoderExternalHelpers.GetExternalInternalNodeMap(FiniteElementModel.CoreModel);

        /// <summary>
        /// ExternalInternalElementMap: Create a map for element numbers -- Global External -> Global Internal
        /// - The key to the map is the External Element Number and the value is the internal Element Number
        /// </summary>
        /// <returns> The map Global External -> Global Internal </returns>
        public SortedDictionary<int, int> ExternalInternalElementMap() =>
            DecoderExternalHelpers.GetExternalInternalElementMap(FiniteElementModel.CoreModel);

        /// <summary>
        /// UpdateExternalInternalNodeMap: Update the node map external -- internal and internal -- external
        /// - If the key (nodeId) already exists in the dictionary, update the value with the new calculated value
        /// - If the key (nodeId) not exists in the dictionary, add the new key and new value
        /// </summary>
        /// <param name="externalInternalNodeMap"></param>
        /// <param name="internalExternalNodeMap"></param>
        /// <param name="internalNodeNumbers"></param>
        public void UpdateExternalInternalNodeMap(SortedDictionary<int, int> externalInternalNodeMap
                                                , SortedDictionary<int, int> internalExternalNodeMap
                                                , int[] internalNodeNumbers) =>
            DecoderExternalHelpers.UpdateExternalInternalNodeMap(externalInternalNodeMap, internalExternalNodeMap
                                                                , FiniteElementModel.CoreModel, internalNodeNumbers);

        /// <summary>
        /// ListOfElements: Take a list of element id's (external numbering, starting with 0) and return the element spec
        /// </summary>
        /// <param name="listOfFiniteElementIds"></param>
        /// <param name="externalInternalElementMap"></param>
        /// <returns></returns>
        public List<Gelmnt1> ListOfElements(List<int> listOfFiniteElementIds
                                          , SortedDictionary<int, int> externalInternalElementMap) =>
            DecoderExternalHelpers.GetElementSpecForListOfElements(FiniteElementModel.CoreModel
                                                                 , listOfFiniteElementIds, externalInternalElementMap);

        /// <summary>
        /// SortedListOfElements: Take a list of element id's (external numbering, starting with 0) and return the element spec
        /// </summary>
        /// <param name="listOfFiniteElementIds"></param>
        /// <param name="externalInternalElementMap"></param>
        /// <returns>The sorted (=internal numbering, starting with 0) list of element specification</returns>
        public SortedDictionary<int, Gelmnt1> SortedListOfElements(IReadOnlyList<int> listOfFiniteElementIds
                                                                 , SortedDictionary<int, int> externalInternalElementMap) =>
            DecoderExternalHelpers.GetSortedElementSpecForListOfElements(FiniteElementModel.CoreModel
                                                                       , listOfFiniteElementIds, externalInternalElementMap);

        /// <summary>
        /// SortedListOfElementProperties: Take a list of element id's (external numbering, starting with 0) and return the element properties
        /// </summary>
        /// <param name="listOfFiniteElementIds"></param>
        /// <param name="externalInternalElementMap"></param>
        /// <returns>The sorted (=internal numbering, starting with 0) list of element properties</returns>
        public SortedDictionary<int, Gelref1> SortedListOfElementProperties(IReadOnlyList<int> listOfFiniteElementIds
                                                                          , SortedDictionary<int, int> externalInternalElementMap) =>
            DecoderExternalHelpers.GetSortedElementPropForListOfElements(FiniteElementModel.CoreModel
                                                                       , listOfFiniteElementIds, externalInternalElementMap);

        /// <summary>
        /// ListOfNodeCoordinates: Take of list of node id's (external numbering, starting with 0) that are a part of a finite element and
        /// return the list of node coordinates
        /// </summary>
        /// <param name="listOfExternalFiniteElementNodeIds"></param>
        /// <param name="externalInternalNodeMap"></param>
        /// <returns>A list of node cordinates</returns>
        public List<Gcoord> ListOfNodeCoordinates(List<int> listOfExternalFiniteElementNodeIds
                                                , SortedDictionary<int, int> externalInternalNodeMap) =>
            DecoderExternalHelpers.GetNodeCoordinatesForListOfNodes(FiniteElementModel.CoreModel
                                                                  , listOfExternalFiniteElementNodeIds, externalInternalNodeMap);

        /// <summary>
        /// ListOfNodeCoordinates: Take of list of node id's that are a part of a finite element and
        /// return the list of node coordinates
        /// </summary>
        /// <param name="listOfInternalFiniteElementNodeIds"></param>
        /// <returns>A list of node cordinates</returns>
        public List<Gcoord> ListOfNodeCoordinates(List<int> listOfInternalFiniteElementNodeIds) =>
            DecoderExternalHelpers.GetNodeCoordinatesForListOfNodes(FiniteElementModel.CoreModel, listOfInternalFiniteElementNodeIds);

        /// <summary>
        /// SortedListOfNodeCoordinates: Take of list of node id's that are a part of a finite element and
        /// return the list of node coordinates
        /// </summary>
        /// <param name="listOfElements"></param>
        /// <returns>A list of node cordinates</returns>
        public SortedDictionary<int, Gcoord> SortedListOfNodeCoordinates(List<Gelmnt1> listOfElements) =>
            DecoderExternalHelpers.GetNodeCoordinatesSorted(FiniteElementModel.CoreModel, listOfElements);

        ///////////////////////////////////////////////////////////////////////////////////////
        // Part 4

        public IFiniteElementNode GetNode(int id) => FiniteElementModel.GetFiniteElementNode(id, -1);
        /// <summary>
        /// Element lookups here take the id as given; the helpers above need an
        /// external-to-internal map when ids use external numbering.
        /// </summary>
        public IFiniteElement GetElement(int id) => FiniteElementModel.GetFiniteElement(id);
        /// <summary>
        /// The collection comes from the model each time it is read; nothing is cached on this
        /// class.
        /// </summary>
        public IFiniteElementCollection GetFiniteElementNodeIds => FiniteElementModel.GetFiniteElementNodeIds;

        /// <summary>
        /// The delta is passed straight through to the model together with the element id, and the
        /// element and its material come back as a pair.
        /// </summary>
        public (ISesamCoreElement, ISesamCoreMaterial) GetSesamCoreElementAndMaterial(int id, double delta) =>
            FiniteElementModel.GetSesamCoreElement(id, delta);

        /// <summary>
        /// The null-conditional keeps Dispose from throwing if the model was never obtained.
        /// </summary>
        public void Dispose()=> FiniteElementModel?.Dispose();
    }
}
