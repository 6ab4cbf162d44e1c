/*
 * Maps a finite element type code to an ISesamCoreElement implementation and builds
 * element-to-node connectivity from Gelmnt1 records. The Create overloads return the generic
 * SesamCoreElement for twelve codes, while the CreateSpecific overloads pick a dedicated class per
 * code. Each pair has one overload taking node coordinates and one taking only thicknesses. Any
 * code not listed in a switch throws NotImplementedException. The helpers reduce elements whose
 * type has midside nodes to their first-order nodes before keying them by Elno.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Graph;
using System;
using System.Collections.Generic;
using System.Globalization;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Stateless; each call builds a new element object from its arguments and keeps nothing
    /// between calls.
    /// </summary>
    public static class SesamCoreElementFactory
    {
        /// <summary>
        /// Every one of the twelve accepted codes gets the same generic SesamCoreElement,
        /// constructed with the flag false, so only the type value passed along tells them apart.
        /// </summary>
        public static ISesamCoreElement Create(
            SesamFiniteElementType elementType,
            List<Point> nodeCoordinates,
            List<double> nodeThicknesses,
            SesamCoreContext sesamCoreContext)
        {
            switch (elementType)
            {
                case SesamFiniteElementType.Ctrs:
                case SesamFiniteElementType.Trts:
                case SesamFiniteElementType.Qdrs:
                case SesamFiniteElementType.Qrss:
                case SesamFiniteElementType.Qdrm:
                case SesamFiniteElementType.Qrsm:
                case SesamFiniteElementType.Ctss:
                case SesamFiniteElementType.Qass:
                case SesamFiniteElementType.Scts:
                case SesamFiniteElementType.Scqs:
                case SesamFiniteElementType.Ftrs:
                case SesamFiniteElementType.Fqus:
                    return new SesamCoreElement(elementType, nodeCoordinates, nodeThicknesses, false, sesamCoreContext);

                // Codes accepted only by CreateSpecific, such as Btsm, Ctrm and Qrhm, are rejected
                // here.
                default:
                    throw new NotImplementedException("SesamCoreElementFactory - unknown element type " + elementType);
            }
        }

        /// <summary>
        /// Chooses a dedicated class per code; finiteElementBeamProperties is read only by the
        /// Btsm, Ctrm and Qrhm branch, and every other branch ignores it.
        /// </summary>
        public static ISesamCoreElement CreateSpecific(
            SesamFiniteElementType elementType,
            List<Point> nodeCoordinates,
            List<double> nodeThicknesses,
            IFiniteElementBeamProperties finiteElementBeamProperties,
            SesamCoreContext sesamCoreContext)
        {
            switch (elementType)
            {
                case SesamFiniteElementType.Btsm:
                case SesamFiniteElementType.Ctrm:
                case SesamFiniteElementType.Qrhm:
                    // The flag is true only for Btsm, while Ctrm and Qrhm share the same class
                    // with it false; node thicknesses are not passed to this class.
                    var isBtsm = elementType == SesamFiniteElementType.Btsm;
                    return new SesamCoreElementBtss(elementType, nodeCoordinates, finiteElementBeamProperties, isBtsm, sesamCoreContext);

                case SesamFiniteElementType.Ftrs:
                    return new Ftrs(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext);
                case SesamFiniteElementType.Ctrs:
                case SesamFiniteElementType.Trts:
                case SesamFiniteElementType.Qdrs:
                case SesamFiniteElementType.Qdrm:
                    return new SesamCoreElementTria(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext);

                case SesamFiniteElementType.Qrss:
                case SesamFiniteElementType.Qrsm:
                    return new SesamCoreElementQuad(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext);

                // Ctss and Qass get the warp subclass, which behaves exactly as
                // SesamCoreElementQuad because it adds no members of its own.
                case SesamFiniteElementType.Ctss:
                case SesamFiniteElementType.Qass:
                    return new SesamCoreElementQuadWarp(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext);

                case SesamFiniteElementType.Fqus:
                    return new Fqus(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext);

                case SesamFiniteElementType.Scts:
                    return new Scts(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext);

                case SesamFiniteElementType.Scqs:
                    return new Scqs(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext);

                default:
                    throw new NotImplementedException("SesamCoreElementFactory - unknown element type " + elementType);
            }
        }

        /// <summary>
        /// Accepts the same code set as the coordinate overload but builds the element from
        /// thicknesses alone, again with the flag false.
        /// </summary>
        public static ISesamCoreElement Create(
            SesamFiniteElementType elementType,
            List<double> nodeThicknesses,
            SesamCoreContext sesamCoreContext)
        {
            switch (elementType)
            {
                case SesamFiniteElementType.Ctrs:
                case SesamFiniteElementType.Trts:
                case SesamFiniteElementType.Qdrs:
                case SesamFiniteElementType.Qrss:
                case SesamFiniteElementType.Qdrm:
                case SesamFiniteElementType.Qrsm:
                case SesamFiniteElementType.Ctss:
                case SesamFiniteElementType.Qass:
                case SesamFiniteElementType.Scts:
                case SesamFiniteElementType.Scqs:
                case SesamFiniteElementType.Ftrs:
                case SesamFiniteElementType.Fqus:
                    return new SesamCoreElement(elementType, nodeThicknesses, false, sesamCoreContext);

                default:
                    throw new NotImplementedException("SesamCoreElementFactory - unknown element type " + elementType);
            }
        }

        /// <summary>
        /// Unlike the coordinate-based CreateSpecific, Btsm, Ctrm and Qrhm throw here, and the
        /// grouping differs: Trts goes to SesamCoreElementTria2 rather than SesamCoreElementTria,
        /// Qrss to SesamCoreElementQuad2 rather than SesamCoreElementQuad, Ctss and Qass to
        /// SesamCoreElementQuad rather than the warp subclass, Ftrs and Fqus reuse the triangle and
        /// quad classes, and Scts and Scqs use Tria2 and Quad2.
        /// </summary>
        public static ISesamCoreElement CreateSpecific(
            SesamFiniteElementType elementType,
            List<double> nodeThicknesses,
            SesamCoreContext sesamCoreContext)
        {
            switch (elementType)
            {
                case SesamFiniteElementType.Ftrs:
                case SesamFiniteElementType.Ctrs:
                case SesamFiniteElementType.Qdrs:
                case SesamFiniteElementType.Qdrm:
                    return new SesamCoreElementTria(elementType, nodeThicknesses, sesamCoreContext);

                case SesamFiniteElementType.Qrsm:
                case SesamFiniteElementType.Fqus:
                case SesamFiniteElementType.Ctss:
                case SesamFiniteElementType.Qass:
                    return new SesamCoreElementQuad(elementType, nodeThicknesses, sesamCoreContext);

                case SesamFiniteElementType.Trts:
                case SesamFiniteElementType.Scts:
                    return new SesamCoreElementTria2(elementType, nodeThicknesses, sesamCoreContext);

                case SesamFiniteElementType.Qrss:
                case SesamFiniteElementType.Scqs:
                    return new SesamCoreElementQuad2(elementType, nodeThicknesses, sesamCoreContext);

                default:
                    throw new NotImplementedException("SesamCoreElementFactory - unknown element type " + elementType);
            }
        }
    }

    /// <summary>
    /// Static helpers that turn Gelmnt1 records into element-to-node lists keyed by Elno.
    /// </summary>
    public static class SesamCoreElementHelpers
    {
        /// <summary>
        /// The first item is the first-order element-to-node adjacency; the second is a new
        /// Adjacency built from that same object with both flags false, so both derive from
        /// identical node lists.
        /// </summary>
        public static (Adjacency, Adjacency) GetAdjacencyStructures(List<Gelmnt1> listOfSifGelmnt1)
        {
            var firstOrder = GetElementNodeConnectivityFirstOrder(listOfSifGelmnt1);
            return (firstOrder, new Adjacency(firstOrder, false, false));
        }

        public static Adjacency GetElementNodeConnectivityFirstOrder(
            List<Gelmnt1> listOfGelmnt1)
        {
            var adjacencyData = new Adjacency();

            foreach (var elt in listOfGelmnt1)
            {
                // For types with midside nodes only the nodes returned by
                // GetFirstOrderNodesForSecondOrderElements are stored; otherwise the full Nodin
                // array is used.
                adjacencyData.Add(elt.Elno, elt.SesamFiniteElementType.GetElementHasMidsideNodes()
                    ? new Vertex(elt.Elno, Gelmnt1.GetFirstOrderNodesForSecondOrderElements(elt), false)
                    : new Vertex(elt.Elno, elt.Nodin, false));
            }

            return adjacencyData;
        }

        public static SortedDictionary<int, int[]> GetElementNodeConnectivityForUlsFeAdjacencyData(
            List<Gelmnt1> listOfGelmnt1)
        {
            // SortedDictionary keeps the result ordered by ascending Elno, and Add throws
            // ArgumentException if two records share an Elno.
            var elementNodeIndices = new SortedDictionary<int, int[]>();
            foreach (var elt in listOfGelmnt1)
            {
                elementNodeIndices.Add(elt.Elno, elt.SesamFiniteElementType.GetElementHasMidsideNodes()
                    ? Gelmnt1.GetFirstOrderNodesForSecondOrderElements(elt)
                    : elt.Nodin);
            }

            return elementNodeIndices;
        }

        /// <summary>
        /// Looks each id up in externalInternalElementMap, then uses the mapped value as the key
        /// into sortedElementSpecificationsOnInternalIndex; for example, id 7 mapped to 120 reads
        /// the record stored under 120, and its nodes are stored under that record's Elno, not
        /// under 7 or 120.
        /// </summary>
        public static SortedDictionary<int, int[]> GetElementNodeConnectivityForUlsFeAdjacencyData(
            List<int> listOfInternalFiniteElementIds,
            SortedDictionary<int, Gelmnt1> sortedElementSpecificationsOnInternalIndex,
            SortedDictionary<int, int> externalInternalElementMap)
        {
            var elementNodeIndices = new SortedDictionary<int, int[]>();
            foreach (var bId in listOfInternalFiniteElementIds)
            {
                if (externalInternalElementMap.TryGetValue(bId, out var extElementId))
                {
                    if (sortedElementSpecificationsOnInternalIndex.TryGetValue(extElementId, out var elementSpecification))
                    {
                        // A key that is present but holds a null record is skipped silently, so
                        // the result can have fewer entries than the input list, whereas a missing
                        // key throws.
                        if(elementSpecification != null)
                        {
                            // Duplicate Elno values among the resolved records make Add throw
                            // ArgumentException.
                            elementNodeIndices.Add(elementSpecification.Elno, elementSpecification.SesamFiniteElementType.GetElementHasMidsideNodes()
                                ? Gelmnt1.GetFirstOrderNodesForSecondOrderElements(elementSpecification)
                                : elementSpecification.Nodin);
                        }
                    }
                    else
                    {
                        // Both failures report the id that could not be resolved, formatted with
                        // the invariant culture so the number is written the same under any
                        // locale.
                        throw new SesamCoreUlsCapacityModelException("SesamCoreElementHelpers.GetElementNodeConnectivityForUlsFeAdjacencyData -- Element specification not found for element, elno = " +
                            extElementId.ToString(CultureInfo.InvariantCulture));
                    }
                }
                else
                {
                    throw new SesamCoreUlsCapacityModelException("SesamCoreElementHelpers.GetElementNodeConnectivityForUlsFeAdjacencyData -- Internal element identifier not found for element, elno = " +
                            bId.ToString(CultureInfo.InvariantCulture));
                }
            }

            return elementNodeIndices;
        }
    }
}
