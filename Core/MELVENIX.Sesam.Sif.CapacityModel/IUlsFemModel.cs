/*
 * Contract for a disposable finite element model that maps external node and element numbers to
 * internal ones. It also looks up elements, element properties and node coordinates, fetches
 * single nodes and elements by id, and returns a core element and material for an id and a double.
 * Most lookups take an external-to-internal map as an argument, so callers first get that map from
 * ExternalInternalNodeMap or ExternalInternalElementMap and then pass it in. The SortedDictionary
 * results are keyed by int.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public interface IUlsFemModel : System.IDisposable
    {
        SortedDictionary<int, int> ExternalInternalNodeMap();
        SortedDictionary<int, int> ExternalInternalElementMap();
        void UpdateExternalInternalNodeMap( SortedDictionary<int, int> externalInternalNodeMap, SortedDictionary<int, int> internalExternalNodeMap,
            int[] internalNodeNumbers );
        List<Gelmnt1> ListOfElements( List<int> listOfFiniteElementIds, SortedDictionary<int, int> externalInternalElementMap );
        SortedDictionary<int, Gelmnt1> SortedListOfElements( IReadOnlyList<int> listOfFiniteElementIds, SortedDictionary<int, int> externalInternalElementMap );
        SortedDictionary<int, Gelref1> SortedListOfElementProperties( IReadOnlyList<int> listOfFiniteElementIds,
            SortedDictionary<int, int> externalInternalElementMap );
        List<Gcoord> ListOfNodeCoordinates( List<int> listOfExternalFiniteElementNodeIds, SortedDictionary<int, int> externalInternalNodeMap );
        /// <summary>
        /// This overload takes internal node ids directly, so it needs no map argument.
        /// </summary>
        List<Gcoord> ListOfNodeCoordinates( List<int> listOfInternalFiniteElementNodeIds );
        /// <summary>
        /// Takes element definitions of the type ListOfElements returns, so the two calls can be
        /// chained.
        /// </summary>
        SortedDictionary<int, Gcoord> SortedListOfNodeCoordinates( List<Gelmnt1> listOfElements );
        IFiniteElementNode GetNode(int id);
        IFiniteElement GetElement( int id );
        IFiniteElementCollection GetFiniteElementNodeIds { get; }
        (ISesamCoreElement sesamCoreElement, ISesamCoreMaterial sesamCoreMaterial) GetSesamCoreElementAndMaterial( int id, double d );
    }
}
