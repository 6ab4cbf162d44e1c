using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Graph;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Spatial computations that identify matching members joined at beam joints and weld attachment points.
/// The logic is based on the topology, i.e. the modelling and connectivity (common beam
/// element end nodes) are intersected to identify matching members connected to a joint.
/// 
/// NOTE that the logic does not check on positions, so the modelling must be ok (a prerequisite for
/// normal structural integrity calculations anyway).
/// </summary>
public class JointTopology : IJointTopology
{
    private readonly IFiniteElementModel _finiteElementModel;
    private Adjacency _nodeElementConnectivity;

    /// <summary>
    /// Constructor storing the finite element model used by the JointTopology.
    /// </summary>
    /// <param name="finiteElementModel"></param>
    public JointTopology(IFiniteElementModel finiteElementModel)
    {
        _finiteElementModel = finiteElementModel;
    }

    /// <summary>
    /// Computes the beam joint topology.
    /// </summary>
    public SortedDictionary<int, List<int>> ComputeBeamJointTopology()
    {
        var adjacency = new Adjacency();

        // Modelling connectivity
        var gelmnt1s = BuildBeamElementList();
        // Only TYPE 15 line elements reach here, so joints formed only by other element types have
        // no entry.
        foreach (var gelmnt1 in gelmnt1s)
        {
            // The insertion order of elements into the Adjacency mean that we get a stable result,
            // but that result might not be in a particular order
            adjacency.Add(gelmnt1.Elno, new Vertex(gelmnt1.Elno, gelmnt1.Nodin));
        }

        // The snapshot is what BeamElementsConnectedToJoint reads, so that method needs this one
        // to have run first; until then the field is null.
        _nodeElementConnectivity = new Adjacency(adjacency);

        // Inverting the dictionary, i.e. degree as key and list of beam element
        // branching (children) from the joint as value.
        var elementsConnectedToJoint = new SortedDictionary<int, List<int>>();

        // Each vertex is keyed by element number and its Degree decides which bucket it lands in;
        // elements of equal degree share one list.
        foreach (var vertex in _nodeElementConnectivity)
        {
            if (!elementsConnectedToJoint.TryGetValue(vertex.Value.Degree, out var elementsConnectedAtThisDegree))
            {
                elementsConnectedAtThisDegree = new List<int>();
                elementsConnectedToJoint.Add(vertex.Value.Degree, elementsConnectedAtThisDegree);
            }
            // Topology equal, only interested in element identifier
            elementsConnectedAtThisDegree.Add(vertex.Value.Index);
        }

        // Keys ascend by degree, so callers iterating the result see low-degree elements before
        // high-degree ones.
        return elementsConnectedToJoint;
    }

    /// <summary>
    /// Provides the beam elements connected to the given joint node.
    /// </summary>
    /// <param name="jointNode">Node from which we want the beam elements</param>
    public List<int> BeamElementsConnectedToJoint(int jointNode)
    {
        // The lookup key is passed straight to the adjacency built from element numbers, so the
        // argument must match its keys.
        if (_nodeElementConnectivity.TryGetValue(jointNode, out var beams))
        {
            return beams.Neighbours;
        }

        // An unknown key gives an empty list, not an exception, so callers need not test for null.
        return new List<int>();
    }

    /// <summary>
    /// Building a list with all the beam elements in the Sesam input.
    /// The criterion is GELMNT1 v/ TYPE 15.
    /// </summary>
    private List<Gelmnt1> BuildBeamElementList()
    {
        var service = _finiteElementModel.CoreModel;
        var beamElements = new List<Gelmnt1>();
        // The record name keeps its trailing space in all three calls; the same padded string must
        // be used for each.
        service.SetFirstTimeReadAll("GELMNT1 ");
        foreach (var data in service.ReadAll("GELMNT1 ", service.GetCount("GELMNT1 "), out _))
        {
            // The second constructor argument is false for every record read here.
            var line = new Gelmnt1(data.Data, false);
            if (line.SesamFiniteElementType == SesamFiniteElementType.Type15Line)
            {
                beamElements.Add(line);
            }
        }

        return beamElements;
    }
}
