/*
 * Validates a capacity model of connections, plates and stiffeners/girders against a finite
 * element mesh, and prepares the lookup tables later steps need. TopologicalVerification runs
 * several passes that all append (valid, message) pairs to one shared per-connection status
 * dictionary, then throws a single exception holding every message. The other public methods build
 * tables keyed by internal node and element numbers: index maps, local node/element maps, element
 * specifications and properties, nodal transformations and on-axis coordinates.
 * GetSortedConnectionGeometryEntityLocation and ComputeOnAxisNodeDistances take those tables as
 * input, so they must be built first. The section helpers then pick on-axis nodes nearest fixed
 * fractions of the axis length, using the cumulative distances that ComputeOnAxisNodeDistances
 * returns.
 */
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Graph;
using System.Globalization;
using Geometry = MELVENIX.Sesam.Sif.Json.Geometry;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Represents a static container for unified white-box simplified or global plate capacity checking for axial loaded stiffeners/girders static container.
/// </summary>
public static class UlsThisModelStatic
{
    /// <summary>
    /// Verifies the topology of the model.
    /// </summary>
    /// <param name="capacityModel"></param>
    /// <param name="listOfPlateAdjacencyLists"></param>
    /// <param name="listOfStiffenerAdjacencyLists"></param>
    /// <param name="externalInternalNodeMap"></param>
    /// <param name="externalInternalElementMap"></param>
    public static void TopologicalVerification(EntSGCMn capacityModel,
        SortedDictionary<int, UlsFeAdjacencyData> listOfPlateAdjacencyLists,
        SortedDictionary<int, UlsFeAdjacencyData> listOfStiffenerAdjacencyLists,
        SortedDictionary<int, int> externalInternalElementMap,
        SortedDictionary<int, int> externalInternalNodeMap)
    {
        // topology holds, per connection id, the counts of (plates, stiffeners/girders, other
        // entity types). topologyStatus collects (valid, message) pairs per connection id and is
        // shared by all later checks, which only ever append false entries to it.
        SortedDictionary<int, (int, int, int)> topology = [];
        SortedDictionary<int, List<(bool, string)>> topologyStatus = [];

        // Runs first because it fills topology and, for connections whose entity and type lists
        // differ in length, creates their status entry with Add. Add throws if an entry for that
        // id already exists, and no other check has written to topologyStatus yet at this point.
        CheckConnectionTopology(capacityModel, topology, topologyStatus);

        // Lookup from plate id to its external finite element ids. A repeated plate id makes Add
        // throw ArgumentException before any check is reported.
        var sortedListOfPlates = new SortedDictionary<int, List<int>>();
        foreach (var plate in capacityModel.Plates)
        {
            sortedListOfPlates.Add(plate.Id, plate.FiniteElements);
        }

        var sortedListOfStiffenerGirders = new SortedDictionary<int, List<int>>();
        foreach (var stiffener in capacityModel.Stiffeners)
        {
            sortedListOfStiffenerGirders.Add(stiffener.Id, stiffener.FiniteElements);
        }

        // For each connection, the element ids of all its plates and stiffeners go into one list.
        // An element shared by any two entities of the same connection is therefore reported.
        // Sharing across different connections is not checked here.
        foreach (var connection in capacityModel.Connections)
        {
            var uniqueElementIdentifiers = new List<int>();

            for (var i = 0; i < connection.Entities.Count; i++)
            {
                var entityIdentifier = connection.Entities[i];
                // Entity types other than plate and stiffener are skipped here;
                // CheckConnectionTopology has already counted them as unknown.
                if (connection.EntityTypes[i] == EntEntityType.Plate)
                {
                    CheckThatFiniteElementsAreUniqueInConnection(connection.Id, entityIdentifier, topologyStatus, uniqueElementIdentifiers, sortedListOfPlates);
                }
                else if (connection.EntityTypes[i] == EntEntityType.Stiffener)
                {
                    CheckThatFiniteElementsAreUniqueInConnection(connection.Id, entityIdentifier, topologyStatus, uniqueElementIdentifiers, sortedListOfStiffenerGirders);
                }
            }
        }

        // Both node checks append to topologyStatus. The second one does work only for Veer
        // models.
        CheckThatOnAxisNodesAreConnectedToFiniteElements(capacityModel, listOfPlateAdjacencyLists, listOfStiffenerAdjacencyLists, externalInternalNodeMap, topologyStatus);
        CheckThatConnectionAndPlatesShareIntersection(capacityModel, listOfPlateAdjacencyLists, listOfStiffenerAdjacencyLists, externalInternalNodeMap, topologyStatus);
        // modelOk turns true as soon as any problem is found, and a true value is what triggers
        // the exception at the end. errorString gathers every message, so one exception lists all
        // problems at once.
        var modelOk = false;
        var errorString = string.Empty;

        foreach (KeyValuePair<int, (int, int, int)> pair in topology)
        {
            // Only the exact mix of two plates, one stiffener/girder and no other entities passes.
            // For example, counts (2,2,0) or (3,1,0) each add one block reporting all three
            // counts.
            if (pair.Value.Item1 != 2 || pair.Value.Item2 != 1 || pair.Value.Item3 != 0)
            {
                modelOk = true;
                errorString += "UlsThisModelStatic.TopologicalVerification -- Connection Id = " +
                               pair.Key.ToString(CultureInfo.InvariantCulture) +
                               "." + Environment.NewLine +
                               "There are " +
                               pair.Value.Item1.ToString(CultureInfo.InvariantCulture) +
                               " plate entities." + Environment.NewLine +
                               "There are " +
                               pair.Value.Item2.ToString(CultureInfo.InvariantCulture) +
                               " stiffener/girder entities." + Environment.NewLine +
                               "There are " +
                               pair.Value.Item3.ToString(CultureInfo.InvariantCulture) +
                               " unknown entities." + Environment.NewLine +
                               "Valid topology is 2 plates and 1 stiffener/girder" + Environment.NewLine;
            }
        }

        // Each connection with at least one false entry gets one header line, followed by one line
        // per failed message in the order it was appended.
        foreach (KeyValuePair<int, List<(bool, string)>> pair in topologyStatus)
        {
            var first = true;

            foreach (var tuple in pair.Value)
            {
                if (!tuple.Item1)
                {
                    modelOk = true;

                    if (first)
                    {
                        first = false;
                        errorString +=
                            "UlsThisModelStatic.TopologicalVerification -- Connection Id = " +
                            pair.Key.ToString(CultureInfo.InvariantCulture) +
                            ". Topological issues: " + Environment.NewLine;
                    }

                    errorString += tuple.Item2 + Environment.NewLine;
                }
            }
        }

        // A clean model returns normally with no value, so finishing without an exception is the
        // success signal.
        if (modelOk)
        {
            throw new SesamCoreUlsCapacityModelException(errorString);
        }
    }

    /// <summary>
    /// Adds each element id of the entity to the connection-wide list and records a "not unique"
    /// message for every id already present. Example: plate 1 with elements {10,11} and stiffener 5
    /// with {11,12} in one connection report element 11 once. An entity id missing from the lookup
    /// produces a single "not defined" message instead.
    /// </summary>
    private static void CheckThatFiniteElementsAreUniqueInConnection(int connectionId, int entityId, SortedDictionary<int, List<(bool, string)>> topologyStatus, List<int> listOfElementIdentifiers, SortedDictionary<int, List<int>> sortedListOfFiniteElements)
    {
        if (sortedListOfFiniteElements.TryGetValue(entityId, out var finiteElementIdentifiers))
        {
            foreach (var elementIdentifier in finiteElementIdentifiers)
            {
                if (!listOfElementIdentifiers.Contains(elementIdentifier))
                {
                    listOfElementIdentifiers.Add(elementIdentifier);
                    continue;
                }

                var tuple = (false, "The finite element " +
                                     elementIdentifier.ToString(CultureInfo.InvariantCulture) +
                                     " is not unique between the two plates and the stiffener/girder.");

                // The first message for a connection creates its list and later messages append to
                // it. The else branch below and AddStatusData use the same pattern.
                if (!topologyStatus.TryGetValue(connectionId, out var value))
                {
                    value =
                    [
                        tuple
                    ];

                    topologyStatus.Add(connectionId, value);
                    continue;
                }

                value.Add(tuple);
            }
        }
        else
        {
            var tuple = (false, "Plate/Stiffener/Girder Id = " +
                                entityId.ToString(CultureInfo.InvariantCulture) +
                                " is not defined for connection Id = " +
                                connectionId.ToString(CultureInfo.InvariantCulture) +
                                ".");

            if (!topologyStatus.TryGetValue(connectionId, out var value))
            {
                value =
                [
                    tuple
                ];

                topologyStatus.Add(connectionId, value);
                return;
            }

            value.Add(tuple);
        }
    }

    /// <summary>
    /// Counts entity types per connection into topology. A connection whose entity and type lists
    /// differ in length gets a status message and no topology entry, so the
    /// two-plates-one-stiffener count check never reports it. Duplicate connection ids make
    /// topology.Add or topologyStatus.Add throw ArgumentException.
    /// </summary>
    private static void CheckConnectionTopology(EntSGCMn capacityModel, SortedDictionary<int, (int, int, int)> topology, SortedDictionary<int, List<(bool, string)>> topologyStatus)
    {
        foreach (var connection in capacityModel.Connections)
        {
            if (connection.Entities.Count != connection.EntityTypes.Count &&
                connection.Entities.Count != connection.EntityTypes.Count)
            {
                var tuple = (false, "The connection " +
                                    connection.Id.ToString(CultureInfo.InvariantCulture) +
                                    " does not have the same number of entities and entity types.");

                List<(bool, string)> value =
                [
                    tuple
                ];

                topologyStatus.Add(connection.Id, value);
                continue;
            }

            var noOfPlates = 0;
            var noOfStiffenerGirders = 0;
            var noOfOthers = 0;

            // Counting reads only the type list, so entity ids play no part here. For example,
            // types [Plate, Plate, Stiffener] give (2,1,0).
            foreach (var type in connection.EntityTypes)
            {
                switch (type)
                {
                    case EntEntityType.Plate:
                        noOfPlates++;
                        break;
                    case EntEntityType.Stiffener:
                        noOfStiffenerGirders++;
                        break;
                    default:
                        noOfOthers++;
                        break;
                }
            }

            topology.Add(connection.Id, (noOfPlates, noOfStiffenerGirders, noOfOthers));
        }
    }

    /// <summary>
    /// For each on-axis node of each connection, maps the external node id to an internal one. It
    /// then asks VerifyEntity whether every plate and stiffener of the connection has that node in
    /// its node-element graph with at least one attached element. An unmapped node records one
    /// message and skips the entity checks for that node. Each failing entity adds its own message.
    /// </summary>
    private static void CheckThatOnAxisNodesAreConnectedToFiniteElements(EntSGCMn capacityModel, SortedDictionary<int, UlsFeAdjacencyData> listOfPlateAdjacencyLists, SortedDictionary<int, UlsFeAdjacencyData> listOfStiffenerAdjacencyLists, SortedDictionary<int, int> externalInternalNodeMap, SortedDictionary<int, List<(bool, string)>> topologyStatus)
    {
        foreach (EntConnection connection in capacityModel.Connections)
        {
            foreach (int externalFeNodeIdentifier in connection.FiniteElementNodes)
            {
                if (!externalInternalNodeMap.TryGetValue(externalFeNodeIdentifier, out var internalFeNodeIdentifier))
                {
                    var tupple = (false, "The node " + externalFeNodeIdentifier.ToString(CultureInfo.InvariantCulture) + " is not part of the FEM model.");

                    if (!topologyStatus.TryGetValue(connection.Id, out var value))
                    {
                        value =
                        [
                            tupple
                        ];

                        topologyStatus.Add(connection.Id, value);
                        // continue only moves on to the next node. The entity checks sit in the
                        // else branch, so they would be skipped anyway.
                        continue;
                    }

                    value.Add(tupple);
                }
                else
                {
                    for (var i = 0; i < connection.Entities.Count; i++)
                    {
                        var entityId = connection.Entities[i];

                        if (connection.EntityTypes[i] == EntEntityType.Plate)
                        {
                            // true selects the "plate " wording in messages; false, used in the
                            // stiffener branch, selects "stiffener/girder ".
                            var tords = VerifyEntity(listOfPlateAdjacencyLists, entityId, internalFeNodeIdentifier, externalFeNodeIdentifier, true);
                            AddStatusData(connection.Id, topologyStatus, tords);
                        }
                        else if (connection.EntityTypes[i] == EntEntityType.Stiffener)
                        {
                            var tords = VerifyEntity(listOfStiffenerAdjacencyLists, entityId, internalFeNodeIdentifier, externalFeNodeIdentifier, false);
                            AddStatusData(connection.Id, topologyStatus, tords);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only Veer models are checked; other types return without touching topologyStatus. For each
    /// connection it builds a sorted, duplicate-free array of internal on-axis node ids and the
    /// list of (id, type) pairs of its entities. It then hands both to the public overload.
    /// </summary>
    private static void CheckThatConnectionAndPlatesShareIntersection(EntSGCMn capacityModel, SortedDictionary<int, UlsFeAdjacencyData> listOfPlateAdjacencyLists, SortedDictionary<int, UlsFeAdjacencyData> listOfStiffenerAdjacencyLists, SortedDictionary<int, int> externalInternalNodeMap, SortedDictionary<int, List<(bool, string)>> topologyStatus)
    {
        if (capacityModel.Type == EntCapacityModelType.Veer)
        {
            var internalNodesAtConnections = new SortedDictionary<int, int[]>();
            var connectedEntities = new SortedDictionary<int, List<UlsConnectedEntityAndType>>();

            foreach (var connection in capacityModel.Connections)
            {
                var sortedSet = new SortedSet<int>();
                foreach (var i in connection.FiniteElementNodes)
                {
                    // The SortedDictionary indexer throws KeyNotFoundException for an external
                    // node missing from the map. The earlier on-axis node check only recorded a
                    // message for such a node, so it can still reach this point.
                    sortedSet.Add(externalInternalNodeMap[i]);
                }

                // SortedSet yields ascending, unique ids. The element-by-element SequenceEqual
                // comparison in the overload depends on that order.
                internalNodesAtConnections.Add(connection.Id, sortedSet.ToArray());

                List<UlsConnectedEntityAndType> entities = [];

                for (int i = 0; i < connection.Entities.Count; i++)
                {
                    entities.Add(new UlsConnectedEntityAndType(connection.Entities[i], connection.EntityTypes[i]));
                }

                connectedEntities.Add(connection.Id, entities);
            }

            CheckThatConnectionAndPlatesShareIntersection(internalNodesAtConnections, connectedEntities, listOfPlateAdjacencyLists, listOfStiffenerAdjacencyLists, topologyStatus);
        }
    }

    /// <summary>
    /// Checks that the internal nodes at the connections are consistent with the nodes at the plates and stiffener/girders.
    /// </summary>
    /// <param name="internalNodesAtConnections"></param>
    /// <param name="connectedEntities"></param>
    /// <param name="listOfPlateAdjacencyLists"></param>
    /// <param name="listOfStiffenerAdjacencyLists"></param>
    /// <param name="topologyStatus"></param>
    public static void CheckThatConnectionAndPlatesShareIntersection(SortedDictionary<int, int[]> internalNodesAtConnections, SortedDictionary<int, List<UlsConnectedEntityAndType>> connectedEntities, SortedDictionary<int, UlsFeAdjacencyData> listOfPlateAdjacencyLists, SortedDictionary<int, UlsFeAdjacencyData> listOfStiffenerAdjacencyLists, SortedDictionary<int, List<(bool, string)>> topologyStatus)
    {
        // Makes two comparisons per connection, both with order-sensitive SequenceEqual. First,
        // the connection's on-axis node array against its stiffener/girder's node array. Second,
        // the intersection of its two plates' node arrays against that same stiffener array. The
        // node sets must match exactly in length and position, not merely overlap.
        var stiffenerNodesAndNumberOfNodes = new SortedDictionary<int, int[]>();

        foreach (var (connectionIdentifier, value) in connectedEntities)
        {
            foreach (var entityId in value)
            {
                if (entityId.EntityType == EntEntityType.Stiffener)
                {
                    if (listOfStiffenerAdjacencyLists.TryGetValue(entityId.EntityIdentifier, out var list))
                    {
                        // A connection listing two stiffener entities makes this Add throw
                        // ArgumentException for the second one.
                        stiffenerNodesAndNumberOfNodes.Add(connectionIdentifier, list.GetNodesAtEntitySorted());
                        continue;
                    }

                    // Reached only when the stiffener id has no adjacency entry. That connection
                    // then also gets the "Inconsistent numbering" message below, because it is
                    // absent from stiffenerNodesAndNumberOfNodes.
                    AddStatusData(connectionIdentifier, topologyStatus, (false, $"Did not find stiffener/girder adjacency list."));
                }
            }
        }

        foreach (var (key, internalNodeIdentifiers) in internalNodesAtConnections)
        {
            if (stiffenerNodesAndNumberOfNodes.TryGetValue(key, out var value))
            {
                // Example: connection nodes [4,5,6] against stiffener nodes [4,5,6] pass. [4,6] or
                // [4,5,6,7] fail, because lengths and positions must agree.
                if (!internalNodeIdentifiers.AsSpan().SequenceEqual(value))
                {
                    AddStatusData(key, topologyStatus, (false, $"The on axis nodes are not consistent with the stiffener/girder nodes."));
                }
            }
            else
            {
                AddStatusData(key, topologyStatus, (false, $"Inconsistent numbering between connection and stiffener/girder."));
            }
        }

        // Unlike the per-connection table above, these two tables are keyed by stiffener id and
        // plate id. They cover every adjacency list given, not only those that a connection
        // references.
        var stiffenersAndNumberOfNodes = new SortedDictionary<int, int[]>();

        foreach (var (key, internalNodeIdentifiers) in listOfStiffenerAdjacencyLists)
        {
            stiffenersAndNumberOfNodes.Add(key, internalNodeIdentifiers.GetNodesAtEntitySorted());
        }

        var platesAndNumberOfNodes = new SortedDictionary<int, int[]>();

        foreach (var (key, internalNodeIdentifiers) in listOfPlateAdjacencyLists)
        {
            platesAndNumberOfNodes.Add(key, internalNodeIdentifiers.GetNodesAtEntitySorted());
        }

        foreach (var (key, connectedEntities1) in connectedEntities)
        {
            var plates = new List<int>();
            var stiffeners = new List<int>();

            foreach (var entityId in connectedEntities1)
            {
                switch (entityId.EntityType)
                {
                    case EntEntityType.Plate:
                        plates.Add(entityId.EntityIdentifier);
                        break;
                    case EntEntityType.Stiffener:
                        stiffeners.Add(entityId.EntityIdentifier);
                        break;
                }
            }

            // The count is checked again here because the lookups below index plates[0], plates[1]
            // and stiffeners[0]. Entities of other types are ignored in this count.
            if (plates.Count != 2 || stiffeners.Count != 1)
            {
                AddStatusData(key, topologyStatus, (false, $"The connection does not have two plates and one stiffener/girder."));
            }
            else
            {
                // Intersect keeps the first plate's order and drops repeats. For example, plate
                // nodes [1,2,3,7] and [2,3,4,9] give [2,3], which passes only against stiffener
                // nodes exactly [2,3]. The indexers throw KeyNotFoundException for a plate or
                // stiffener id without an adjacency list.
                var platesIntersect = platesAndNumberOfNodes[plates[0]].Intersect(platesAndNumberOfNodes[plates[1]]) as int[] ?? platesAndNumberOfNodes[plates[0]].Intersect(platesAndNumberOfNodes[plates[1]]).ToArray();

                var stiffenerIntersect = stiffenersAndNumberOfNodes[stiffeners[0]];

                if (!platesIntersect.AsSpan().SequenceEqual(stiffenerIntersect))
                {
                    AddStatusData(key, topologyStatus, (false, $"The on axis nodes are not consistent with the plate nodes."));
                }
            }
        }
    }

    /// <summary>
    /// Returns (true, "") only when four conditions hold: the entity has an adjacency list, its
    /// node-element graph is non-empty, the internal node exists in that graph, and the node's
    /// degree is above zero. Each other case returns false with a message. The external node id is
    /// passed separately so messages use the numbering of the input model.
    /// </summary>
    private static (bool valid, string message) VerifyEntity(SortedDictionary<int, UlsFeAdjacencyData> listOfAdjacencyLists, int entityIdentifier, int internalFiniteElementNodeIdentifier, int finiteElementNode, bool entityTypePlate)
    {
        var entity = entityTypePlate ? "plate " : "stiffener/girder ";
        
        if (!listOfAdjacencyLists.TryGetValue(entityIdentifier, out var existingAdjacencyList))
        {
            return (false, "For " + entity + entityIdentifier.ToString(CultureInfo.InvariantCulture) + " there is no adjacency lists.");
        }

        // Separates an entity with an entirely empty graph from one where only this node is
        // missing, so each case gets its own message.
        if (existingAdjacencyList.NodeElementConnectivity.NumberOfVertices == 0)
        {
            return (false, "For " + entity + entityIdentifier.ToString(CultureInfo.InvariantCulture) + " there is no node-element connectivity.");
        }
        
        if (existingAdjacencyList.NodeElementConnectivity.TryGetValue(internalFiniteElementNodeIdentifier,
                out var vertex))
        {
            if (vertex.Degree == 0)
            {
                return (false, "For on axis node id = " + finiteElementNode.ToString(CultureInfo.InvariantCulture) +
                               " there are no elements connected at " + entity + "id = " +
                               entityIdentifier.ToString(CultureInfo.InvariantCulture));
            }
        }
        else
        {
            return (false, "For on axis node id = " + finiteElementNode.ToString(CultureInfo.InvariantCulture) +
                           " there are no elements connected at " + entity + "id = " +
                           entityIdentifier.ToString(CultureInfo.InvariantCulture));
        }
        
        return (true, string.Empty);
    }
    
    /// <summary>
    /// Appends only failed results. A (true, ...) tuple from VerifyEntity is dropped, so
    /// topologyStatus never holds passing entries from this path.
    /// </summary>
    private static void AddStatusData(int connectionId, SortedDictionary<int, List<(bool, string)>> topologyStatus, (bool, string) tuple)
    {
        if (!tuple.Item1)
        {
            if (!topologyStatus.TryGetValue(connectionId, out var value))
            {
                value =
                [
                    tuple
                ];

                topologyStatus.Add(connectionId, value);
            }
            else
            {
                value.Add(tuple);
            }
        }
    }
    
    /// <summary>
    /// Determines on which side of the connection axis each plate at a connection is located.
    /// </summary>
    /// <param name="capacityModel"></param>
    /// <param name="femModel"></param>
    /// <param name="onAxisTransformations"></param>
    /// <param name="sortedPlateAdjacencyOnPlateIndex"></param>
    /// <param name="sortedNodeCoordinatesOnInternalIndex"></param>
    /// <param name="sortedElementSpecificationsOnInternalIndex"></param>
    /// <param name="externalInternalNodeMap"></param>
    /// <returns>The plate identifiers on the left and right side of the axis for each connection.</returns>
    public static SortedDictionary<int, SortedDictionary<UlsThisModelEnums.UlsAxisSide, int>> GetSortedConnectionGeometryEntityLocation(EntSGCMn capacityModel, IUlsFemModel femModel, SortedDictionary<int, SortedDictionary<int, double[]>> onAxisTransformations, SortedDictionary<int, UlsFeAdjacencyData> sortedPlateAdjacencyOnPlateIndex, SortedDictionary<int, Gcoord> sortedNodeCoordinatesOnInternalIndex, SortedDictionary<int, Gelmnt1> sortedElementSpecificationsOnInternalIndex, SortedDictionary<int, int> externalInternalNodeMap)
    {
        // The result maps Left and Right to a plate id for each connection. The side is decided in
        // the local frame of the first on-axis node, as follows. Take the vector from the centroid
        // of the first two on-axis nodes to the centroid of the first plate element attached to
        // the first node. Rotate it by that node's transformation. The sign of its local y
        // component picks the side.
        var sortedConnectionGeometryEntities = new SortedDictionary<int, SortedDictionary<UlsThisModelEnums.UlsAxisSide, int>>();

        foreach (EntConnection connection in capacityModel.Connections)
        {
            var externalNodes = connection.FiniteElementNodes;
            // At least two nodes are needed because the reference point is the centroid of the
            // first two on-axis nodes, not of the whole axis.
            if (externalNodes.Count < 2)
            {
                throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.GetSortedConnectionGeometryEntityLocation -- The connection " + connection.Id.ToString(CultureInfo.InvariantCulture) + " does not contain at least two nodes.");
            }

            if (!externalInternalNodeMap.TryGetValue(externalNodes[0], out var internalInactiveNodeId) || !externalInternalNodeMap.TryGetValue(externalNodes[1], out var internalActiveNodeId))
            {
                throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.GetSortedConnectionGeometryEntityLocation -- No internal node identifier for external node id = " + externalNodes[0].ToString(CultureInfo.InvariantCulture) + ", or for external node id = " + externalNodes[1].ToString(CultureInfo.InvariantCulture));
            }

            List<int> activeTwoNodes = [internalInactiveNodeId, internalActiveNodeId];

            var startNodeCoordinates = CapacityModelHelpers.ComputeCentroid(sortedNodeCoordinatesOnInternalIndex, activeTwoNodes);

            // The indexers throw KeyNotFoundException if GetOnAxisTransformations produced no
            // entry for this connection, or no transformation for its first node.
            var localTransformation = onAxisTransformations[connection.Id][internalInactiveNodeId];

            var sortedConnectionPlateEntityLocation = new SortedDictionary<UlsThisModelEnums.UlsAxisSide, int>();

            for (var i = 0; i < connection.Entities.Count; i++)
            {
                if (connection.EntityTypes[i] == EntEntityType.Plate)
                {
                    var plateId = connection.Entities[i];

                    // The indexer throws for a plate id without adjacency data. A node vertex's
                    // neighbours in NodeElementConnectivity are used as element ids, and an
                    // element vertex's neighbours in ElementNodeConnectivity as node ids. Only the
                    // first element attached to the node is used.
                    var listOfAdjacencyIndices = sortedPlateAdjacencyOnPlateIndex[plateId];
                    if (listOfAdjacencyIndices.NodeElementConnectivity.TryGetValue(internalInactiveNodeId, out var vertex))
                    {
                        if (vertex.Neighbours.Count > 0)
                        {
                            if (listOfAdjacencyIndices.ElementNodeConnectivity.TryGetValue(vertex.Neighbours[0], out var firstElementConnectivity))
                            {
                                if (firstElementConnectivity.Neighbours.Count > 0)
                                {
                                    // Called before ComputeCentroid with the same coordinate
                                    // dictionary. The element's nodes need not be on-axis nodes,
                                    // and this call is made for them before their centroid is read
                                    // by internal id.
                                    CapacityModelHelpers.GetCoordinatesFromListOfNodes(femModel, firstElementConnectivity.Neighbours, sortedNodeCoordinatesOnInternalIndex);
                                    var neighbourCoordinates = CapacityModelHelpers.ComputeCentroid(sortedNodeCoordinatesOnInternalIndex, firstElementConnectivity.Neighbours);
                                    var vectorToCentroid = PointAlgorithms.GetVector(startNodeCoordinates, neighbourCoordinates);
                                    // The transformation is applied as a 3-by-3 matrix to the
                                    // global vector, and index 1 of the result is the local y
                                    // component. Example: a local result of (0.5, 0.2, 0) gives
                                    // Left, (0.5, -0.2, 0) gives Right, and a y value of exactly 0
                                    // throws.
                                    var localVector = MatVecOps.MatrixVectorMultiply(3, localTransformation, vectorToCentroid.Xyz);
                                    if (localVector[1] > 0)
                                    {
                                        sortedConnectionPlateEntityLocation[UlsThisModelEnums.UlsAxisSide.Left] = plateId;
                                    }
                                    else if (localVector[1] < 0)
                                    {
                                        sortedConnectionPlateEntityLocation[UlsThisModelEnums.UlsAxisSide.Right] = plateId;
                                    }
                                    else
                                    {
                                        throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.GetSortedConnectionGeometryEntityLocation -- Plate " + plateId.ToString(CultureInfo.InvariantCulture) + " is not located on the right or left side of the connection axis.");
                                    }
                                }
                                else
                                {
                                    throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.GetSortedConnectionGeometryEntityLocation -- Plate " + plateId.ToString(CultureInfo.InvariantCulture) + " is not connected to the first node of the connection.");
                                }
                            }
                            else
                            {
                                throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.GetSortedConnectionGeometryEntityLocation -- Plate " + plateId.ToString(CultureInfo.InvariantCulture) + " is not connected to the first node of the connection.");
                            }
                        }
                        else
                        {
                            throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.GetSortedConnectionGeometryEntityLocation -- Plate " + plateId.ToString(CultureInfo.InvariantCulture) + " is not connected to the first node of the connection.");
                        }
                    }
                    else
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.GetSortedConnectionGeometryEntityLocation -- Plate " + plateId.ToString(CultureInfo.InvariantCulture) + " is not connected to the first node of the connection.");
                    }
                }
            }

            // Two plates on the same side write the same key, so the later one replaces the
            // earlier and the count drops to 1, which throws here. A connection with only one
            // plate fails the same way.
            if (sortedConnectionPlateEntityLocation.Count != 2)
            {
                throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.GetSortedConnectionGeometryEntityLocation -- Connection " + connection.Id.ToString(CultureInfo.InvariantCulture) + " does not have a plate on both sides of the connection axis.");
            }

            sortedConnectionGeometryEntities.Add(connection.Id, sortedConnectionPlateEntityLocation);
        }

        return sortedConnectionGeometryEntities;
    }

    /// <summary>
    /// Gets index maps.
    /// </summary>
    /// <param name="capacityModel"></param>
    /// <returns></returns>
    public static (Dictionary<int, int> stiffenerIdToIndexMap, Dictionary<int, int> plateIdToIndexMap) GetIndexMaps(EntSGCMn capacityModel)
    {
        // Maps each id to its position in the model's list, so callers can index Stiffeners and
        // Plates directly. A repeated id keeps its later position and leaves the map smaller than
        // the list. ComputeLocalElementAndNodeMaps detects that by comparing counts. Example:
        // stiffener ids [7,3,7] give {7→2, 3→1}.
        var i = 0;

        var stiffenerIdToIndexMap = new Dictionary<int, int>();
        foreach (var stiffenerId in from stiffener in capacityModel.Stiffeners select stiffener.Id)
        {
            stiffenerIdToIndexMap[stiffenerId] = i++;
        }

        i = 0;
        var plateIdToIndexMap = new Dictionary<int, int>();
        foreach (var plateId in from plate in capacityModel.Plates select plate.Id)
        {
            plateIdToIndexMap[plateId] = i++;
        }

        return (stiffenerIdToIndexMap, plateIdToIndexMap);
    }

    /// <summary>
    /// Completes the local node maps.
    /// </summary>
    /// <param name="externalInternalNodeMap"></param>
    /// <param name="internalExternalNodeMap"></param>
    /// <param name="femModel"></param>
    /// <param name="listOfPlateAdjacencyLists"></param>
    public static void CompleteLocalNodeMaps(SortedDictionary<int, int> externalInternalNodeMap, SortedDictionary<int, int> internalExternalNodeMap, IUlsFemModel femModel, SortedDictionary<int, UlsFeAdjacencyData> listOfPlateAdjacencyLists)
    {
        // Passes the node list of every element in every plate's element-node graph, together with
        // both maps, to the FEM model. A node is passed once for each element that contains it.
        foreach (var (_, listOfAdjacencyIndices) in listOfPlateAdjacencyLists)
        {
            foreach (var (_, vertex) in listOfAdjacencyIndices.ElementNodeConnectivity)
            {
                femModel.UpdateExternalInternalNodeMap(externalInternalNodeMap, internalExternalNodeMap, vertex.Neighbours.ToArray());
            }
        }
    }

    /// <summary>
    /// Computes the local element and node maps.
    /// </summary>
    /// <param name="capacityModel"></param>
    /// <param name="femModel"></param>
    /// <param name="stiffenerIdToIndexMap"></param>
    /// <param name="plateIdToIndexMap"></param>
    /// <returns></returns>
    public static (SortedDictionary<int, int> internalNodesMap, SortedDictionary<int, int> externalNodesMap, SortedDictionary<int, int> internalElementsMap, SortedDictionary<int, int> externalElementsMap, string nodeWarnings, string elementWarning) ComputeLocalElementAndNodeMaps(EntSGCMn capacityModel, IUlsFemModel femModel, Dictionary<int, int> stiffenerIdToIndexMap, Dictionary<int, int> plateIdToIndexMap)
    {
        // internalNodesMap and internalElementsMap are keyed by external id and give the internal
        // id; externalNodesMap and externalElementsMap hold the inverse. They cover only on-axis
        // nodes and the elements of entities that some connection references.
        var internalNodesMap = new SortedDictionary<int, int>();
        var externalNodesMap = new SortedDictionary<int, int>();
        var internalElementsMap = new SortedDictionary<int, int>();
        var externalElementsMap = new SortedDictionary<int, int>();
        // Ids met a second time go into these sets. A node on two connections, or an element in
        // entities of two connections, counts as a duplicate. The sets only feed the returned
        // warning strings.
        var sortedSetNodes = new SortedSet<int>();
        var sortedSetElements = new SortedSet<int>();

        var externalInternalNodeMap = femModel.ExternalInternalNodeMap();
        var externalInternalElementMap = femModel.ExternalInternalElementMap();

        foreach (var connection in capacityModel.Connections)
        {
            foreach (var nodeIdentifier in connection.FiniteElementNodes)
            {
                // A duplicate is not an error: the first mapping stays and the id is only recorded
                // for the warning.
                if (!internalNodesMap.ContainsKey(nodeIdentifier))
                {
                    if (externalInternalNodeMap.TryGetValue(nodeIdentifier, out var internalNodeIdentifier))
                    {
                        internalNodesMap[nodeIdentifier] = internalNodeIdentifier;
                        externalNodesMap[internalNodeIdentifier] = nodeIdentifier;
                    }
                    else
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.ComputeLocalElementAndNodeMaps -- Node " + nodeIdentifier.ToString(CultureInfo.InvariantCulture) + " is not part of the FEM model.");
                    }
                }
                else
                {
                    sortedSetNodes.Add(nodeIdentifier);
                }
            }

            for (var i = 0; i < connection.Entities.Count; i++)
            {
                if (connection.EntityTypes[i] == EntEntityType.Stiffener)
                {
                    if (!stiffenerIdToIndexMap.ContainsKey(connection.Entities[i]))
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.ComputeLocalElementAndNodeMaps -- The index: " + connection.Entities[i].ToString(CultureInfo.InvariantCulture) + ", is not a valid stiffener/girder index.");
                    }

                    // A mismatch means GetIndexMaps met a repeated stiffener id, so positions and
                    // ids no longer line up one to one. The check sits inside the loop, so it
                    // fires only once some connection references a stiffener.
                    if (stiffenerIdToIndexMap.Count != capacityModel.Stiffeners.Count)
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.ComputeLocalElementAndNodeMaps -- Corrupt internal stiffener/girder data structures.");
                    }

                    // The value from stiffenerIdToIndexMap is a position in
                    // capacityModel.Stiffeners, so the map must come from GetIndexMaps on this
                    // same model. The plate branch below relies on plateIdToIndexMap in the same
                    // way.
                    foreach (var elementIdentifier in capacityModel.Stiffeners[stiffenerIdToIndexMap[connection.Entities[i]]].FiniteElements)
                    {
                        if (!internalElementsMap.ContainsKey(elementIdentifier))
                        {
                            if (externalInternalElementMap.TryGetValue(elementIdentifier, out var internalElementIdentifier))
                            {
                                internalElementsMap[elementIdentifier] = internalElementIdentifier;
                                externalElementsMap[internalElementIdentifier] = elementIdentifier;
                            }
                            else
                            {
                                throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.ComputeLocalElementAndNodeMaps -- Element " + elementIdentifier.ToString(CultureInfo.InvariantCulture) + " is not part of the FEM model. The element is referenced in stiffener model " + connection.Entities[i]);
                            }
                        }
                        else
                        {
                            sortedSetElements.Add(elementIdentifier);
                        }
                    }
                }
                else if (connection.EntityTypes[i] == EntEntityType.Plate)
                {
                    if (!plateIdToIndexMap.ContainsKey(connection.Entities[i]))
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.ComputeLocalElementAndNodeMaps -- The index: " + connection.Entities[i].ToString(CultureInfo.InvariantCulture) + ", is not a valid plate index.");
                    }

                    if (plateIdToIndexMap.Count != capacityModel.Plates.Count)
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.ComputeLocalElementAndNodeMaps -- Corrupt internal plate data structures.");
                    }

                    foreach (var elementIdentifier in capacityModel.Plates[plateIdToIndexMap[connection.Entities[i]]].FiniteElements)
                    {
                        if (!internalElementsMap.ContainsKey(elementIdentifier))
                        {
                            if (externalInternalElementMap.TryGetValue(elementIdentifier, out var internalElementIdentifier))
                            {
                                internalElementsMap[elementIdentifier] = internalElementIdentifier;
                                externalElementsMap[internalElementIdentifier] = elementIdentifier;
                            }
                            else
                            {
                                throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.ComputeLocalElementAndNodeMaps -- Element " + elementIdentifier.ToString(CultureInfo.InvariantCulture) + " is not part of the FEM model. The element is referenced in plate model " + connection.Entities[i]);
                            }
                        }
                        else
                        {
                            sortedSetElements.Add(elementIdentifier);
                        }
                    }
                }
            }
        }

        // Duplicates are returned as warning text rather than thrown; empty strings mean none were
        // found.
        var (nodeWarnings, elementWarning) = CheckElementAndNodeMaps(sortedSetNodes, sortedSetElements);

        return (internalNodesMap, externalNodesMap, internalElementsMap, externalElementsMap, nodeWarnings, elementWarning);
    }

    /// <summary>
    /// Builds one sentence for each non-empty set, listing its ids in ascending order separated by
    /// commas and ending with a period. For example, {3,7} gives "...duplicate nodes: 3, 7." An
    /// empty set yields an empty string.
    /// </summary>
    private static (string duplicateNodeWarning, string duplicateElementWarning) CheckElementAndNodeMaps(SortedSet<int> nodeSet, SortedSet<int> elementSet)
    {
        var nodeWarnings = string.Empty;
        var elementWarning = string.Empty;

        if (nodeSet.Count > 0 || elementSet.Count > 0)
        {
            if (nodeSet.Count > 0)
            {
                nodeWarnings += "UlsThisModelStatic.ComputeLocalElementAndNodeMaps -- List of duplicate nodes: ";
                foreach (var i in nodeSet)
                {
                    nodeWarnings += i.ToString(CultureInfo.InvariantCulture);
                    if (i != nodeSet.Last())
                    {
                        nodeWarnings += ", ";
                    }
                }
                nodeWarnings += ".";
            }

            if (elementSet.Count > 0)
            {
                elementWarning += "UlsThisModelStatic.ComputeLocalElementAndNodeMaps -- List of duplicate elements: ";
                foreach (var i in elementSet)
                {
                    elementWarning += i.ToString(CultureInfo.InvariantCulture);
                    if (i != elementSet.Last())
                    {
                        elementWarning += ", ";
                    }
                }
                elementWarning += ".";
            }
        }

        return (nodeWarnings, elementWarning);
    }

    /// <summary>
    /// Computes the sorted element specifications.
    /// </summary>
    /// <param name="capacityModel"></param>
    /// <param name="femModel"></param>
    /// <param name="externalInternalElementMap"></param>
    /// <returns></returns>
    public static (SortedDictionary<int, Gelmnt1>, string) ComputeSortedElementSpecifications(EntSGCMn capacityModel, IUlsFemModel femModel, SortedDictionary<int, int> externalInternalElementMap)
    {
        // firstWarning and warning are passed by ref to every call, so plates and stiffeners share
        // one duplicate list with a single header. sortedList also grows across calls, which is
        // how an element already taken by an earlier entity is recognised.
        var sortedList = new SortedDictionary<int, Gelmnt1>();
        var warning = string.Empty;
        var firstWarning = true;

        foreach (var plate in capacityModel.Plates)
        {
            GetEntityElementSpecifications(plate.FiniteElements, femModel, externalInternalElementMap, sortedList, ref firstWarning, ref warning);
        }

        foreach (var stiffener in capacityModel.Stiffeners)
        {
            GetEntityElementSpecifications(stiffener.FiniteElements, femModel, externalInternalElementMap, sortedList, ref firstWarning, ref warning);
        }

        return (sortedList, warning);
    }

    /// <summary>
    /// Computes the sorted element properties.
    /// </summary>
    /// <param name="capacityModel"></param>
    /// <param name="femModel"></param>
    /// <param name="externalInternalElementMap"></param>
    /// <returns></returns>
    public static (SortedDictionary<int, Gelref1>, string) ComputeSortedElementProperties(EntSGCMn capacityModel, IUlsFemModel femModel, SortedDictionary<int, int> externalInternalElementMap)
    {
        // Follows the same pattern as ComputeSortedElementSpecifications, but collects element
        // properties through GetEntityElementProperties.
        var sortedList = new SortedDictionary<int, Gelref1>();
        var warning = string.Empty;
        var firstWarning = true;

        foreach (var plate in capacityModel.Plates)
        {
            GetEntityElementProperties(plate.FiniteElements, femModel, externalInternalElementMap, sortedList, ref firstWarning, ref warning);
        }

        foreach (var stiffener in capacityModel.Stiffeners)
        {
            GetEntityElementProperties(stiffener.FiniteElements, femModel, externalInternalElementMap, sortedList, ref firstWarning, ref warning);
        }

        return (sortedList, warning);
    }

    /// <summary>
    /// Gets on axis local transformations.
    /// </summary>
    /// <param name="capacityModel"></param>
    /// <param name="externalInternalNodeMap"></param>
    /// <returns></returns>
    public static SortedDictionary<int, SortedDictionary<int, double[]>> GetOnAxisTransformations(EntSGCMn capacityModel, SortedDictionary<int, int> externalInternalNodeMap)
    {
        // Re-keys each connection's nodal transformations from external to internal node id.
        // ToArray stores a separate array for each node. The indexer throws for an unmapped node,
        // and Add throws if two transformations of one connection name the same node.
        var sortedLocalTransformation = new SortedDictionary<int, SortedDictionary<int, double[]>>();

        foreach (var connection in capacityModel.Connections)
        {
            var transformationsWithConvertedNodeNumber = new SortedDictionary<int, double[]>();
            foreach (var transformation in connection.FiniteElementNodeTransformations)
            {
                transformationsWithConvertedNodeNumber.Add(externalInternalNodeMap[transformation.NodeNumber], transformation.T.ToArray());
            }
            sortedLocalTransformation.Add(connection.Id, transformationsWithConvertedNodeNumber);
        }

        return sortedLocalTransformation;
    }

    /// <summary>
    /// Determines the sorted node coordinates on internal node index.
    /// </summary>
    /// <param name="capacityModel"></param>
    /// <param name="femModel"></param>
    /// <param name="externalInternalNodeMap"></param>
    /// <returns></returns>
    public static SortedDictionary<int, List<Gcoord>> GetInternalIdsAndCoordinatesForOnAxisNodes(EntSGCMn capacityModel, IUlsFemModel femModel, SortedDictionary<int, int> externalInternalNodeMap)
    {
        // Holds one coordinate list per connection, in the order the FEM model returns it.
        // ComputeOnAxisNodeDistances walks this list as the axis order and treats each Nodeno as
        // an internal node id.
        var connectionNodesInternalIdsAndCoordinates = new SortedDictionary<int, List<Gcoord>>();

        foreach (var connection in capacityModel.Connections)
        {
            connectionNodesInternalIdsAndCoordinates.Add(connection.Id, femModel.ListOfNodeCoordinates(connection.FiniteElementNodes, externalInternalNodeMap));
        }

        return connectionNodesInternalIdsAndCoordinates;
    }

    /// <summary>
    /// Gets the sorted plate geometry on plate index.
    /// </summary>
    /// <param name="capacityModel"></param>
    /// <returns></returns>
    public static SortedDictionary<int, Geometry> GetSortedPlateGeometryOnPlateIndex(EntSGCMn capacityModel)
    {
        // Add throws ArgumentException on a repeated plate id.
        var sortedPlates = new SortedDictionary<int, Geometry>();

        foreach (var plate in capacityModel.Plates)
        {
            sortedPlates.Add(plate.Id, plate.Geometry);
        }

        return sortedPlates;
    }

    /// <summary>
    /// Computes the on axis node distances with the segment coordinate systems and beam information for each connection.
    /// </summary>
    /// <param name="capacityModel"></param>
    /// <param name="femModel"></param>
    /// <param name="internalIdsAndCoordinatesForOnAxisNodes"></param>
    /// <param name="onAxisTransformations"></param>
    /// <param name="sortedStiffenerAdjacencyOnStiffenerIndex"></param>
    /// <param name="sortedElementSpecifications"></param>
    /// <param name="tolerances"></param>
    /// <param name="controlOptionSettings"></param>
    /// <param name="internalExternalNodeMap"></param>
    /// <param name="externalInternalElementMap"></param>
    /// <param name="internalExternalElementMap"></param>
    /// <returns></returns>
    public static (SortedDictionary<int, List<OnAxisInformation>> onAxisNodeDistancesWithCoordinateSystem, string warningString, string notConsistentWarning) ComputeOnAxisNodeDistances(EntSGCMn capacityModel, IUlsFemModel femModel, SortedDictionary<int, List<Gcoord>> internalIdsAndCoordinatesForOnAxisNodes, SortedDictionary<int, SortedDictionary<int, double[]>> onAxisTransformations, SortedDictionary<int, UlsFeAdjacencyData> sortedStiffenerAdjacencyOnStiffenerIndex, SortedDictionary<int, Gelmnt1> sortedElementSpecifications, EngineeringTolerances tolerances, UlsControlOptionSettings controlOptionSettings, SortedDictionary<int, int> internalExternalNodeMap, SortedDictionary<int, int> externalInternalElementMap, SortedDictionary<int, int> internalExternalElementMap)
    {
        // Only the properties are kept; the duplicate warning from this call is discarded.
        // Properties are fetched for every plate and stiffener element, not only for elements on
        // the axis.
        var onAxisElementProperties = ComputeSortedElementProperties(capacityModel, femModel, externalInternalElementMap).Item1;

        var connectionNodeDistances = new SortedDictionary<int, List<OnAxisInformation>>();
        var errorString = string.Empty;
        var warningString = string.Empty;
        var firstWarning = true;

        // For each connection, walks consecutive on-axis node pairs. It records each node's
        // distance from the previous node and its cumulative distance from the first, the unit
        // direction of each segment, and any beam elements between each pair. It then checks each
        // node's transformation x axis against its segment direction.
        foreach (var connection in capacityModel.Connections)
        {
            var distanceToPreviousNode = 0.0;
            var cumulativeAxialLength = 0.0;
            var first = true;

            // Uses the first stiffener entity of the connection. GetTheStiffenerAdjacencyList
            // throws if there is none, or if that stiffener lacks adjacency data.
            var stiffenerAdjacencyList = GetTheStiffenerAdjacencyList(connection, sortedStiffenerAdjacencyOnStiffenerIndex);

            if (!internalIdsAndCoordinatesForOnAxisNodes.TryGetValue(connection.Id, out var coordinatesForOnAxisNodes))
            {
                throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.ComputeOnAxisNodeDistances -- No internal identifiers for connection id = " + connection.Id.ToString(CultureInfo.InvariantCulture));
            }

            // First() throws InvalidOperationException on an empty list. Two separate Point
            // objects are needed because both are updated in place below; one shared instance
            // would make every segment zero length.
            var firstNode = coordinatesForOnAxisNodes.First();
            var pointCurrentNode = new Point(firstNode.Nodeno, firstNode.Xcoord, firstNode.Ycoord, firstNode.Zcoord);
            var pointPreviousNode = new Point(pointCurrentNode.Id, pointCurrentNode.X, pointCurrentNode.Y, pointCurrentNode.Z);

            List<OnAxisInformation> nodeDistancesWithCoordinateSystem = [];
            List<Point> coordinateSystems = [];
            List<(bool, bool)> boolAboutBeams = [];

            foreach (var coordinateForNode in coordinatesForOnAxisNodes)
            {
                var beamProperties = new List<OnAxisInformationAboutBeams>();

                // The first node only seeds the previous point. It gets distance 0, cumulative
                // length 0 and no beam information.
                if (first)
                {
                    first = false;
                }
                else
                {
                    pointCurrentNode.UpdatePoint(coordinateForNode.Nodeno, coordinateForNode.Xcoord, coordinateForNode.Ycoord, coordinateForNode.Zcoord);

                    var inPieceGirder = false;
                    var active = false;

                    var initialNode = pointPreviousNode.Id;
                    var followingNode = pointCurrentNode.Id;

                    // A segment is examined only when both end nodes appear in the stiffener's
                    // node-element graph. Otherwise it is recorded as having no beam and not
                    // aligned.
                    if (stiffenerAdjacencyList.NodeElementConnectivity.TryGetValue(initialNode,
                            out var firstStiffenerVertex) && stiffenerAdjacencyList.NodeElementConnectivity.TryGetValue(
                            followingNode,
                            out var secondStiffenerVertex))
                    {
                        // The intersection holds the elements attached to both nodes, i.e. the
                        // elements spanning this segment. Each one needs both a specification and
                        // properties, or the method throws, even for elements that are not beams.
                        var intersectElements =
                            firstStiffenerVertex.Neighbours.Intersect(secondStiffenerVertex.Neighbours).ToList();

                        var numberOfMatches = 0;

                        foreach (var elementIdentifier in intersectElements)
                        {
                            if (sortedElementSpecifications.TryGetValue(elementIdentifier,
                                    out var specification) &&
                                onAxisElementProperties.TryGetValue(elementIdentifier, out var properties))
                            {
                                var elementType = specification.SesamFiniteElementType;
                                // Only the two beam types count. Other element types spanning the
                                // segment leave inPieceGirder, active and numberOfMatches
                                // unchanged.
                                var itsABeam =
                                    elementType is CoreDefinitions.SesamFiniteElementType.Beam or
                                        CoreDefinitions
                                            .SesamFiniteElementType
                                            .BeamOrthotropicMaterial;

                                if (itsABeam)
                                {
                                    inPieceGirder = true;

                                    // active is set when the beam's first and last nodes run from
                                    // the previous to the current node. A beam defined from the
                                    // current to the previous node still sets inPieceGirder but
                                    // not active.
                                    if (specification.Nodin.First() == initialNode &&
                                        specification.Nodin.Last() == followingNode)
                                    {
                                        active = true;
                                    }

                                    // A GeonoOpt of zero aborts. A positive value gives one
                                    // cross-section number, and a negative value takes the Geono
                                    // list instead.
                                    if (properties.GeonoOpt == 0)
                                    {
                                        throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.ComputeOnAxisNodeDistances -- No cross-section specification for element = " + internalExternalElementMap[elementIdentifier].ToString(CultureInfo.InvariantCulture) + ". Aborts.");
                                    }

                                    List<int> geoNos = [];

                                    if (properties.GeonoOpt > 0)
                                    {
                                        geoNos.Add(properties.GeonoOpt);
                                    }
                                    else
                                    {
                                        geoNos.AddRange(properties.Geono);
                                    }

                                    // Beam data are reported with external node and element ids;
                                    // the indexers throw if an internal id has no reverse mapping.
                                    beamProperties.Add(new OnAxisInformationAboutBeams(internalExternalNodeMap[initialNode], internalExternalNodeMap[followingNode], internalExternalElementMap[elementIdentifier], geoNos, active));
                                    numberOfMatches++;
                                }
                            }
                            else
                            {
                                throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.ComputeOnAxisNodeDistances -- No element specification for element between node1 = " + internalExternalNodeMap[initialNode].ToString(CultureInfo.InvariantCulture) + " and node2 = " + internalExternalNodeMap[followingNode].ToString(CultureInfo.InvariantCulture) + ", for connection id = " + connection.Id.ToString(CultureInfo.InvariantCulture) + " Aborts.");
                            }
                        }

                        // Each segment may be spanned by at most one beam element.
                        if (numberOfMatches > 1)
                        {
                            throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.ComputeOnAxisNodeDistances -- More than one beam element between node1 = " + internalExternalNodeMap[initialNode].ToString(CultureInfo.InvariantCulture) + " and node2 = " + internalExternalNodeMap[followingNode].ToString(CultureInfo.InvariantCulture) + ", for connection id = " + connection.Id.ToString(CultureInfo.InvariantCulture) + " Aborts.");
                        }
                    }

                    // Example: previous node (0,0,0) and current node (3,4,0) give direction
                    // (0.6,0.8,0) and distance 5, and the cumulative length grows by 5.
                    coordinateSystems.Add(PointAlgorithms.Normalize(PointAlgorithms.GetVector(pointPreviousNode, pointCurrentNode)));
                    boolAboutBeams.Add(new ValueTuple<bool, bool>(inPieceGirder, active));

                    distanceToPreviousNode = PointAlgorithms.Length(pointPreviousNode, pointCurrentNode);
                    cumulativeAxialLength += distanceToPreviousNode;

                    // The previous point is moved only after the direction and length are taken,
                    // so the next iteration measures from this node.
                    pointPreviousNode.UpdatePoint(pointCurrentNode.Id, pointCurrentNode.X, pointCurrentNode.Y, pointCurrentNode.Z);
                }

                // The beam list stored here describes the segment that ends at this node. The
                // direction and the two flags passed here are replaced in the second pass below.
                nodeDistancesWithCoordinateSystem.Add(new OnAxisInformation(coordinateForNode.Nodeno, distanceToPreviousNode, cumulativeAxialLength, beamProperties, default, false, true));
            }

            // In the second pass, node k takes the direction and beam flags of segment k, the
            // segment starting at it. position stops at the last segment, so the final node reuses
            // that one. Example: nodes A, B, C give segments AB and BC; A gets AB, B gets BC and C
            // gets BC. With a single on-axis node there are no segments, and indexing
            // coordinateSystems throws ArgumentOutOfRangeException.
            var position = 0;

            var updatedNodeDistancesWithCoordinateSystem = new List<OnAxisInformation>();

            foreach (var item in nodeDistancesWithCoordinateSystem)
            {
                updatedNodeDistancesWithCoordinateSystem.Add(new OnAxisInformation(item.OnAxisNodeId, item.DistanceToPreviousNode, item.DistanceToTheStartOfTheAxis, beamInformation: item.BeamInformation, segmentAxisDirection: coordinateSystems[position], hasBeamOnAxis: boolAboutBeams[position].Item1, beamIsOnAxisAligned: boolAboutBeams[position].Item2));
                if (position < coordinateSystems.Count - 1)
                {
                    position++;
                }
            }

            // The indexer throws KeyNotFoundException when GetOnAxisTransformations has no entry
            // for this connection.
            var onAxisTransformationsForConnection = onAxisTransformations[connection.Id];

            foreach (var item in updatedNodeDistancesWithCoordinateSystem)
            {
                // Errors and warnings accumulate across all connections through ref parameters,
                // and the check may throw when alpha errors are not ignored.
                CheckOnAxisDirectionsAndTransformations(item.OnAxisNodeId, onAxisTransformationsForConnection, item.SegmentAxisDirection, ref firstWarning, ref errorString, ref warningString, tolerances, controlOptionSettings, internalExternalNodeMap);
            }

            connectionNodeDistances.Add(connection.Id, updatedNodeDistancesWithCoordinateSystem);
        }

        // The second element of the returned tuple carries the accumulated error text and the
        // third carries the warning text. Both are empty when nothing was found.
        var completeErrorString = string.Empty;
        if (errorString.Length > 0)
        {
            completeErrorString += errorString;
        }

        var completeWarningString = string.Empty;
        if (warningString.Length > 0)
        {
            completeWarningString += warningString;
        }

        return (connectionNodeDistances, completeErrorString, completeWarningString);
    }

    /// <summary>
    /// Returns the adjacency data of the first stiffener entity of the connection; later stiffener
    /// entities are never examined. It throws in three cases: that stiffener has no adjacency
    /// entry, its node-element graph is empty, or the connection has no stiffener entity at all.
    /// </summary>
    private static UlsFeAdjacencyData GetTheStiffenerAdjacencyList(EntConnection connection, SortedDictionary<int, UlsFeAdjacencyData> sortedStiffenerAdjacencyOnStiffenerIndex)
    {
        for (var i = 0; i < connection.Entities.Count; i++)
        {
            if (connection.EntityTypes[i] == EntEntityType.Stiffener)
            {
                var stiffenerId = connection.Entities[i];
                if (!sortedStiffenerAdjacencyOnStiffenerIndex.TryGetValue(stiffenerId, out var stiffenerAdjacencyList))
                {
                    throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.ComputeOnAxisNodeDistances -- No adjacency lists for stiffener id = " + stiffenerId.ToString(CultureInfo.InvariantCulture));
                }

                if (stiffenerAdjacencyList.NodeElementConnectivity.NumberOfVertices == 0)
                {
                    throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.ComputeOnAxisNodeDistances -- No node-element connectivity for stiffener id = " + stiffenerId.ToString(CultureInfo.InvariantCulture));
                }

                return stiffenerAdjacencyList;
            }
        }

        throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.ComputeOnAxisNodeDistances -- No stiffener adjacency lists for connection id = " + connection.Id.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The dot product of the node's local x axis with the unit segment direction is treated as the
    /// cosine of the angle between them. A negative value means opposite directions. A value from 0
    /// to below 1 gives an angle in degrees, checked against two limits. A value of 1 or more
    /// passes silently. Errors throw SesamCoreUlsAlphaLimitExceededException only when
    /// IgnoreAlphaError is No; otherwise just the text is kept.
    /// </summary>
    private static void CheckOnAxisDirectionsAndTransformations(int onAxisNode, SortedDictionary<int, double[]> onAxisTransformationsForConnection, Point segmentAxisDirection, ref bool firstWarning, ref string errorString, ref string warningString, EngineeringTolerances tolerances, UlsControlOptionSettings controlOptionSettings, SortedDictionary<int, int> internalExternalNodeMap)
    {
        // The indexer throws KeyNotFoundException when the node has no transformation for this
        // connection.
        var dotProduct = PointAlgorithms.DotProduct(CapacityModelHelpers.GetLocalXAxis(onAxisTransformationsForConnection[onAxisNode]), segmentAxisDirection);

        // The sign is tested before the angle, so reversed axes get their own message instead of
        // being reported as an angle deviation above 90 degrees.
        if (dotProduct < 0)
        {
            errorString += "Error: Nodal transformation seems to be in the opposite direction compared to the stiffener/girder axis." + Environment.NewLine + "List of transformation nodes: ";
            errorString += internalExternalNodeMap[onAxisNode].ToString(CultureInfo.InvariantCulture);
            if (controlOptionSettings.IgnoreAlphaError == UlsThisModelEnums.UlsIgnoreAlphaError.No)
            {
                throw new SesamCoreUlsAlphaLimitExceededException(errorString);
            }
        }
        else if ((dotProduct >= 0) && (dotProduct < 1))
        {
            // Example: a dot product of 0.99 gives acos ≈ 0.1415 rad, about 8.1 degrees. With
            // Alpha 10, AlphaWarning 5 and Tolerance 0.1 that is below 10.1 and above 5.1, so a
            // warning is added. 12 degrees would be an error and 4 degrees would add nothing.
            var alpha = Math.Acos(dotProduct) * 180 / Math.PI;
            if (alpha < tolerances.Alpha + tolerances.Tolerance)
            {
                if (alpha > tolerances.AlphaWarning + tolerances.Tolerance)
                {
                    // firstWarning is shared by every node and connection, so the header appears
                    // once and further nodes are appended after ", ".
                    if (firstWarning)
                    {
                        warningString += "Warning: Nodal transformation seems to be inconsistent compared to the stiffener/girder axis." + Environment.NewLine + "List of transformation nodes and degrees off: ";
                        warningString += internalExternalNodeMap[onAxisNode].ToString(CultureInfo.InvariantCulture) + " (degrees off = " + string.Format(CultureInfo.InvariantCulture, "{0:0.0}", alpha) + ")";
                        firstWarning = false;
                    }
                    else
                    {
                        warningString += ", " + internalExternalNodeMap[onAxisNode].ToString(CultureInfo.InvariantCulture) + " (degrees off = " + string.Format(CultureInfo.InvariantCulture, "{0:0.0}", alpha) + ")";
                    }
                }
            }
            else
            {
                errorString += "Error: The stiffener segments are not parallel. The deviation is more than " + string.Format(CultureInfo.InvariantCulture, "{0:0.0}", tolerances.Alpha) + " degrees. Calculation is aborted.";
                if (controlOptionSettings.IgnoreAlphaError == UlsThisModelEnums.UlsIgnoreAlphaError.No)
                {
                    throw new SesamCoreUlsAlphaLimitExceededException(errorString);
                }
            }
        }
    }

    /// <summary>
    /// Determines nodes and coordinates on internal index.
    /// </summary>
    /// <param name="connectionNodesInternalIdsAndCoordinates"></param>
    /// <returns></returns>
    public static (SortedDictionary<int, Gcoord> coordinateNodesOnInternalIndex, string warning) InitializeNodeCoordinatesOnInternalIndex(SortedDictionary<int, List<Gcoord>> connectionNodesInternalIdsAndCoordinates)
    {
        // Flattens the per-connection lists into one dictionary keyed by Nodeno. TryAdd keeps the
        // first coordinate seen, so a node shared by connections keeps the one from the lowest
        // connection id, because Values enumerates in ascending key order. Every later occurrence
        // is listed in the warning; for example, a node on three connections appears twice.
        var sortedNodes = new SortedDictionary<int, Gcoord>();
        var warning = string.Empty;
        var firstWarning = true;

        foreach (var coordinates in connectionNodesInternalIdsAndCoordinates.Values)
        {
            foreach (var coordinate in coordinates)
            {
                if (!sortedNodes.TryAdd(coordinate.Nodeno, coordinate))
                {
                    if (firstWarning)
                    {
                        warning += "UlsThisModelStatic.InitializeNodeCoordinatesOnInternalIndex -- List of duplicate nodes: ";
                        warning += coordinate.Nodeno.ToString(CultureInfo.InvariantCulture);
                        firstWarning = false;
                    }
                    else
                    {
                        warning += ", " + coordinate.Nodeno.ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        return (sortedNodes, warning);
    }

    /// <summary>
    /// Computes the on axis section nodes.
    /// </summary>
    /// <param name="sectionIdentifier"></param>
    /// <param name="finiteElementNodes"></param>
    /// <param name="listOfNodeDistances"></param>
    /// <param name="externalInternalNodeMap"></param>
    /// <param name="tolerance"></param>
    /// <returns>List of on axis sections.</returns>
    public static List<OnAxisSectionInformation> GetListOfSectionNodes(int[] sectionIdentifier, List<int> finiteElementNodes, List<OnAxisInformation> listOfNodeDistances, SortedDictionary<int, int> externalInternalNodeMap, double tolerance)
    {
        // Returns three sections: at the first on-axis node, near the middle, and at the last
        // node. sectionIdentifier needs at least three entries. finiteElementNodes holds external
        // ids and must match listOfNodeDistances in order and length. -1 marks a missing
        // neighbour.
        var sectionsAtTheConnection = new List<OnAxisSectionInformation>();

        var arrayFirstInternal = -1;
        // A single-node axis has no second node, so -1 is kept as the next neighbour. Both end
        // sections pass 0 as their offset because they sit exactly on a node.
        if (finiteElementNodes.Count > 1)
        {
            arrayFirstInternal = externalInternalNodeMap[finiteElementNodes[1]];
        }

        var firstSection = new OnAxisSectionInformation(sectionIdentifier[0], -1, externalInternalNodeMap[finiteElementNodes.First()], arrayFirstInternal, 0, tolerance);
        sectionsAtTheConnection.Add(firstSection);

        var midSection = GetMidSectionNode(sectionIdentifier[1], finiteElementNodes, listOfNodeDistances, externalInternalNodeMap, tolerance);
        sectionsAtTheConnection.Add(midSection);

        var arrayLastInternal = -1;
        // finiteElementNodes[^2] is the second-to-last node, which is the previous neighbour of
        // the last section.
        if (finiteElementNodes.Count > 1)
        {
            arrayLastInternal = externalInternalNodeMap[finiteElementNodes[^2]];
        }

        var lastSection = new OnAxisSectionInformation(sectionIdentifier[2], arrayLastInternal, externalInternalNodeMap[finiteElementNodes.Last()], -1, 0, tolerance);
        sectionsAtTheConnection.Add(lastSection);

        return sectionsAtTheConnection;
    }

    /// <summary>
    /// Computes the on axis section nodes.
    /// </summary>
    /// <param name="sectionIdentifier"></param>
    /// <param name="finiteElementNodes"></param>
    /// <param name="listOfNodeDistances"></param>
    /// <param name="externalInternalNodeMap"></param>
    /// <param name="tolerance"></param>
    /// <returns>List of on axis sections.</returns>
    public static List<OnAxisSectionInformation> GetListOfSectionNodesSimplifiedGirderCheck(int[] sectionIdentifier, List<int> finiteElementNodes, List<OnAxisInformation> listOfNodeDistances, SortedDictionary<int, int> externalInternalNodeMap, double tolerance)
    {
        // Instead of the end nodes, picks the nodes nearest 25 % and 75 % of the axis length, plus
        // the middle one. Each section stores the offset target distance minus node distance.
        // Example: cumulative distances [0,3,7,10] give nodes at index 1, 1 and 2 with offsets
        // -0.5, 2 and 0.5.
        var sectionsAtTheConnection = new List<OnAxisSectionInformation>();

        var firstSection = GetSectionNode(sectionIdentifier[0], true, finiteElementNodes, listOfNodeDistances, externalInternalNodeMap, tolerance);
        sectionsAtTheConnection.Add(firstSection);

        var midSection = GetMidSectionNode(sectionIdentifier[1], finiteElementNodes, listOfNodeDistances, externalInternalNodeMap, tolerance);
        sectionsAtTheConnection.Add(midSection);

        var lastSection = GetSectionNode(sectionIdentifier[2], false, finiteElementNodes, listOfNodeDistances, externalInternalNodeMap, tolerance);
        sectionsAtTheConnection.Add(lastSection);

        return sectionsAtTheConnection;
    }

    /// <summary>
    /// Collects the entity's element ids not yet in sortedList into a SortedSet and fetches them
    /// from the FEM model in one call. Repeats within the same entity are absorbed by the set
    /// without a warning. Ids already added by an earlier entity go into the shared warning.
    /// sortedList is tested with the internal id, and Add throws if a returned key is already
    /// present.
    /// </summary>
    private static void GetEntityElementSpecifications(List<int> entityFiniteElements, IUlsFemModel femModel, SortedDictionary<int, int> externalInternalElementMap, SortedDictionary<int, Gelmnt1> sortedList, ref bool firstWarning, ref string warning)
    {
        var sortedSet = new SortedSet<int>();

        foreach (var elementIdentifier in entityFiniteElements)
        {
            if (externalInternalElementMap.TryGetValue(elementIdentifier, out var inernalElementIdentifier))
            {
                if (!sortedList.ContainsKey(inernalElementIdentifier))
                {
                    sortedSet.Add(elementIdentifier);
                }
                else
                {
                    if (firstWarning)
                    {
                        warning += "UlsThisModelStatic.GetEntityElementSpecifications -- List of duplicate elements: ";
                        warning += elementIdentifier.ToString(CultureInfo.InvariantCulture);
                        firstWarning = false;
                    }
                    else
                    {
                        warning += ", " + elementIdentifier.ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
            else
            {
                // An element id unknown to the map aborts at once, before any element of this
                // entity is added.
                throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.GetEntityElementSpecifications -- No internal element identifier for external element id = " + elementIdentifier.ToString(CultureInfo.InvariantCulture));
            }
        }

        var uniqueFiniteElements = femModel.SortedListOfElements(sortedSet.ToList(), externalInternalElementMap);

        foreach (var pair in uniqueFiniteElements)
        {
            sortedList.Add(pair.Key, pair.Value);
        }
    }

    /// <summary>
    /// Same procedure as GetEntityElementSpecifications, but fetches element properties through
    /// SortedListOfElementProperties.
    /// </summary>
    private static void GetEntityElementProperties(List<int> entityFiniteElements, IUlsFemModel femModel, SortedDictionary<int, int> externalInternalElementMap, SortedDictionary<int, Gelref1> sortedList, ref bool firstWarning, ref string warning)
    {
        var sortedSet = new SortedSet<int>();

        foreach (var elementIdentifier in entityFiniteElements)
        {
            if (externalInternalElementMap.TryGetValue(elementIdentifier, out var inernalElementIdentifier))
            {
                if (!sortedList.ContainsKey(inernalElementIdentifier))
                {
                    sortedSet.Add(elementIdentifier);
                }
                else
                {
                    if (firstWarning)
                    {
                        warning += "UlsThisModelStatic.GetEntityElementProperties -- List of duplicate elements: ";
                        warning += elementIdentifier.ToString(CultureInfo.InvariantCulture);
                        firstWarning = false;
                    }
                    else
                    {
                        warning += ", " + elementIdentifier.ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
            else
            {
                throw new SesamCoreUlsCapacityModelException("UlsThisModelStatic.GetEntityElementProperties -- No internal element identifier for external element id = " + elementIdentifier.ToString(CultureInfo.InvariantCulture));
            }
        }

        var uniqueFiniteElements = femModel.SortedListOfElementProperties(sortedSet.ToList(), externalInternalElementMap);

        foreach (var pair in uniqueFiniteElements)
        {
            sortedList.Add(pair.Key, pair.Value);
        }
    }

    /// <summary>
    /// The length is the cumulative distance of the last node. The first section starts at the
    /// first node, targets 0.25 L and searches upwards from index 1. The last section starts at the
    /// last node and targets 0.75 L. For a positive L it always searches downwards from the
    /// second-to-last index; with L of zero both sections search upwards.
    /// </summary>
    private static OnAxisSectionInformation GetSectionNode(int sectionIdentifier, bool firstSection, List<int> finiteElementNodes, List<OnAxisInformation> listOfNodeDistances, SortedDictionary<int, int> externalInternalNodeMap, double tolerance)
    {
        var lenght = listOfNodeDistances.Last().DistanceToTheStartOfTheAxis;

        int onAxisNode;
        int idx;
        double minDistance;
        double distanceToSection;
        if (firstSection)
        {
            onAxisNode = finiteElementNodes.First();
            // Math.Min and Math.Max keep the start index inside the list when the axis has a
            // single node.
            idx = Math.Min(1, finiteElementNodes.Count - 1);
            minDistance = 0;
            distanceToSection = .25 * lenght;
        }
        else
        {
            onAxisNode = finiteElementNodes.Last();
            idx = Math.Max(0, finiteElementNodes.Count - 2);
            minDistance = lenght;
            distanceToSection = .75 * lenght;
        }

        // minDistance is the starting node's position on the axis here, and it is passed on as
        // onAxisPosition.
        if (minDistance > distanceToSection)
        {
            return GetSectionNodeDownwards(sectionIdentifier, onAxisNode, idx, distanceToSection, minDistance, listOfNodeDistances, finiteElementNodes, externalInternalNodeMap, tolerance);
        }

        return GetSectionNodeUpwards(sectionIdentifier, onAxisNode, idx, distanceToSection, minDistance, listOfNodeDistances, finiteElementNodes, externalInternalNodeMap, tolerance);
    }

    /// <summary>
    /// Starts at the node at index Count/2 - 1 (0 for one or two nodes) and walks toward 0.5 L in
    /// the direction where the target lies. Example: distances [0,2,4,6,8] start at index 1
    /// (distance 2) with target 4, and searching upwards from index 2 hits node 2 exactly, with
    /// offset 0.
    /// </summary>
    private static OnAxisSectionInformation GetMidSectionNode(int sectionIdentifier, List<int> finiteElementNodes, List<OnAxisInformation> listOfNodeDistances, SortedDictionary<int, int> externalInternalNodeMap, double tolerance)
    {
        var idx = Math.Max(finiteElementNodes.Count / 2 - 1, 0);
        var lowerNodeDistanceToStartOfTheAxis = listOfNodeDistances[idx].DistanceToTheStartOfTheAxis;
        var onAxisNode = finiteElementNodes[idx];

        var lenght = listOfNodeDistances.Last().DistanceToTheStartOfTheAxis;
        var distanceToSection = .5 * lenght;
        if (lowerNodeDistanceToStartOfTheAxis > distanceToSection)
        {
            // idx - 1 can be -1. The downward loop then never runs and the start node at idx is
            // returned.
            return GetSectionNodeDownwards(sectionIdentifier, onAxisNode, idx - 1, distanceToSection, lowerNodeDistanceToStartOfTheAxis, listOfNodeDistances, finiteElementNodes, externalInternalNodeMap, tolerance);
        }

        return GetSectionNodeUpwards(sectionIdentifier, onAxisNode, idx + 1, distanceToSection, lowerNodeDistanceToStartOfTheAxis, listOfNodeDistances, finiteElementNodes, externalInternalNodeMap, tolerance);
    }

    /// <summary>
    /// Gets the on axis section for the given nodal position.
    /// </summary>
    /// <param name="sectionIdentifier"></param>
    /// <param name="onAxisNode"></param>
    /// <param name="startPosition"></param>
    /// <param name="distanceToSection"></param>
    /// <param name="onAxisPosition"></param>
    /// <param name="listOfNodeDistances"></param>
    /// <param name="finiteElementNodes"></param>
    /// <param name="externalInternalNodeMap"></param>
    /// <param name="tolerance"></param>
    /// <returns></returns>
    public static OnAxisSectionInformation GetSectionNodeUpwards(int sectionIdentifier, int onAxisNode, int startPosition, double distanceToSection, double onAxisPosition, List<OnAxisInformation> listOfNodeDistances, List<int> finiteElementNodes, SortedDictionary<int, int> externalInternalNodeMap, double tolerance)
    {
        // The starting offset is the target minus the start node's position, and idx begins at the
        // start node, one before startPosition. Every node at or before the target replaces the
        // candidate. The first node past the target wins only if it is strictly closer, and then
        // the scan stops. Example: distances [0,3,7,10], target 2.5, start 1: node 1 at 3 is 0.5
        // past, which beats 2.5, so the offset is -0.5. A tie keeps the earlier node.
        var minDistance = distanceToSection - onAxisPosition;
        var idx = startPosition - 1;

        // Indexes listOfNodeDistances with the same i, so it must be at least as long as
        // finiteElementNodes and in the same order, with non-decreasing cumulative distances.
        for (var i = startPosition; i < finiteElementNodes.Count; i++)
        {
            var nextNodeDistanceToStartOfTheAxis = listOfNodeDistances[i].DistanceToTheStartOfTheAxis;

            if (nextNodeDistanceToStartOfTheAxis <= distanceToSection)
            {
                minDistance = distanceToSection - nextNodeDistanceToStartOfTheAxis;
                onAxisNode = finiteElementNodes[i];
                idx = i;
            }
            else
            {
                var distance = distanceToSection - nextNodeDistanceToStartOfTheAxis;
                if (Math.Abs(distance) < Math.Abs(minDistance))
                {
                    minDistance = distance;
                    onAxisNode = finiteElementNodes[i];
                    idx = i;
                }

                break;
            }
        }

        return GetPreviousAndNextNodesOnAxis(sectionIdentifier, onAxisNode, idx, minDistance, finiteElementNodes, externalInternalNodeMap, tolerance);
    }

    /// <summary>
    /// Gets the on axis section for the given nodal position.
    /// </summary>
    /// <param name="sectionIdentifier"></param>
    /// <param name="onAxisNode"></param>
    /// <param name="startPosition"></param>
    /// <param name="distanceToSection"></param>
    /// <param name="onAxisPosition"></param>
    /// <param name="listOfNodeDistances"></param>
    /// <param name="finiteElementNodes"></param>
    /// <param name="externalInternalNodeMap"></param>
    /// <param name="tolerance"></param>
    /// <returns></returns>
    public static OnAxisSectionInformation GetSectionNodeDownwards(int sectionIdentifier, int onAxisNode, int startPosition, double distanceToSection, double onAxisPosition, List<OnAxisInformation> listOfNodeDistances, List<int> finiteElementNodes, SortedDictionary<int, int> externalInternalNodeMap, double tolerance)
    {
        // Mirrors the upward search. idx begins at the node one after startPosition. Walking back,
        // nodes strictly beyond the target replace the candidate, and the first node at or before
        // it wins only if strictly closer. Example: distances [0,3,7,10], target 7.5, starting
        // from node 3 at 10 gives offset -2.5; node 2 at 7 gives 0.5, which is closer, so it is
        // chosen.
        var minDistance = distanceToSection - onAxisPosition;
        var idx = startPosition + 1;


        for (var i = startPosition; i >= 0; i--)
        {
            var nextNodeDistanceToStartOfTheAxis = listOfNodeDistances[i].DistanceToTheStartOfTheAxis;

            if (nextNodeDistanceToStartOfTheAxis > distanceToSection)
            {
                minDistance = distanceToSection - nextNodeDistanceToStartOfTheAxis;
                onAxisNode = finiteElementNodes[i];
                idx = i;
            }
            else
            {
                var distance = distanceToSection - nextNodeDistanceToStartOfTheAxis;
                if (Math.Abs(distance) < Math.Abs(minDistance))
                {
                    minDistance = distance;
                    onAxisNode = finiteElementNodes[i];
                    idx = i;
                }

                break;
            }
        }

        return GetPreviousAndNextNodesOnAxis(sectionIdentifier, onAxisNode, idx, minDistance, finiteElementNodes, externalInternalNodeMap, tolerance);
    }

    /// <summary>
    /// Converts the chosen node and its neighbours along finiteElementNodes to internal ids, using
    /// -1 where a neighbour does not exist. An inner index gets both neighbours, index 0 has no
    /// previous and the last index has no next. With a single node both neighbours are -1.
    /// </summary>
    private static OnAxisSectionInformation GetPreviousAndNextNodesOnAxis(int sectionIdentifier, int onAxisNode, int idx, double minDistance, List<int> finiteElementNodes, SortedDictionary<int, int> externalInternalNodeMap, double tolerance)
    {
        if (idx > 0 && idx < finiteElementNodes.Count - 1)
        {
            var previous = finiteElementNodes[idx - 1];
            var next = finiteElementNodes[idx + 1];

            return new OnAxisSectionInformation(sectionIdentifier, externalInternalNodeMap[previous], externalInternalNodeMap[onAxisNode], externalInternalNodeMap[next], minDistance, tolerance);
        }

        if (idx == 0)
        {
            var arrayLast = -1;
            if (idx < finiteElementNodes.Count - 1)
            {
                arrayLast = externalInternalNodeMap[finiteElementNodes[1]];
            }

            return new OnAxisSectionInformation(sectionIdentifier, -1, externalInternalNodeMap[onAxisNode], arrayLast, minDistance, tolerance);
        }
        else
        {
            // Reached for the last index, where no next node exists; a one-node list has been
            // handled by the idx == 0 branch.
            var arrayFirst = -1;
            if (idx > 0)
            {
                arrayFirst = externalInternalNodeMap[finiteElementNodes[idx - 1]];
            }

            return new OnAxisSectionInformation(sectionIdentifier, arrayFirst, externalInternalNodeMap[onAxisNode], -1, minDistance, tolerance);
        }
    }
}
