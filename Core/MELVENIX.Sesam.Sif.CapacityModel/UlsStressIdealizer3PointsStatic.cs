using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static MELVENIX.Sesam.Sif.CapacityModel.UlsThisModelEnums;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using static MELVENIX.Sesam.SifApi.DataTypes.ElementStressAndForceFactory;
using static MELVENIX.Sesam.SifApi.DataTypes.Gelmnt1;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Static class for idealizing stresses for plate-like ULS stress checks.
    /// </summary>
    public static class UlsStressIdealizer3PointsStatic
    {
        #region Public Methods

        /// <summary>
        /// Convert from stress result levels for one line to arrays of stresses for plate ULS check.
        /// </summary>
        /// <param name="onAxisNode">Node id for the on axis node.</param>
        /// <param name="sortedListOfElements">Sorted list of elements in sestra model.</param>
        /// <param name="listOfStressResultExtractionLine">List of stress result extraction lines.</param>
        /// <returns>Stress result extraction line per side.</returns>
        public static Dictionary<UlsAxisSide, List<UlsElementLineStresses>> GetStressLineStresses(
        int onAxisNode,
        SortedDictionary<int, ISesamCoreElement> sortedListOfElements,
        List<UlsStressResultExtractionLine> listOfStressResultExtractionLine)
        {
            // Keyed by axis side, so each extraction line must lie on a different side of the
            // axis.
            Dictionary<UlsAxisSide, List<UlsElementLineStresses>> sortedStressLines = new Dictionary<UlsAxisSide, List<UlsElementLineStresses>>();

            foreach(UlsStressResultExtractionLine ulsStressResultExtractionLine in listOfStressResultExtractionLine)
            {
                List<int> offAxisNodeIds = ulsStressResultExtractionLine.Line.OffAxisNodes;

                // Levels are walked outward from the on-axis node; each level spans from the
                // previous level's end node to the next off-axis node.
                int offAxisLevel = 0;
                int firstNode = onAxisNode;
                int lastNode = onAxisNode;
                UlsAxisSide axisSign = ulsStressResultExtractionLine.Line.XAxisSide;

                List<UlsElementLineStresses> stressesAlongThisLine = new List<UlsElementLineStresses>();
                foreach(UlsStressResultElementLevel elementLevel in ulsStressResultExtractionLine.ElementLevels)
                {
                    // Assumes the line has at least as many off-axis nodes as element levels;
                    // otherwise the indexer throws.
                    lastNode = offAxisNodeIds[offAxisLevel];
                    List<UlsElementLineStresses> allElementsInThisLevel = GetAllElementStressesInThisLevel3Points(sortedListOfElements, firstNode, lastNode, elementLevel);
                    // A single element already holds the level's stresses, so it is kept as is and
                    // its element list and node ends are not rebuilt.
                    if(allElementsInThisLevel.Count == 1)
                    {
                        stressesAlongThisLine.Add(allElementsInThisLevel[0]);
                    }
                    else
                    {
                        stressesAlongThisLine.Add(GetAveragedLevelStresses3Points(allElementsInThisLevel));
                    }

                    // The end node of this level becomes the start node of the next, chaining the
                    // levels into one continuous line.
                    firstNode = lastNode;
                    offAxisLevel++;
                }
                // A second line on the same side would overwrite the first, so it is treated as an
                // input error.
                if(sortedStressLines.ContainsKey(axisSign))
                {
                    throw new SesamCoreUlsCapacityModelException("UlsStressIdealizer3Points.GetStressLineStresses -- " +
                    $"Container for stress lines already contains axis side = {axisSign}");
                }
                sortedStressLines.Add(axisSign, stressesAlongThisLine);
            }
            return sortedStressLines;
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Idealize one plate line from a list of averaged result points along a naming line.
        /// </summary>
        /// <param name="elementsInThisLevel">All relevant elements in this level.</param>
        /// <returns>Idealized stress along this stress line.</returns>
        /// <exception cref="SesamCoreUlsCapacityModelException">When more complex than expected input is found.</exception>
        private static UlsElementLineStresses GetAveragedLevelStresses3Points(List<UlsElementLineStresses> elementsInThisLevel)
        {
            List<UlsElementLineAndType> ulsElementAndLines = GetUlsElementAndLine(elementsInThisLevel);
            // Sums are taken point by point over all elements in the level; dividing by the
            // element count below turns them into averages, e.g. two elements with 10 and 20 at a
            // point give 15.
            List<(List<double> stressReal, List<double> stressImag)> listOfSummedResultPointStresses =
            GetListOfSummedResultPointStresses(elementsInThisLevel);

            // Complex flag, components and node ends are taken from the first element, so all
            // elements in the level are assumed to share them.
            UlsElementLineStresses firstElementStresses = elementsInThisLevel.First();
            IElementStressAndForce firstStress = firstElementStresses.Stresses[0];
            bool isComplex = firstStress.Complex;
            RdstressCompRef[] stressComponents = firstStress.StressComponents;
            List<IElementStressAndForce> idealizedStresses = new List<IElementStressAndForce>();
            // Averaged points are renumbered from 1 and placed at local positions 0, 0.5, 1.0,
            // ..., i.e. 3 points span 0 to 1.
            int resultPoint = 1;
            double eleLineYPos = 0.0;
            double scaleFactor = 1.0 / elementsInThisLevel.Count;
            // Make averaged stresses
            foreach((List<double> stressReal, List<double> stressImag) in listOfSummedResultPointStresses)
            {
                Point point = new Point(resultPoint, eleLineYPos, 0, 0);
                if(isComplex)
                {
                    IElementStressAndForce stress = Create(point, true, stressComponents,
                    MatVecOps.ScaleVector(scaleFactor, stressReal), MatVecOps.ScaleVector(scaleFactor, stressImag));
                    idealizedStresses.Add(stress);
                }
                else
                {
                    // Real-only states pass the imaginary values through unscaled, since they are
                    // not accumulated in the sum.
                    IElementStressAndForce stress = Create(point, false, stressComponents,
                    MatVecOps.ScaleVector(scaleFactor, stressReal), stressImag.ToArray());
                    idealizedStresses.Add(stress);
                }
                resultPoint++;
                eleLineYPos += 0.5;
            }
            return new UlsElementLineStresses(firstElementStresses.NodeA, firstElementStresses.NodeB, idealizedStresses, ulsElementAndLines);
        }

        /// <summary>
        /// Gets the relevant ulsElementAndLines.
        /// </summary>
        /// <param name="elementsInThisLevel">Result elements in this level to extract element and line from.</param>
        private static List<UlsElementLineAndType> GetUlsElementAndLine(List<UlsElementLineStresses> elementsInThisLevel)
        {
            List<UlsElementLineAndType> ulsElementLines = new List<UlsElementLineAndType>();
            foreach(UlsElementLineStresses e in elementsInThisLevel)
            {
                ulsElementLines.AddRange(e.ElementLineAndTypes);
            }
            return ulsElementLines;
        }


        /// <summary>
        /// Agregate all result point stresses by adding stessses in result points.
        /// </summary>
        /// <param name="elementsInThisLevel">All relevant elements in this level.</param>
        /// <returns>List of summed result point stresses.</returns>
        /// <exception cref="SesamCoreUlsCapacityModelException">When number of points do not match.</exception>
        private static List<(List<double> stressReal, List<double> stressImag)> GetListOfSummedResultPointStresses(List<UlsElementLineStresses> elementsInThisLevel)
        {
            List<(List<double> stressReal, List<double> stressImag)> listOfSummedResultPointStresses = new List<(List<double> stressReal, List<double> stressImag)>();
            int numberOfResultPoints = 0;
            foreach(UlsElementLineStresses element in elementsInThisLevel)
            {
                // The first element fixes the point count at 3 or 6; every later element must
                // match it or the sum throws.
                if(element.Stresses.Count == 3)
                {
                    if(numberOfResultPoints == 0)
                    {
                        numberOfResultPoints = 3;
                        foreach(IElementStressAndForce stress in element.Stresses)
                        {
                            // The first element's arrays are copied into new lists so that adding
                            // later elements does not change the element's own stress data.
                            List<double> stressReal = new List<double>(stress.StressReal);
                            List<double> stressImag = new List<double>(stress.StressImag);
                            listOfSummedResultPointStresses.Add(new ValueTuple<List<double>, List<double>>(stressReal, stressImag));
                        }
                    }
                    else if(numberOfResultPoints == 3)
                    {
                        UpdateStresses(element, listOfSummedResultPointStresses);
                    }
                    else
                    {
                        throw new SesamCoreUlsCapacityModelException(
                        $"UlsStressIdealizer3Points.GetListOfSummedResultPointStresses -- Inconsistent number of stress result points along the line - " +
                        $"number of points = {element.Stresses.Count.ToString(CultureInfo.InvariantCulture)}, should have been 3");
                    }
                }
                else if(element.Stresses.Count == 6)
                {
                    if(numberOfResultPoints == 0)
                    {
                        numberOfResultPoints = 6;
                        foreach(IElementStressAndForce stress in element.Stresses)
                        {
                            List<double> stressReal = new List<double>(stress.StressReal);
                            List<double> stressImag = new List<double>(stress.StressImag);
                            listOfSummedResultPointStresses.Add(new ValueTuple<List<double>, List<double>>(stressReal, stressImag));
                        }
                    }
                    else if(numberOfResultPoints == 6)
                    {
                        UpdateStresses(element, listOfSummedResultPointStresses);
                    }
                    else
                    {
                        throw new SesamCoreUlsCapacityModelException(
                        $"UlsStressIdealizer3Points.GetListOfSummedResultPointStresses -- Inconsistent number of stress result points along the line - " +
                        $"number of points = {element.Stresses.Count.ToString(CultureInfo.InvariantCulture)}, should have been 6");
                    }
                }
                else
                {
                    throw new SesamCoreUlsCapacityModelException(
                        $"UlsStressIdealizer3Points.GetListOfSummedResultPointStresses -- Illegal number of stress result points along the line - " +
                        $"number of points = {element.Stresses.Count.ToString(CultureInfo.InvariantCulture)}");
                }
            }
            return listOfSummedResultPointStresses;
        }

        /// <summary>
        /// Update summed stresses list with the given element.
        /// </summary>
        /// <param name="element">Element to update the summed stress list with.</param>
        /// <param name="listOfResultPointStresses">List of result point stresses to update.</param>
        /// <exception cref="SesamCoreUlsCapacityModelException">When number of stress points in
        /// elements do not match.</exception>
        private static void UpdateStresses(UlsElementLineStresses element, List<(List<double> stressReal, List<double> stressImag)> listOfResultPointStresses)
        {
            int resultPoint = 0;
            foreach(IElementStressAndForce stress in element.Stresses)
            {
                // Points are matched by position, so each element must already be oriented in the
                // same direction along the line.
                List<double> summedStress = listOfResultPointStresses[resultPoint].stressReal;
                List<double> summedImagStress = listOfResultPointStresses[resultPoint].stressImag;
                double[] stressReal = stress.StressReal;
                double[] stressImag = stress.StressImag;
                if(stress.Complex)
                {
                    // Complex accumulation requires the imaginary array to be the same length as
                    // the running sum.
                    if(summedImagStress.Count == stressImag.Length)
                    {
                        // The loop bound comes from the summed list, so a shorter incoming real
                        // array would throw.
                        for(int i = 0; i < summedStress.Count; i++)
                        {
                            summedStress[i] += stressReal[i];
                            summedImagStress[i] += stressImag[i];
                        }
                    }
                    else
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsStressIdealizer3Points.GetAveragedLevelStresses3Points" +
                        $".{nameof(UpdateStresses)} -- Inconsistent imaginary stresses between result points -- aborts.");
                    }
                }
                else
                {
                    for(int i = 0; i < summedStress.Count; i++)
                    {
                        summedStress[i] += stressReal[i];
                    }
                }
                resultPoint++;
            }
        }

        /// <summary>
        /// Idealize one plate line as constant stresses per level based on stress result points from elements given a level.
        /// </summary>
        /// <param name="sortedListOfElements">Sorted list of elements in sestra model.</param>
        /// <param name="firstNode">Node id for first node in element line.</param>
        /// <param name="lastNode">Node id for last node in elment line.</param>
        /// <param name="elementLevel">Data structure with element line result points for this stress level.</param>
        /// <returns>Idealized stress along this stress line.</returns>
        private static List<UlsElementLineStresses> GetAllElementStressesInThisLevel3Points(SortedDictionary<int,
        ISesamCoreElement> sortedListOfElements, int firstNode, int lastNode, UlsStressResultElementLevel elementLevel)
        {
            List<UlsElementLineStresses> allElementsInThisLevel = new List<UlsElementLineStresses>();
            foreach(UlsStressResultElementLevelItem stressResultElementLineAndType in elementLevel.Elements)
            {
                int ulsElementId = stressResultElementLineAndType.Element.ElementId;
                ElementLine elementLine = stressResultElementLineAndType.Element.ElementLine;
                // Throws if the element id is missing from the model dictionary.
                ISesamCoreElement element = sortedListOfElements[ulsElementId];
                (int nodeA, int nodeO, int nodeB) internalZeroBasedNodeTriple = GetZeroBasedIndex(GetElementNodes(element.ElementType, elementLine, false)); // Include second order nodes in a 8 or 20 node element
                (int nodeA, int nodeO, int nodeB) internalNodeTriple =
                GetInternalNodeNumbers(internalZeroBasedNodeTriple, element.NodeNumbers);
                List<IElementStressAndForce> transformedStresses = stressResultElementLineAndType.TransformedStresses;
                // Only 3 or 6 result points per element line are supported; the same counts are
                // enforced when averaging and reversing.
                if(transformedStresses.Count == 3 || transformedStresses.Count == 6)
                {
                    // The thickness is the mean of the nodal thicknesses along the element line;
                    // it is stored with the element for later use.
                    double eleNodeThickness = GetAverageThicknessAlongElementLine(element.ElementType, internalZeroBasedNodeTriple, element.NodeThicknesses);
                    List<UlsElementLineAndType> ulsElementAndLines = new List<UlsElementLineAndType>
                    {
                        new UlsElementLineAndType(ulsElementId, elementLine, eleNodeThickness, element.ElementType)
                    };
                    // Stresses are stored in the level's firstNode to lastNode direction,
                    // reversing the element order when needed.
                    allElementsInThisLevel.Add(new UlsElementLineStresses(firstNode, lastNode,
                    GetStresses(firstNode, lastNode, internalNodeTriple, transformedStresses), ulsElementAndLines));
                }
                else
                {
                    throw new SesamCoreUlsCapacityModelException(
                        $"UlsStressIdealizer3Points.GetAllElementStressesInThisLevel3Points -- Illegal number of stress result points along the line - " +
                        $"number of points = {transformedStresses.Count.ToString(CultureInfo.InvariantCulture)}");
                }
            }
            return allElementsInThisLevel;
        }

        /// <summary>
        /// Averages the node thicknesses along the element line.
        /// </summary>
        /// <param name="elementType">Element type of the element whose element line should get the node thickness from.</param>
        /// <param name="internalZeroBasedNodeTriple">Internal node indices for the element nodes for which the
        /// node thickness should be retrieved.</param>
        /// <param name="nodeThicknesses">Node thickness array for the element.</param>
        /// <returns>Average node thickness along element line.</returns>
        private static double GetAverageThicknessAlongElementLine(SesamFiniteElementType elementType, (int nodeA, int nodeO,
        int nodeB) internalZeroBasedNodeTriple, double[] nodeThicknesses)
        {
            // First-order lines use only the A and O nodes, e.g. thicknesses 10 and 12 give 11;
            // second-order lines average all three nodes.
            if(IsElementFirstOrder(elementType))
            {
                return (nodeThicknesses[internalZeroBasedNodeTriple.nodeA]
                + nodeThicknesses[internalZeroBasedNodeTriple.nodeO]) / 2.0;
            }
            // Now we know that there are 3 nodes, two corner nodes and one mid side node for this element.
            return (nodeThicknesses[internalZeroBasedNodeTriple.nodeA] + nodeThicknesses[internalZeroBasedNodeTriple.nodeB]
             + nodeThicknesses[internalZeroBasedNodeTriple.nodeO]) / 3.0;
        }

        /// <summary>
        /// Gets the correct orientation of the given stresses.
        /// </summary>
        /// <param name="nodeA">Id of A node.</param>
        /// <param name="nodeB">Id of B node.</param>
        /// <param name="internalNodeNumbers">Internal node numbers of stress points for given element. Only the first
        /// and last will be used in this method.</param>
        /// <param name="stresses">Stresses to evaulate.</param>
        /// <returns>Reoriented stresses along stressline if necessary, otherwise returns param stresses.</returns>
        private static List<IElementStressAndForce> GetStresses(int nodeA, int nodeB, (int first, int middle,
        int last) internalNodeNumbers, List<IElementStressAndForce> stresses)
        {
            if(StressesMustBeReversed(nodeA, nodeB, internalNodeNumbers))
            {
                return ReverseStresses(stresses);
            }
            return stresses;
        }

        /// <summary>
        /// Helper method to reverse a given set of stress points.
        /// </summary>
        /// <param name="stresses">Stresses to reverse.</param>
        /// <returns>Reversed stress points.</returns>
        private static List<IElementStressAndForce> ReverseStresses(List<IElementStressAndForce> stresses)
        {
            // For 6 points the two groups of three are each reversed separately, keeping the group
            // order unchanged.
            if(stresses.Count == 3)
            {
                return new List<IElementStressAndForce>
                {
                    stresses[2],
                    stresses[1],
                    stresses[0]
                };

            }
            else if(stresses.Count == 6)
            {
                return new List<IElementStressAndForce>
                {
                    stresses[2],
                    stresses[1],
                    stresses[0],
                    stresses[5],
                    stresses[4],
                    stresses[3]
                };
            }
            else
            {
                throw new SesamCoreUlsCapacityModelException("UlsStressIdealizer.ReverseStresses -- Illegal number of " +
                $"stress result points along the line - number of points = {stresses.Count.ToString(CultureInfo.InvariantCulture)}");
            }
        }

        /// <summary>
        /// Checks if the given node number belongs to the given element.
        /// </summary>
        /// <param name="nodeA">Node id of A node to check whether it belongs to the element or not.</param>
        /// <param name="nodeB">Node id of B node to check whether it belongs to the element or not.</param>
        /// <param name="internalNodeNumbers">Node numbers internal to element where index 0 is A node, index 1
        /// is O node and index 2 is B node.</param>
        /// <returns>True if A node is in element, False if B node is is element.</returns>
        private static bool StressesMustBeReversed(int nodeA, int nodeB, (int nodeA, int nodeO, int nodeB)
        internalNodeNumbers)
        {
            // Check for second order element first
            if(internalNodeNumbers.nodeA > 0 && internalNodeNumbers.nodeO > 0 && internalNodeNumbers.nodeB > 0)
            {
                // A triple with all indices positive is treated as second order, so the line
                // direction is compared against its A and B end nodes.
                if(nodeA == internalNodeNumbers.nodeA && nodeB == internalNodeNumbers.nodeB)
                {
                    return false;
                }
                if(nodeA == internalNodeNumbers.nodeB && nodeB == internalNodeNumbers.nodeA)
                {
                    return true;
                }
            }

            //If second order node numbers was not used, we know it is the first order element,
            //so we check for first order element.
            if(internalNodeNumbers.nodeA > 0 && internalNodeNumbers.nodeO > 0 && internalNodeNumbers.nodeB == -1)
            {
                if(nodeA == internalNodeNumbers.nodeA && nodeB == internalNodeNumbers.nodeO)
                {
                    return false;
                }
                if(nodeA == internalNodeNumbers.nodeO && nodeB == internalNodeNumbers.nodeA)
                {
                    return true;
                }
            }

            // Reached when the level's end nodes do not match the element line in either
            // direction.
            throw new SesamCoreUlsCapacityModelException(
                $"UlsStressIdealizer.GetDirection -- Internal error that requires debug.");
        }

        /// <summary>
        /// Converts the given internal zero based node indices to internal element node indices.
        /// </summary>
        /// <param name="internalZeroBasedNodeTriple">Node index triple that should be converted to element node indices.</param>
        /// <param name="internalElementNodeNumbers">Element node indices for the given element.</param>
        /// <returns>Internal element node indices corresponding to the supplied zero based node indices.</returns>
        private static (int ia, int io, int ib) GetInternalNodeNumbers((int ia, int io, int ib)
        internalZeroBasedNodeTriple, int[] internalElementNodeNumbers)
        {
            int ia = internalZeroBasedNodeTriple.ia;
            int io = internalZeroBasedNodeTriple.io;
            int ib = internalZeroBasedNodeTriple.ib;
            // Negative indices mark an absent node and are passed through unchanged instead of
            // being used as array indices.
            if(ia >= 0)
            {
                ia = internalElementNodeNumbers[ia];
            }
            if(io >= 0)
            {
                io = internalElementNodeNumbers[io];
            }
            if(ib >= 0)
            {
                ib = internalElementNodeNumbers[ib];
            }
            return new ValueTuple<int, int, int>(ia, io, ib);
        }

        /// <summary>
        /// Converts the element node indices into zero based node indices.
        /// </summary>
        /// <param name="internalNodeTriple">Internal node indices to convert.</param>
        /// <returns>Internal, zero based node indices corresponding to the supplied node indices.</returns>
        private static ValueTuple<int, int, int> GetZeroBasedIndex((int na, int no, int nb) internalNodeTriple)
        {
            int na = internalNodeTriple.na;
            int no = internalNodeTriple.no;
            int nb = internalNodeTriple.nb;
            // Only positive indices are shifted to zero-based form, so markers of zero or below,
            // such as -1, are kept as they are.
            if(na > 0)
            {
                na--;
            }
            if(no > 0)
            {
                no--;
            }
            if(nb > 0)
            {
                nb--;
            }
            return new ValueTuple<int, int, int>(na, no, nb);
        }
        #endregion Private Methods
    }
}
