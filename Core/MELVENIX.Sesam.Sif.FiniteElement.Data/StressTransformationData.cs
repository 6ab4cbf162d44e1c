/*
 * Gathers the per-node data one finite element needs for a stress transformation: eccentricities,
 * local unit axes, thicknesses, and node coordinates in the S and G sets. A static switch picks
 * the transformation kind from the element type. Constructors either take ready-made lists or look
 * records up in sorted dictionaries keyed by element, node or reference number. Each lookup finds
 * the element's Gelmnt1 record, builds a Gelref1 from the matching reference data, and then
 * expands either one shared reference or per-node references into exactly one entry per node,
 * optionally reordered by the element's reflected node permutation. A missing record throws
 * instead of leaving a gap.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement.Data;

/// <summary>
/// Holds get-only per-node lists that are set once by a constructor. Properties that a constructor
/// does not fill stay null.
/// </summary>
public class StressTransformationData
{
    /// <summary>
    /// Kinds of stress transformation that GetStressTransformationType can return;
    /// NoStressTransformation is never produced by that switch.
    /// </summary>
    public enum StressTransformationType
    {
        NoStressTransformation,
        Beam3NodesStressTransformation,
        Truss2NodesStressTransformation,
        Element2DStressTransformation,
        DefaultStressTransformation
    }

    /// <summary>
    /// Maps an element type to its transformation kind. For example, TRUSS gives
    /// Truss2NodesStressTransformation and MAT2D gives Beam3NodesStressTransformation; any type not
    /// listed throws NotImplementedException with the type in the message.
    /// </summary>
    public static StressTransformationType GetStressTransformationType(SesamFiniteElementType elementType)
    {
        return elementType switch
        {
            SesamFiniteElementType.TRUSS => StressTransformationType.Truss2NodesStressTransformation,
            SesamFiniteElementType.SPRING or SesamFiniteElementType.DAMPER or SesamFiniteElementType.SSBEAM or
            SesamFiniteElementType.MASS => StressTransformationType.DefaultStressTransformation,
            SesamFiniteElementType.MAT2D =>
                StressTransformationType.Beam3NodesStressTransformation,
            SesamFiniteElementType.MAT1D4 or SesamFiniteElementType.MAT2D4 or SesamFiniteElementType.MAT2D8 or
                                                                              SesamFiniteElementType.MAT2D9 or SesamFiniteElementType.MAT2DH or SesamFiniteElementType.MAT2DL or
                                                                              SesamFiniteElementType.MAT2DV or SesamFiniteElementType.MAT2DL4 or SesamFiniteElementType.MAT3D8 or
                                                                              SesamFiniteElementType.MAT3D20 or SesamFiniteElementType.TEN4DL or SesamFiniteElementType.TEN4DQ =>
                StressTransformationType.Element2DStressTransformation,
            _ => throw new NotImplementedException(
                "StressTransformationData.GetStressTransformationType -- Not defined for element type = " +
                elementType)
        };
    }

    public StressTransformationData()
    {
    }

    /// <summary>
    /// Sets only the S coordinates; eccentricities, thicknesses, unit axes and G coordinates are
    /// left unset.
    /// </summary>
    public StressTransformationData(List<Gcoord> listOfGcoord)
    {
        NodeCoordinatesInS = listOfGcoord;
    }

    /// <summary>
    /// Builds data for a 3-noded beam from plain lists, validating counts so that each per-node
    /// list ends up with three entries.
    /// </summary>
    public StressTransformationData(List<Gcoord> listOfGcoord, List<Gunivec> listOfGunivec, List<Geccen> geccenListS)
    {
        // Eccentricities are optional; an empty list falls through to the default built below.
        if (geccenListS.Count > 0)
        {
            switch (geccenListS.Count)
            {
                case 1:
                    // A single eccentricity is shared by all three nodes, so the list holds the
                    // same instance three times.
                    NodeEccentricities = [geccenListS[0], geccenListS[0], geccenListS[0]];
                    break;
                case 3:
                    NodeEccentricities = geccenListS;
                    break;
                // Any count other than 1 or 3, for example 2, is rejected.
                default:
                    throw new ApplicationException("StressTransformationData.For 3-noded beam - Number of eccentricities = " +
                                                   geccenListS.Count.ToString(CultureInfo.InvariantCulture));
            }
        }
        else
        {
            var geccenEmpty = new Geccen();
            // The default eccentricity comes from a fixed four-value array and is also the same
            // instance on every node.
            geccenEmpty.InitializeSif(new double[] { -1, 0, 0, 0 });
            NodeEccentricities = [geccenEmpty, geccenEmpty, geccenEmpty];
        }

        // Unit vectors, unlike eccentricities, are required: an empty list throws in the else
        // branch, and a count other than 1 or 3 throws here.
        if (listOfGunivec.Count > 0)
        {
            switch (listOfGunivec.Count)
            {
                case 1:
                    NodeUnitLocalAxes = [listOfGunivec[0], listOfGunivec[0], listOfGunivec[0]];
                    break;
                case 3:
                    NodeUnitLocalAxes = listOfGunivec;
                    break;
                default:
                    throw new ApplicationException("StressTransformationData.For 3-noded beam - Number of unit vectors = " +
                                                   listOfGunivec.Count.ToString(CultureInfo.InvariantCulture));
            }
        }
        else
            throw new ApplicationException("StressTransformationData.For 3-noded beam - Number of unit vectors = " +
                                           listOfGunivec.Count.ToString(CultureInfo.InvariantCulture));

        // Coordinates are not replicated; exactly three must be supplied.
        if (listOfGcoord.Count == 3)
        {
            NodeCoordinatesInS = listOfGcoord;
        }
        else
            throw new ApplicationException("StressTransformationData.For 3-noded beam - Number of coordinates = " +
                                           listOfGcoord.Count.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Looks up beam-style data for one element. Only element.Value.Key is used, as the element
    /// number into the S-side dictionaries. Reflection is not passed, so every lookup keeps the
    /// natural node order.
    /// </summary>
    public StressTransformationData(KeyValuePair<int, KeyValuePair<int, int>> element,
        SortedDictionary<int, Gelmnt1> gelmnt1ListS,
        SortedDictionary<int, ISifData> gelref1ListS, SortedDictionary<int, Gcoord> gcoordListS,
        SortedDictionary<int, Gunivec> gunivecListS,
        SortedDictionary<int, Geccen> geccenListS)
    {
        // When the eccentricity dictionary is empty, the per-element lookup is skipped entirely,
        // so no Gelmnt1 or Gelref1 check happens for eccentricities.
        if (geccenListS.Count > 0)
        {
            NodeEccentricities =
                GetNodeEccentricities(element.Value.Key, gelmnt1ListS, gelref1ListS, geccenListS);
        }
        else
        {
            var geccenEmpty = new Geccen();
            geccenEmpty.InitializeSif(new double[] { -1, 0, 0, 0 });
            NodeEccentricities = [geccenEmpty, geccenEmpty, geccenEmpty];
        }

        // Unit axes are always looked up, so a missing Gelmnt1, Gelref1 or Gunivec throws here.
        NodeUnitLocalAxes = GetNodeUnitLocalAxes(element.Value.Key, gelmnt1ListS, gelref1ListS,
            gunivecListS);
        NodeCoordinatesInS = GetNodeCoordinates(element.Value.Key, gelmnt1ListS, gcoordListS);
    }

    /// <summary>
    /// Looks up thickness-based data for one element. element.Key indexes the G-side dictionaries
    /// and element.Value.Key the S-side ones. isReflection reorders thicknesses and S coordinates
    /// only.
    /// </summary>
    public StressTransformationData(KeyValuePair<int, KeyValuePair<int, int>> element,
        SortedDictionary<int, Gelmnt1> gelmnt1ListS, SortedDictionary<int, ISifData> gelref1ListS,
        SortedDictionary<int, Gcoord> gcoordListS, SortedDictionary<int, Gelth> gelthList,
        SortedDictionary<int, Gelmnt1> gelmnt1ListG, SortedDictionary<int, Gcoord> gcoordListG,
        bool isReflection)
    {
        NodeThickness = GetNodeThicknesses(element.Value.Key, gelmnt1ListS, gelref1ListS, gelthList,
            isReflection);
        // G coordinates always follow the Nodin order, whatever the reflection flag says.
        NodeCoordinatesInG = GetNodeCoordinates(element.Key, gelmnt1ListG, gcoordListG);
        NodeCoordinatesInS = GetNodeCoordinates(element.Value.Key, gelmnt1ListS, gcoordListS, isReflection);
    }

    /// <summary>
    /// Stores the given lists without checking their counts; eccentricities and unit axes stay
    /// null.
    /// </summary>
    public StressTransformationData(List<Gelth> gelthListS, List<Gcoord> gcoordListS, List<Gcoord> gcoordListG)
    {
        NodeThickness = gelthListS;
        NodeCoordinatesInS = gcoordListS;
        NodeCoordinatesInG = gcoordListG;
    }

    public List<Geccen>? NodeEccentricities { get; }
    public List<Gelth>? NodeThickness { get; }
    public List<Gunivec>? NodeUnitLocalAxes { get; }
    public List<Gcoord> NodeCoordinatesInG { get; }
    public List<Gcoord> NodeCoordinatesInS { get; }

    /// <summary>
    /// Returns one Geccen per node of the element. Throws ArgumentNullException if the element has
    /// no Gelmnt1 or Gelref1 entry, or if a nonzero eccentricity reference is absent from
    /// geccenList.
    /// </summary>
    private List<Geccen> GetNodeEccentricities(int elementNumber,
        SortedDictionary<int, Gelmnt1> gelmnt1List, SortedDictionary<int, ISifData> gelref1List,
        SortedDictionary<int, Geccen> geccenList, bool isReflection = false)
    {
        var geccenListOnNodes = new List<Geccen>();
        if (gelmnt1List.TryGetValue(elementNumber, out var gelmnt1))
        {
            if (gelref1List.TryGetValue(elementNumber, out var gelref1Sif))
            {
                var numberOfNodes = gelmnt1.NumberOfNodes;
                // Gelref1 decodes the raw reference data using the element type and node count,
                // which are needed to tell a shared reference from per-node references.
                var gelref1 = new Gelref1(gelmnt1.Eltyp, numberOfNodes, gelref1Sif.Data, true);
                var eccno = gelref1.Eccno;
                if (gelref1.OneEccentricity)
                {
                    // Only a positive shared reference is looked up; zero or a negative value
                    // gives the default eccentricity on every node.
                    if (eccno[0] > 0)
                    {
                        if (geccenList.TryGetValue(eccno[0], out var geccen))
                        {
                            // The same Geccen instance is added once per node.
                            for (var i = 0; i < numberOfNodes; i++)
                            {
                                geccenListOnNodes.Add(geccen);
                            }
                        }
                        else
                            throw new ArgumentNullException(
                                "StressTransformationData.GetNodeEccentricities.gelref1List.TryGetValue -- Geccen not found");
                    }
                    else
                    {
                        var geccenEmpty = new Geccen();
                        geccenEmpty.InitializeSif(new double[] { -1, 0, 0, 0 });
                        for (var i = 0; i < numberOfNodes; i++)
                        {
                            geccenListOnNodes.Add(geccenEmpty);
                        }
                    }
                }
                else if (isReflection)
                {
                    // Entry k takes the reference at the k-th permuted node index, so the output
                    // follows the reflected node order rather than eccno's own order.
                    foreach (var nodeId in gelmnt1.GetReflectedNodePermutation())
                    {
                        geccenListOnNodes.Add(GetGeccenOnIndex(eccno[nodeId], geccenList));
                    }
                }
                else
                {
                    for (var i = 0; i < numberOfNodes; i++)
                    {
                        geccenListOnNodes.Add(GetGeccenOnIndex(eccno[i], geccenList));
                    }
                }

                return geccenListOnNodes;
            }

            throw new ArgumentNullException(
                "StressTransformationData.GetNodeEccentricities.gelref1List.TryGetValue -- Gelref1 not found");
        }

        throw new ArgumentNullException(
            "StressTransformationData.GetNodeEccentricities.gelmnt1List.TryGetValue -- Gelmnt1 not found");
    }

    /// <summary>
    /// Works like GetNodeEccentricities, but with no default: the shared transno[0] is always
    /// looked up, so a zero or missing reference throws.
    /// </summary>
    private List<Gunivec> GetNodeUnitLocalAxes(int elementNumber,
        SortedDictionary<int, Gelmnt1> gelmnt1List, SortedDictionary<int, ISifData> gelref1List,
        SortedDictionary<int, Gunivec> gunivecList, bool isReflection = false)
    {
        var unitVectorsOnNodes = new List<Gunivec>();
        if (gelmnt1List.TryGetValue(elementNumber, out var gelmnt1))
        {
            if (gelref1List.TryGetValue(elementNumber, out var gelref1Sif))
            {
                var numberOfNodes = gelmnt1.NumberOfNodes;
                var gelref1 = new Gelref1(gelmnt1.Eltyp, numberOfNodes, gelref1Sif.Data, true);
                var transno = gelref1.Transno;
                if (gelref1.OneUnitVector)
                {
                    if (gunivecList.TryGetValue(transno[0], out var gunivec))
                    {
                        for (var i = 0; i < numberOfNodes; i++)
                        {
                            unitVectorsOnNodes.Add(gunivec);
                        }
                    }
                    else
                        throw new ArgumentNullException(
                            "StressTransformationData.GetNodeUnitLocalAxes.gelref1List.TryGetValue -- Gunivec not found");
                }
                else if (isReflection)
                {
                    foreach (var nodeId in gelmnt1.GetReflectedNodePermutation())
                    {
                        unitVectorsOnNodes.Add(GetGunivecOnIndex(transno[nodeId], gunivecList));
                    }
                }
                else
                {
                    for (var i = 0; i < numberOfNodes; i++)
                    {
                        unitVectorsOnNodes.Add(GetGunivecOnIndex(transno[i], gunivecList));
                    }
                }

                return unitVectorsOnNodes;
            }

            throw new ArgumentNullException(
                "StressTransformationData.GetNodeUnitLocalAxes.gelref1List.TryGetValue -- Gelref1 not found");
        }

        throw new ArgumentNullException(
            "StressTransformationData.GetNodeUnitLocalAxes.gelmnt1List.TryGetValue -- Gelmnt1 not found");
    }

    /// <summary>
    /// Works like GetNodeEccentricities for thicknesses. There is no zero-reference default, so
    /// every geono value used must exist in gelthList.
    /// </summary>
    private List<Gelth> GetNodeThicknesses(int elementNumber,
        SortedDictionary<int, Gelmnt1> gelmnt1List, SortedDictionary<int, ISifData> gelref1List,
        SortedDictionary<int, Gelth> gelthList, bool isReflection = false)
    {
        var listOfGelths = new List<Gelth>();
        if (gelmnt1List.TryGetValue(elementNumber, out var gelmnt1))
        {
            if (gelref1List.TryGetValue(elementNumber, out var gelref1Sif))
            {
                var numberOfNodes = gelmnt1.NumberOfNodes;
                var gelref1 = new Gelref1(gelmnt1.Eltyp, numberOfNodes, gelref1Sif.Data, true);
                var geono = gelref1.Geono;
                if (gelref1.OneThickness)
                {
                    if (gelthList.TryGetValue(geono[0], out var gelth))
                    {
                        for (var i = 0; i < numberOfNodes; i++)
                        {
                            listOfGelths.Add(gelth);
                        }
                    }
                    else
                        throw new ArgumentNullException(
                            "StressTransformationData.GetNodeThicknesses.gelref1List.TryGetValue -- Gelth not found");
                }
                else if (isReflection)
                {
                    foreach (var nodeId in gelmnt1.GetReflectedNodePermutation())
                    {
                        listOfGelths.Add(GetGelthOnIndex(geono[nodeId], gelthList));
                    }
                }
                else
                {
                    for (var i = 0; i < numberOfNodes; i++)
                    {
                        listOfGelths.Add(GetGelthOnIndex(geono[i], gelthList));
                    }
                }

                return listOfGelths;
            }

            throw new ArgumentNullException(
                "StressTransformationData.GetNodeThicknesses.gelref1List.TryGetValue -- Gelref1 not found");
        }

        throw new ArgumentNullException(
            "StressTransformationData.GetNodeThicknesses.gelmnt1List.TryGetValue -- Gelmnt1 not found");
    }

    /// <summary>
    /// A reference of 0 yields a newly built default eccentricity on each call, so two
    /// zero-referenced nodes get distinct instances, unlike the shared default in the
    /// single-eccentricity branch.
    /// </summary>
    private Geccen GetGeccenOnIndex(int gId, SortedDictionary<int, Geccen> geccenList)
    {
        if (gId == 0)
        {
            var geccenEmpty = new Geccen();
            geccenEmpty.InitializeSif(new double[] { -1, 0, 0, 0 });
            return geccenEmpty;
        }

        if (geccenList.TryGetValue(gId, out var geccen))
            return geccen;

        throw new ArgumentNullException(
            "StressTransformationData.GetGeccenOnIndex.geccenList.TryGetValue -- Geccen not found");
    }

    /// <summary>
    /// Plain lookup; any missing id, including 0, throws.
    /// </summary>
    private Gelth GetGelthOnIndex(int gId, SortedDictionary<int, Gelth> gelthList)
    {
        if (gelthList.TryGetValue(gId, out var gelth))
            return gelth;

        throw new ArgumentNullException(
            "StressTransformationData.GetGelthOnIndex.gelthList.TryGetValue -- Gelth not found");
    }

    /// <summary>
    /// Plain lookup; any missing id, including 0, throws.
    /// </summary>
    private Gunivec GetGunivecOnIndex(int gId, SortedDictionary<int, Gunivec> gunivecList)
    {
        if (gunivecList.TryGetValue(gId, out var gunivec))
            return gunivec;

        throw new ArgumentNullException(
            "StressTransformationData.GetGunivecOnIndex.gunivecList.TryGetValue -- Gunivec not found");
    }

    /// <summary>
    /// Resolves the element's node numbers from Gelmnt1.Nodin into Gcoord records. For example,
    /// with Nodin [10, 20, 30] and a reflected permutation [0, 2, 1], the result holds the
    /// coordinates of nodes 10, 30 and 20.
    /// </summary>
    private List<Gcoord> GetNodeCoordinates(int elementNumber, SortedDictionary<int, Gelmnt1> gelmnt1List,
        SortedDictionary<int, Gcoord> gcoordList, bool isReflection = false)
    {
        if (gelmnt1List.TryGetValue(elementNumber, out var gelmnt1))
        {
            // The capacity is only a size hint; the final count equals the number of node ids
            // visited.
            var listOfGcoords = new List<Gcoord>(gelmnt1.NumberOfNodes);
            if (isReflection)
            {
                foreach (var nodeId in gelmnt1.GetReflectedNodePermutation())
                {
                    // The permutation values index into Nodin, not into gcoordList, so they must
                    // be valid positions in Nodin.
                    listOfGcoords.Add(GetGcoordOnIndex(gelmnt1.Nodin[nodeId], gcoordList));
                }
            }
            else
            {
                foreach (var nodeId in gelmnt1.Nodin)
                {
                    listOfGcoords.Add(GetGcoordOnIndex(nodeId, gcoordList));
                }
            }

            return listOfGcoords;
        }

        throw new ArgumentNullException(
            "StressTransformationData.GetNodeCoordinates.gelmnt1List.TryGetValue -- Gelmnt1 not found");
    }

    /// <summary>
    /// Throws if a node number referenced by the element has no coordinate record.
    /// </summary>
    private Gcoord GetGcoordOnIndex(int id, SortedDictionary<int, Gcoord> gcoordList)
    {
        if (gcoordList.TryGetValue(id, out var gcoord))
            return gcoord;

        throw new ArgumentNullException(
            "StressTransformationData.GetGcoordOnIndex.gcoordList.TryGetValue -- Gcoord not found");
    }
}
