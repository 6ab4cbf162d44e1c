using System.Collections.Immutable;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Graph;
using DataTypes = MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Holds the element-to-node and node-to-element adjacency of one plate or stiffener, plus counters
/// for handing out reference point ids and indices.
/// </summary>
public class UlsFeAdjacencyData
{
    public UlsFeAdjacencyData(int id, SortedDictionary<int, int[]> elementNodeConnectivity)
    {
        Id = id;
        // The node-to-element list is built from the element-to-node list, so this assignment must
        // come before the next line.
        ElementNodeConnectivity = UlsFeAdjacencyDataAlgorithms.ConvertIntrinsicConnectionsToAdjacencyConnections(elementNodeConnectivity);
        NodeElementConnectivity = new Adjacency(ElementNodeConnectivity, false, false);
        // Identifiers count down from -1 and indexes count up from 0, so generated identifiers
        // stay negative and cannot clash with non-negative mesh ids.
        _currentReferencePointIdentifier = -1;
        _currentReferencePointIndex = 0;
    }

    public UlsFeAdjacencyData(int id, Adjacency elementNodeConnectivity, Adjacency nodeElementConnectivity)
    {
        Id = id;
        ElementNodeConnectivity = elementNodeConnectivity;
        NodeElementConnectivity = nodeElementConnectivity;
        _currentReferencePointIdentifier = -1;
        _currentReferencePointIndex = 0;
       }

    public int Id { get; }
    public Adjacency ElementNodeConnectivity { get; }
    public Adjacency NodeElementConnectivity { get; }
    
    private int _currentReferencePointIdentifier;
    private int _currentReferencePointIndex;

    /// <summary>
    /// Each read returns the current value, then decrements it: -1, -2, -3 and so on. Reading it in
    /// a debugger or a log also consumes a value.
    /// </summary>
    public int GetNextReferencePointIdentifier
    {
        get
        {
            var ret = _currentReferencePointIdentifier;
            _currentReferencePointIdentifier--;
            return ret;
        }
    }
    /// <summary>
    /// Each read returns the current value, then increments it: 0, 1, 2 and so on, with the same
    /// side effect on every read.
    /// </summary>
    public int GetNextReferencePointIndex
    {
        get
        {
            var ret = _currentReferencePointIndex;
            _currentReferencePointIndex++;
            return ret;
        }
    }
    
}

/// <summary>
/// container for static algoithms for Ultimate limit state Finite Element adjacency functionality.
/// </summary>
public static class UlsFeAdjacencyDataAlgorithms
{
    /// <summary>
    /// Converts data extracted from nodal connections info as given by dictionary<int,int[]> into an 
    /// Adjacency structure.
    /// </summary>
    /// <param name="elementNodeConnectivity"></param>
    /// <returns></returns>
    public static Adjacency ConvertIntrinsicConnectionsToAdjacencyConnections(SortedDictionary<int, int[]> elementNodeConnectivity)
    {
        var ret = new Adjacency();
        foreach (var element in elementNodeConnectivity)
        {
            // Each element becomes a vertex keyed by the element id whose neighbours are its node
            // ids; a duplicate key in the target throws if Adjacency.Add keeps dictionary
            // semantics.
            ret.Add(element.Key, new Vertex(element.Key, element.Value, false));
        }

        return ret;
    }

    /// <summary>
    /// Converts data extracted from nodal connections info as given by dictionary<int,int[]> into an
    /// Adjacency structure.
    /// </summary>
    /// <param name="elementNodeConnectivity"></param>
    /// <param name="nodeElementConnectivity"></param>
    /// <returns>Tuple(elementNodeConnectivity, nodeElementConnectivity)</returns>
    public static (Adjacency, Adjacency) ConvertIntrinsicConnectionsToAdjacencyConnections(SortedDictionary<int, int[]> elementNodeConnectivity,
        SortedDictionary<int, List<int>> nodeElementConnectivity)
    {
        var retA = new Adjacency();
        var retB = new Adjacency();
        foreach (var element in elementNodeConnectivity)
        {
            retA.Add(element.Key, new Vertex(element.Key, element.Value, false));
        }
        // The node-to-element list is copied as given, not derived, so the caller must keep it
        // consistent with the element list.
        foreach (var element in nodeElementConnectivity)
        {
            retB.Add(element.Key, new Vertex(element.Key, element.Value, false));
        }

        return (retA, retB);
    }
    
    /// <summary>
    /// Computes the needed internal/local topological dependencies (adjacency lists) from the 
    /// model given by the IUlsFemModel type.
    /// </summary>
    /// <param name="capacityModel"></param>
    /// <param name="femModel"></param>
    /// <param name="externalInternalElementMap"></param>
    /// <returns>Adjacency list built on the model given by the IUlsFemModel type</returns>
    public static SortedDictionary<int, UlsFeAdjacencyData> ComputePlateAdjacencyLists(EntSGCMn capacityModel,
        IUlsFemModel femModel, SortedDictionary<int, int> externalInternalElementMap)
    {
        var ret = new SortedDictionary<int, UlsFeAdjacencyData>();
        foreach (var surface in capacityModel.Plates)
        {
            var elements = femModel.ListOfElements(surface.FiniteElements, externalInternalElementMap);
            // Keys are plate ids; two plates with the same id make SortedDictionary.Add throw
            // ArgumentException.
            ret.Add(surface.Id, new UlsFeAdjacencyData(surface.Id, SesamCoreElementHelpers.GetElementNodeConnectivityForUlsFeAdjacencyData(elements)));
        }

        return ret;
    }
    
    /// <summary>
    /// Computes the needed internal/local topological dependencies (adjacency lists) from the 
    /// plate model including the FE mesh.
    /// </summary>
    /// <param name="capacityModel"></param>
    /// <param name="sortedElementSpecificationsOnInternalIndex"></param>
    /// <param name="externalInternalElementMap"></param>
    /// <returns>Adjacency list built on the model given by the plate and fe mesh model</returns>
    public static SortedDictionary<int, UlsFeAdjacencyData> ComputePlateAdjacencyLists(EntSGCMn capacityModel,
        SortedDictionary<int, DataTypes.Gelmnt1> sortedElementSpecificationsOnInternalIndex, SortedDictionary<int, int> externalInternalElementMap)
    {
        var ret = new SortedDictionary<int, UlsFeAdjacencyData>();
        foreach (var surface in capacityModel.Plates)
        {
            ret.Add(surface.Id, new UlsFeAdjacencyData(surface.Id, 
                
                SesamCoreElementHelpers.GetElementNodeConnectivityForUlsFeAdjacencyData(surface.FiniteElements, sortedElementSpecificationsOnInternalIndex, externalInternalElementMap)));
        }

        return ret;
    }

    /// <summary>
    /// Gives the same result as the constructor that takes a sorted dictionary, but builds both
    /// adjacencies here and passes them in.
    /// </summary>
    public static SortedDictionary<int, UlsFeAdjacencyData> ComputeTempPlateAdjacencyLists(EntSGCMn capacityModel,
        SortedDictionary<int, DataTypes.Gelmnt1> sortedElementSpecificationsOnInternalIndex, SortedDictionary<int, int> externalInternalElementMap)
    {
        var ret = new SortedDictionary<int, UlsFeAdjacencyData>();
        foreach (var surface in capacityModel.Plates)
        {
            var fromConx = ConvertIntrinsicConnectionsToAdjacencyConnections(SesamCoreElementHelpers.GetElementNodeConnectivityForUlsFeAdjacencyData(surface.FiniteElements, sortedElementSpecificationsOnInternalIndex, externalInternalElementMap));
            var toConx = new Adjacency(fromConx, false, false);
            ret.Add(surface.Id, new UlsFeAdjacencyData(surface.Id, fromConx, toConx));
        }

        return ret;
    }

    public static SortedDictionary<int, UlsFeAdjacencyData> ComputeStiffenerAdjacencyLists(EntSGCMn capacityModel,
        SortedDictionary<int, DataTypes.Gelmnt1> sortedElementSpecificationsOnInternalIndex,
        SortedDictionary<int, int> externalInternalElementMap)
    {
        var ret = new SortedDictionary<int, UlsFeAdjacencyData>();

        foreach (var stiffener in capacityModel.Stiffeners)
        {
            // Stiffener ids are keys as well, so a duplicate id throws on Add.
            ret.Add(stiffener.Id, new UlsFeAdjacencyData(stiffener.Id,
                SesamCoreElementHelpers.GetElementNodeConnectivityForUlsFeAdjacencyData(
                    stiffener.FiniteElements, sortedElementSpecificationsOnInternalIndex,
                    externalInternalElementMap)));
        }

        return ret;
    }
    
    /// <summary>
    /// Returns all relevant node indices in an sorted array.
    /// </summary>
    /// <param name="adjacencyData"></param>
    /// <returns></returns>
    public static int[] GetNodesAtEntitySorted(this UlsFeAdjacencyData adjacencyData)
    {
        var temp = new List<int>();
        foreach (var element in adjacencyData.ElementNodeConnectivity)
        {
           temp.AddRange(element.Value.Neighbours);
        }

        return temp.ToImmutableSortedSet().ToArray();
    }
}
