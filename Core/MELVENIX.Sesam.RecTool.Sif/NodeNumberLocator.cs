/*
 * Maps between node numbers of a FEM model and positions in space. The constructor reads the model
 * once and builds the tables that later lookups use. GNODE cards give a two-way number map. GCOORD
 * cards give a coordinate table keyed by the same number as the GNODE Nodeno, optionally keeping
 * only nodes of selected element types. A forward and an inverse 4x4 matrix built from the given
 * transformation move points between the model frame and the global frame. Nearest-node queries
 * take global coordinates and compare them with each stored node after moving that node into the
 * global frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;
using MELVENIX.Sesam.RecTool.Core;


namespace MELVENIX.Sesam.RecTool.Sif
{
    public class NodeNumberLocator : INodeNumberLocator
    {
        /// <summary>
        /// Keyed by the node number in column 1 of each GCOORD card, with columns 2-4 as the
        /// coordinates.
        /// </summary>
        Dictionary<int, (double x, double y, double z)> nodesCoordinatesOnIntNode = [];
        /// <summary>
        /// Built from GNODE cards as Nodeno to Nodex; ToDictionary throws if two cards share a
        /// Nodeno.
        /// </summary>
        Dictionary<int, int> intToExtNodes = [];
        /// <summary>
        /// Reverse of intToExtNodes; building it throws if two nodes share a Nodex value.
        /// </summary>
        Dictionary<int, int> extToIntNodes = [];

        /// <summary>
        /// Takes homogeneous model-frame points to the global frame; the inverse matrix undoes it.
        /// </summary>
        double[,] transformationMatrix;
        double[,] inverseTransformationMatrix;

        public NodeNumberLocator(string femFileName, Transformation3D coordinateTransformation, bool restrictNodeListToBeams)
        {
            // The reader gets a fresh GUID-named folder under the current directory, which is
            // removed once the reader is disposed.
            var tempfolder = Guid.NewGuid().ToString();
            Directory.CreateDirectory(tempfolder);
            using (var reader = SesamDataFactory.CreateReader(tempfolder, femFileName))
            {
                reader.CreateModel();
                intToExtNodes = SifHelper.ReadAll(reader, "GNODE").Select(card => new Gnode(card.Data, false)).ToDictionary(node => node.Nodeno, node => node.Nodex);
                extToIntNodes = intToExtNodes.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);
                var gCoordCards = SifHelper.ReadAll(reader, "GCOORD");
                if (restrictNodeListToBeams)
                {
                    var gElmnt1Cards = SifHelper.ReadAll(reader, "GELMNT1");
                    var nodeNumbersFromBeamElements = new SortedSet<int>();
                    foreach (var card in gElmnt1Cards)
                    {
                        var gelmnt1 = new Gelmnt1(card.Data, false);
                        var type = gelmnt1.Eltyp;
                        // Only elements of type 10, 15 or 23 contribute their nodes; the SortedSet
                        // drops repeats.
                        if (type == 10 || type == 15 || type == 23)
                        {
                            foreach (var nodeNumber in gelmnt1.Nodin)
                            {
                                nodeNumbersFromBeamElements.Add(nodeNumber);
                            }
                        }
                    }
                    foreach (var card in gCoordCards)
                    {
                        // Coordinates for nodes outside the collected set are skipped, so later
                        // coordinate lookups on those nodes throw.
                        if (nodeNumbersFromBeamElements.Contains((int)card[1]))
                        {
                            nodesCoordinatesOnIntNode.Add((int)card[1], (card[2], card[3], card[4]));
                        }
                    }

                }
                else
                {
                    foreach (var card in gCoordCards)
                    {
                        // Dictionary.Add throws if a node number appears on two GCOORD cards.
                        nodesCoordinatesOnIntNode.Add((int)card[1], (card[2], card[3], card[4]));
                    }
                }
            }
            tempfolder.DeleteFolder(true, false);

            // Angles arrive in degrees and are converted to radians before both matrices are
            // built.
            transformationMatrix = LinearAlgebra.Get4x4TransformationMatrix(coordinateTransformation.xm, coordinateTransformation.ym, coordinateTransformation.zm, MathUtilities.DegToRad(coordinateTransformation.phi), MathUtilities.DegToRad(coordinateTransformation.theta), MathUtilities.DegToRad(coordinateTransformation.psi));
            inverseTransformationMatrix = LinearAlgebra.Get4x4TransformationMatrixInverse(coordinateTransformation.xm, coordinateTransformation.ym, coordinateTransformation.zm, MathUtilities.DegToRad(coordinateTransformation.phi), MathUtilities.DegToRad(coordinateTransformation.theta), MathUtilities.DegToRad(coordinateTransformation.psi));
        }

        public double[,] GetTransformationMatrix() { return transformationMatrix; }

        public (double x, double y, double z) GetCoordinateInFEMSystem(int extNodeNumber)
        {
            if (extToIntNodes.TryGetValue(extNodeNumber, out int intNodeNumber))
            {
                if (nodesCoordinatesOnIntNode.TryGetValue(intNodeNumber, out var coordinates))
                {
                    // Stored coordinates are already in the model's own frame.
                    return coordinates;
                }
                // Reached when the node exists but has no stored coordinates, such as a node
                // dropped by the beam filter.
                throw new Exception("Could not find node coordinates for node with internal id " + intNodeNumber);
            }
            throw new Exception("Could not find node with external id " + extNodeNumber);
        }

        public (double x, double y, double z) GetCoordinateInFEMSystem(double x, double y, double z)
        {
            Span<double> input = stackalloc double[4];
            Span<double> output = stackalloc double[4];
            input[0] = x;
            input[1] = y;
            input[2] = z;
            // Setting w = 1 makes the translation part of the 4x4 matrix apply.
            input[3] = 1;
            LinearAlgebra.MatVecNxM(inverseTransformationMatrix, input, output, 4, 4);
            return (output[0], output[1], output[2]);
        }

        public int GetNodeNumberInternal(double x, double y, double z)
        {
            double smallestDistance = double.MaxValue;
            int nodeNumberWithSmallestDistance = -1;
            // Linear scan: each call moves every stored node into the global frame, so the cost
            // grows with the node count.
            foreach (var kvp in nodesCoordinatesOnIntNode)
            {
                var coordinateKVP = GetCoordinateInGlobalSystem(kvp.Value.x, kvp.Value.y, kvp.Value.z);
                // Squared distance ranks the same as true distance, e.g. node (1,0,0) against
                // query (0,0,0) gives 1. The strict < keeps the first of equally near nodes.
                var dist = Math.Pow(coordinateKVP.x - x, 2) + Math.Pow(coordinateKVP.y - y, 2) + Math.Pow(coordinateKVP.z - z, 2);
                if (dist < smallestDistance)
                {
                    smallestDistance = dist;
                    nodeNumberWithSmallestDistance = kvp.Key;
                }
            }

            // Still -1 when the table is empty or no distance ever fell below MaxValue, e.g. with
            // NaN input.
            if (nodeNumberWithSmallestDistance == -1)
            {
                throw new Exception("Could not find node with coordinates (" + x + ", " + y + ", " + z + ")");
            }
            return nodeNumberWithSmallestDistance;
        }

        public List<int> GetNodeNumbersInternal(IEnumerable<double[]> coordinates)
        {
            var nodeNumbers = new List<int>();
            foreach (var coordinatePair in coordinates)
            {
                // Each array needs at least three entries; results keep input order, and any point
                // that throws stops the whole call.
                nodeNumbers.Add(GetNodeNumberInternal(coordinatePair[0], coordinatePair[1], coordinatePair[2]));
            }
            return nodeNumbers;
        }

        public IEnumerable<int> GetExtIds(IEnumerable<int> intNodeNumbers)
        {
            // Lazy: a missing key raises KeyNotFoundException only when the result is enumerated.
            return intNodeNumbers.Select(node => intToExtNodes[node]);
        }

        (double x, double y, double z) GetCoordinateInGlobalSystem(double x, double y, double z)
        {
            // Same steps as GetCoordinateInFEMSystem(x, y, z), but with the forward matrix.
            Span<double> input = stackalloc double[4];
            Span<double> output = stackalloc double[4];
            input[0] = x;
            input[1] = y;
            input[2] = z;
            input[3] = 1;
            LinearAlgebra.MatVecNxM(transformationMatrix, input, output, 4, 4);
            return (output[0], output[1], output[2]);
        }
    }
}
