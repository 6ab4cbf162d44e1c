/*
 * Computes stresses for a triangular element by passing its local node coordinates, material
 * values and displacements to the native routine EllibCpp.ftrs32Hub, then selecting, averaging or
 * interpolating the returned values at the requested result points. The constructor caches the x
 * and y coordinates of the three nodes and an eight-point result order. Each
 * ComputeTheFiniteElementStresses overload first writes material values into a per-thread
 * Material. It then wraps the inputs and a 24-value output buffer, calls the native routine, and
 * maps the output in one of three ways: along a path between two element lines, along a single
 * line, or at whole-element result points. Every mapping helper reads the output as blocks of
 * three values per result point, in the order of _points. Node index pairs (0,1), (2,3) and (4,5)
 * address those blocks. A separate path converts result points to global coordinates and lays them
 * out as a labelled list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using MELVENIX.Sesam.Sif.Ellib.Cpp;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using Point = MELVENIX.Sesam.SifApi.Core.Point;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Instance state is limited to the cached node coordinates, the result point order and the
    /// per-thread Material. The static helpers work only on their arguments.
    /// </summary>
    public class Ftrs : SesamCoreElementTria
    {
        /// <summary>
        /// Local y coordinates of nodes one to three, set in the constructor beside _x and passed
        /// unchanged to every native stress call.
        /// </summary>
        private readonly double[] _y;
        private readonly double[] _x;
        /// <summary>
        /// Eight result points in the order the native output blocks are read. Positions 0–1, 2–3,
        /// 4–5 and 6–7 hold standard entries 0 and 4, 1 and 5, 3 and 7, and 2 and 6. UnitDomainA
        /// returns this list as is with the raw output, while SesamA walks it alongside the output.
        /// </summary>
        private readonly List<Point> _points;

        /// <summary>
        /// ThreadLocal gives each thread its own Material. Concurrent stress calls on the same
        /// element therefore write Poisson's ratio and Young's modulus into separate objects, not
        /// one shared instance.
        /// </summary>
        private readonly ThreadLocal<Material> _material =
            new ThreadLocal<Material>(() => new Material());

        public Ftrs(SesamFiniteElementType elementType,
            List<Point> nodeCoordinates,
            List<double> nodeThicknesses, SesamCoreContext sesamCoreContext)
            : base(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext)
        {
            // Only the first three local node coordinates are read, so the base class must supply
            // at least three.
            var localNodes = GetLocalNodeCoordinates();
            _x = new[] {localNodes[0].X, localNodes[1].X, localNodes[2].X};
            _y = new[] {localNodes[0].Y, localNodes[1].Y, localNodes[2].Y};

            _points = GetTheFtrsResultPointOrder(SesamCoreContext);
        }

        public Ftrs(SesamFiniteElementType elementType, List<double> nodeThicknesses,
            SesamCoreContext sesamCoreContext)
            : base(elementType, nodeThicknesses, sesamCoreContext)
        {
            throw new System.Exception("Not implemented");
        }

        /// <summary>
        /// Stresses along a path that starts on lineA and ends on lineB. Each line is taken whole
        /// or cut according to its line code, and the 24 native output values are reduced by the
        /// public GetSigmaArrayTria.
        /// </summary>
        public override IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material,
            List<Point> points, ElementLine lineA,
            ElementLine lineB, ElementLineCode lineCodeA, ElementLineCode lineCodeB, ElementSide side,
            ElementLineStressOption stressOption, double[] localDisplacements)
        {
            // Poisson's ratio is T[1]/T[0]. For example, T[0]=200 and T[1]=60 give 0.3. A T[0] of
            // zero gives a non-finite double here, not an exception.
            _material.Value.PoissonRatio = material.T[1] / material.T[0];
            // Uses the ratio set on the line above, so the two assignments must stay in this
            // order. With the example values, 200·(1−0.09) gives 182.
            _material.Value.YoungsModulus = material.T[0] * (1 - _material.Value.PoissonRatio * _material.Value.PoissonRatio);

            // A zero-filled array; the same instance is passed for both pressure arguments. This
            // overload sizes it 4, the other two size it 3.
            var pressure = new double[4];
            // Both wrappers are disposed when their using blocks end, including when the context
            // check below throws.
            using (var ftrs = new PinnedStressInputDataShellElements(ElementNumber, _material.Value, _x, _y,
                pressure,
                pressure, NodeThicknesses, localDisplacements))
            {
                // Room for 24 values, read later as eight result points of three values each, in
                // _points order.
                using (var outdata = new PinnedStressOutputData(24))
                {
                    // Any context other than SesamA is rejected before the native routine runs.
                    if (SesamCoreContext != SesamCoreContext.SesamA)
                        throw new ApplicationException(
                            "Ftrs.ComputeTheFiniteElementStresses -- Unknown SesamCoreContext = " + SesamCoreContext);
                    
                    // The output buffer is read through GetSigmaArray only after this call
                    // returns.
                    EllibCpp.ftrs32Hub(ftrs.GetData(), outdata.GetData());

                    // Reduces the 24 values to start, mid and end stresses of the path; the point
                    // count and line code rules are in GetSigmaArrayTria.
                    var sigma = GetSigmaArrayTria(points, lineA, lineB, lineCodeA, lineCodeB, side, outdata.GetSigmaArray());
                    
                    return EllibElementResultFactory.Create(points, StressComponentSpecification(), sigma);
                }
            }
        }

        /// <summary>
        /// Stresses on one element line: either its midpoint alone, or its end points and midpoint,
        /// for the given side.
        /// </summary>
        public override IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material,
            List<Point> points, ElementLine line,
            ElementSide side, ElementLineStressOption stressOption, double[] localDisplacements)
        {
            // Only these two options pass, and the private GetSigmaArrayTria checks them again.
            if (stressOption != ElementLineStressOption.MidPoint &&
                stressOption != ElementLineStressOption.EndPointsAndMidPoint)
            {
                throw new ApplicationException(
                    "Ftrs.ComputeTheFiniteElementStresses -- Unknown stress point option.");
            }

            // Because && binds tighter than ||, only two combinations pass: 2 or 6 points with
            // PositiveSide, or 1 or 3 points with BothSides. For example, 3 points with
            // PositiveSide fails the outer test, then fails the inner test on side, and throws.
            if (points.Count != 2 && points.Count != 6 || side != ElementSide.PositiveSide)
            {
                if (points.Count != 1 && points.Count != 3 || side != ElementSide.BothSides)
                {
                    throw new ApplicationException(
                        "Ftrs.ComputeTheFiniteElementStresses -- Unknown result point and side definition.");
                }
            }

            // Lines other than one to three are rejected here, before any native work.
            if (line != ElementLine.LineOne && line != ElementLine.LineTwo && line != ElementLine.LineThree)
            {
                throw new ApplicationException(
                    "Fs.ComputeTheFiniteElementStresses -- Unknown line definition.");
            }
            
            // Same derivation as the line-pair overload: ratio first, then the modulus that
            // depends on it.
            _material.Value.PoissonRatio = material.T[1] / material.T[0];
            _material.Value.YoungsModulus = material.T[0] * (1 - _material.Value.PoissonRatio * _material.Value.PoissonRatio);

            var pressure = new double[3];
            using (var ftrs = new PinnedStressInputDataShellElements(ElementNumber, _material.Value, _x, _y,
                pressure,
                pressure, NodeThicknesses, localDisplacements))
            {
                using (var outdata = new PinnedStressOutputData(24))
                {
                    // Only SesamA is accepted, checked before the native routine runs.
                    if (SesamCoreContext != SesamCoreContext.SesamA)
                        throw new ApplicationException(
                            "Ftrs.ComputeTheFiniteElementStresses -- Unknown SesamCoreContext = " + SesamCoreContext);
                    
                    EllibCpp.ftrs32Hub(ftrs.GetData(), outdata.GetData());

                    // The stresses come from the line's node result blocks. The caller's points
                    // only had their count checked above.
                    var sigma = GetSigmaArrayTria(line, side, stressOption, outdata.GetSigmaArray());

                    return EllibElementResultFactory.Create(points, StressComponentSpecification(), sigma);
                }
            }
        }

        /// <summary>
        /// Whole-element stresses. UnitDomainA returns all eight native points, while SesamA
        /// regroups them to match the caller's point count.
        /// </summary>
        public override IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material,
            List<Point> points, double[] localDisplacements,
            bool convertToAreaCoordinates = true)
        {
            _material.Value.PoissonRatio = material.T[1] / material.T[0];
            _material.Value.YoungsModulus = material.T[0] * (1 - _material.Value.PoissonRatio * _material.Value.PoissonRatio);

            var pressure = new double[3];
            using (var ftrs = new PinnedStressInputDataShellElements(ElementNumber, _material.Value, _x, _y, pressure,
                pressure, NodeThicknesses, localDisplacements))
            {
                using (var outdata = new PinnedStressOutputData(24))
                {
                    // Unlike the other overloads, the native routine runs before the context is
                    // checked, so an unknown context throws only after the computation.
                    EllibCpp.ftrs32Hub(ftrs.GetData(), outdata.GetData());

                    switch (SesamCoreContext)
                    {
                        case SesamCoreContext.UnitDomainA:
                            // The raw 24 values are paired with _points; the caller's points list
                            // is not used in this branch.
                            return EllibElementResultFactory.Create(_points, StressComponentSpecification(),
                                outdata.GetSigmaArray());

                        case SesamCoreContext.SesamA:
                            // Only points.Count chooses the layout. Values are placed by the Ids
                            // of _points, not by the caller's coordinates.
                            var sigma = GetSigmaArrayTria(points, _points, outdata.GetSigmaArray());
                            return EllibElementResultFactory.Create(points, StressComponentSpecification(), sigma);
                        
                        // Contexts other than UnitDomainA and SesamA land here.
                        default:
                            throw new ApplicationException(
                                "Ftrs.ComputeTheFiniteElementStresses -- Unknown SesamCoreContext = " + SesamCoreContext);
                    }
                }
            }
        }

        /// <summary>
        /// For three points, the two line codes choose one of four path builders, with points[0]
        /// and points[2] as the path ends. For one point, the result is the stress at the node
        /// block chosen by lineA and lineCodeA. Any other count throws.
        /// </summary>
        public static double[] GetSigmaArrayTria(List<Point> points, ElementLine lineA,
            ElementLine lineB, ElementLineCode lineCodeA,
            ElementLineCode lineCodeB, ElementSide side, double[] sigma)
        {
            if (points.Count == 3)
            {
                // Both lines whole: the path runs along one element line from node to node.
                if (lineCodeA == ElementLineCode.NotDissected && lineCodeB == ElementLineCode.NotDissected)
                {
                    return GetSigmaArrayParallelTria(points, lineA, lineB, side, sigma);
                }

                // The path starts at a node on lineA and ends where it cuts lineB, so lineB must
                // carry a DissectLine code.
                if (lineCodeA == ElementLineCode.DissectNodeOne ||
                    lineCodeA == ElementLineCode.DissectNodeTwo)
                {
                    if (lineCodeB == ElementLineCode.DissectLineOne ||
                        lineCodeB == ElementLineCode.DissectLineTwo)
                    {
                        return GetSigmaArrayNodeDissectedTria(points, lineA, lineB, lineCodeA, side, sigma);
                    }
                }

                // Mirror of the case above: it starts on a cut of lineA and ends at a node chosen
                // by lineB's code.
                if (lineCodeA == ElementLineCode.DissectLineOne ||
                    lineCodeA == ElementLineCode.DissectLineTwo)
                {
                    if (lineCodeB == ElementLineCode.DissectNodeOne ||
                        lineCodeB == ElementLineCode.DissectNodeTwo)
                    {
                        return GetSigmaArrayDissectedNodeTria(points, lineA, lineB, lineCodeB, side, sigma);
                    }
                }

                // Both ends lie on cut lines, so both end stresses are interpolated.
                if (lineCodeA == ElementLineCode.DissectLineOne ||
                    lineCodeA == ElementLineCode.DissectLineTwo)
                {
                    if (lineCodeB == ElementLineCode.DissectLineOne ||
                        lineCodeB == ElementLineCode.DissectLineTwo)
                    {
                        return GetSigmaArrayDissectedDissectedTria(points, lineA, lineB, side, sigma);
                    }
                }

                // Every other pairing throws, for example NotDissected with any dissect code, or
                // node codes on both lines.
                throw new NotImplementedException(
                    "Ftrs.GetSigmaArrayTria -- Not implemented line code combination, line code A = " +
                    lineCodeA + ", line code B = " + lineCodeB);
            }

            if (points.Count == 1)
            {
                // Only lineA and lineCodeA choose the node.
                return GetSigmaArrayPoint(GetLineNodeResultPoints(lineA, lineCodeA), side, sigma, 3);
            }

            throw new ApplicationException(
                "Ftrs.GetSigmaArrayTria -- Illegal number of unit result points, Count = " +
                points.Count.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The path runs along a single element line, so lineB must equal lineA. Its direction
        /// follows where points[0] lies.
        /// </summary>
        private static double[] GetSigmaArrayParallelTria(List<Point> points, ElementLine lineA,
            ElementLine lineB, ElementSide side, double[] sigma)
        {
            ElementNode nodeA, nodeB;
            switch (lineA)
            {
                case ElementLine.LineOne:
                    // The first point's Y decides the direction. For example, (0.5, 0.2) runs from
                    // node One to Two, and (0.5, 0) runs from Two to One.
                    if (points[0].Y > 0)
                    {
                        nodeA = ElementNode.One;
                        nodeB = ElementNode.Two;
                    }
                    else
                    {
                        nodeA = ElementNode.Two;
                        nodeB = ElementNode.One;
                    }

                    // The lineB check runs after the nodes are chosen but before any stress work.
                    if (lineB != ElementLine.LineOne)
                    {
                        throw new ApplicationException(
                            "Ftrs.GetSigmaArrayParallelTria -- Illegal element line, Line B 1 = " + lineB);
                    }

                    break;

                case ElementLine.LineTwo:
                    // For example, (0.2, 0.3) gives 0.5 and runs from Two to Three, while (0.5,
                    // 0.5) gives 0 and runs from Three to Two.
                    if (1 - points[0].X - points[0].Y > 0)
                    {
                        nodeA = ElementNode.Two;
                        nodeB = ElementNode.Three;
                    }
                    else
                    {
                        nodeA = ElementNode.Three;
                        nodeB = ElementNode.Two;
                    }

                    if (lineB != ElementLine.LineTwo)
                    {
                        throw new ApplicationException(
                            "Ftrs.GetSigmaArrayParallelTria -- Illegal element line, Line B 2 = " + lineB);
                    }

                    break;

                case ElementLine.LineThree:
                    // A positive X runs from Three to One; X equal to zero runs from One to Three.
                    if (points[0].X > 0)
                    {
                        nodeA = ElementNode.Three;
                        nodeB = ElementNode.One;
                    }
                    else
                    {
                        nodeA = ElementNode.One;
                        nodeB = ElementNode.Three;
                    }

                    if (lineB != ElementLine.LineThree)
                    {
                        throw new ApplicationException(
                            "Ftrs.GetSigmaArrayParallelTria -- Illegal element line, Line B 3 = " + lineB);
                    }

                    break;

                default:
                    throw new ApplicationException(
                        "Ftrs.GetSigmaArrayParallelTria -- Illegal element line, Line A = " + lineA);
            }

            // Each node's stresses come from its pair of result blocks, as given by the node
            // overload of GetLineNodeResultPoints.
            var sigmaA = GetSigmaArrayPoint(GetLineNodeResultPoints(nodeA), side, sigma, 3);
            var sigmaB = GetSigmaArrayPoint(GetLineNodeResultPoints(nodeB), side, sigma, 3);

            // The midpoint stresses are derived from the two end values only.
            var sigmaC = GetStressesAtMidPoint(sigmaA, sigmaB, side);

            // The values are passed in start, mid, end order.
            return FinalStresses(sigmaA, sigmaC, sigmaB);
        }

        /// <summary>
        /// The start stress is taken at the node picked by lineA and lineCodeA. The end stress is
        /// interpolated along lineB at points[2].
        /// </summary>
        public static double[] GetSigmaArrayNodeDissectedTria(List<Point> points, ElementLine lineA,
            ElementLine lineB, ElementLineCode lineCodeA, ElementSide side, double[] sigma)
        {
            var sigmaA = GetSigmaArrayPoint(GetLineNodeResultPoints(lineA, lineCodeA), side, sigma, 3);
            // Takes lineB's two end-node stresses, then interpolates between them at the position
            // of points[2] on that line.
            var sigmaB = GetStressesAtPointOnLine(points[2], GetSigmaArrayEndPoints(GetLineResultPoints(lineB), side, sigma, 3), lineB, side);

            var sigmaC = GetStressesAtMidPoint(sigmaA, sigmaB, side);

            return FinalStresses(sigmaA, sigmaC, sigmaB);
        }

        /// <summary>
        /// The start stress is interpolated along lineA at points[0]. The end stress is taken at
        /// the node picked by lineB and lineCodeB.
        /// </summary>
        public static double[] GetSigmaArrayDissectedNodeTria(List<Point> points, ElementLine lineA,
            ElementLine lineB, ElementLineCode lineCodeB, ElementSide side, double[] sigma)
        {
            var sigmaA = GetStressesAtPointOnLine(points[0], GetSigmaArrayEndPoints(GetLineResultPoints(lineA), side, sigma, 3), lineA, side);
            var sigmaB = GetSigmaArrayPoint(GetLineNodeResultPoints(lineB, lineCodeB), side, sigma, 3);

            var sigmaC = GetStressesAtMidPoint(sigmaA, sigmaB, side);

            return FinalStresses(sigmaA, sigmaC, sigmaB);
        }

        /// <summary>
        /// Both end stresses are interpolated: points[0] along lineA and points[2] along lineB.
        /// </summary>
        public static double[] GetSigmaArrayDissectedDissectedTria(List<Point> points, ElementLine lineA,
            ElementLine lineB, ElementSide side, double[] sigma)
        {
            var sigmaA = GetStressesAtPointOnLine(points[0], GetSigmaArrayEndPoints(GetLineResultPoints(lineA), side, sigma, 3), lineA, side);
            var sigmaB = GetStressesAtPointOnLine(points[2], GetSigmaArrayEndPoints(GetLineResultPoints(lineB), side, sigma, 3), lineB, side);

            var sigmaC = GetStressesAtMidPoint(sigmaA, sigmaB, side);

            return FinalStresses(sigmaA, sigmaC, sigmaB);
        }

        /// <summary>
        /// Reduces the point to one line coordinate: LineOne uses 1−X−Y, LineTwo uses X and
        /// LineThree uses Y. For example, (0.25, 0.25) on LineOne gives 0.5, and (0.6, 0.1) on
        /// LineTwo gives 0.6.
        /// </summary>
        public static double[] GetStressesAtPointOnLine(Point point, double[] stressesAtLineEndPoints,
            ElementLine line, ElementSide side)
        {
            double eta;

            if (line == ElementLine.LineOne)
            {
                eta = 1d - point.X - point.Y;
            }
            else if (line == ElementLine.LineTwo)
            {
                eta = point.X;
            }
            else if (line == ElementLine.LineThree)
            {
                eta = point.Y;
            }
            else
            {
                throw new ApplicationException("Ftrs.GetStressesAtPointOnLine -- Illegal element line, Line = " +
                                               line);
            }

            return GetStressesAtLocalUnitDomainCoordinate(eta, stressesAtLineEndPoints, side,
                "Ftrs.GetStressesAtPointOnLine");
        }

        /// <summary>
        /// In node terms, DissectNodeOne picks node Two on LineOne, node Three on LineTwo and node
        /// One on LineThree. Every other code, including DissectNodeTwo and NotDissected, picks
        /// node Three, One and Two respectively.
        /// </summary>
        public static (int, int) GetLineNodeResultPoints(ElementLine line, ElementLineCode lineCode)
        {
            switch (line)
            {
                case ElementLine.LineOne:
                    if (lineCode == ElementLineCode.DissectNodeOne)
                    {
                        return (2, 3);
                    }
                    return (4, 5);

                case ElementLine.LineTwo:
                    if (lineCode == ElementLineCode.DissectNodeOne)
                    {
                        return (4, 5);
                    }
                    return (0, 1);

                case ElementLine.LineThree:
                    if (lineCode == ElementLineCode.DissectNodeOne)
                    {
                        return (0, 1);
                    }
                    return (2, 3);

                default:
                    throw new ApplicationException("Ftrs.Unknown line: " + line);
            }
        }

        /// <summary>
        /// Each node owns two consecutive result blocks in _points order.
        /// </summary>
        private static (int, int) GetLineNodeResultPoints(ElementNode node)
        {
            switch (node)
            {
                case ElementNode.One:
                    return (0, 1);

                case ElementNode.Two:
                    return (2, 3);

                case ElementNode.Three:
                    return (4, 5);

                default:
                    throw new ApplicationException("Ftrs.Unknown node: " + node);
            }
        }

        /// <summary>
        /// Dispatches on the stress option; any other option throws.
        /// </summary>
        private static double[] GetSigmaArrayTria(ElementLine line, ElementSide side,
            ElementLineStressOption stressOption, double[] sigma)
        {
            if (stressOption == ElementLineStressOption.MidPoint)
            {
                return GetSigmaArrayTriaMidPoint(line, side, sigma);
            }

            if (stressOption == ElementLineStressOption.EndPointsAndMidPoint)
            {
                return GetSigmaArrayTriaEndPointsAndMidPoint(line, side, sigma);
            }

            throw new ApplicationException(
                "Ftrs.ComputeTheFiniteElementStresses -- Unknown stress point option.");
        }

        /// <summary>
        /// Uses the line's start and end node blocks from GetLineResultPoints.
        /// </summary>
        private static double[] GetSigmaArrayTriaMidPoint(ElementLine line, ElementSide side, double[] sigma)
        {
            return GetSigmaArrayMidPoint(GetLineResultPoints(line), side, sigma, 3);
        }

        private static double[] GetSigmaArrayTriaEndPointsAndMidPoint(ElementLine line, ElementSide side, double[] sigma)
        {
            return GetSigmaArrayEndPointsAndMidPoint(GetLineResultPoints(line), side, sigma, 3);
        }
        
        /// <summary>
        /// The start node's pair comes first, then the end node's pair: One→Two, Two→Three and
        /// Three→One, so LineThree wraps back to (0, 1).
        /// </summary>
        public static (int, int, int, int) GetLineResultPoints(ElementLine line)
        {
            switch (line)
            {
                case ElementLine.LineOne:
                    return (0, 1, 2, 3);

                case ElementLine.LineTwo:
                    return (2, 3, 4, 5);

                case ElementLine.LineThree:
                    return (4, 5, 0, 1);

                default:
                    throw new ApplicationException("Ftrs.Unknown line: " + line);
            }
        }

        /// <summary>
        /// points.Count chooses the output layout, while sesamPoints gives the Id of each native
        /// block. Counts 3, 5, 7 and above 8 throw.
        /// </summary>
        private static double[] GetSigmaArrayTria(List<Point> points, List<Point> sesamPoints, double[] sigma)
        {
            if (points.Count == 8)
            {
                return GetSigmaArrayTria8(sesamPoints, sigma);
            }

            if (points.Count == 6)
            {
                return GetSigmaArrayTria6(sesamPoints, sigma);
            }

            if (points.Count == 4)
            {
                return GetSigmaArrayTria4(sesamPoints, sigma);
            }

            if (points.Count == 2)
            {
                return GetSigmaArrayTria2(sesamPoints, sigma);
            }

            if (points.Count == 1)
            {
                return GetSigmaArrayTria1(sesamPoints, sigma);
            }

            throw new ApplicationException(
                "Ftrs.GetSigmaArrayTria -- Illegal and not understood result point distribution, number of result points = " +
                points.Count.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Maps Ids 1–8 to consecutive three-value slots, so the output is in Id order whatever
        /// order _points has.
        /// </summary>
        private static double[] GetSigmaArrayTria8(List<Point> sesamPoints, double[] sigma)
        {
            var sortOrderList = new SortedDictionary<int, int>
            {
                {1, 0},
                {2, 3},
                {3, 6},
                {4, 9},
                {5, 12},
                {6, 15},
                {7, 18},
                {8, 21}
            };

            return FillSigmaArray(24, sesamPoints, sigma, sortOrderList);
        }

        private static double[] GetSigmaArrayTria6(List<Point> sesamPoints, double[] sigma)
        {
            // Ids 3 and 7 are left out, and the remaining six points are packed into 18 values.
            var sortOrderList = new SortedDictionary<int, int>
            {
                {1, 0},
                {2, 3},
                {4, 6},
                {5, 9},
                {6, 12},
                {8, 15}
            };

            return FillSigmaArray(18, sesamPoints, sigma, sortOrderList);
        }

        private static double[] GetSigmaArrayTria4(List<Point> sesamPoints, double[] sigma)
        {
            // Averages slot k with slot k+4 of the Id-ordered layout: Id 1 with 5, 2 with 6, 3
            // with 7 and 4 with 8. For example, the first value is (s[0]+s[12])/2.
            var stresses = GetSigmaArrayTria8(sesamPoints, sigma);

            return new[]
            {
                (stresses[0] + stresses[12]) / 2d, (stresses[1] + stresses[13]) / 2d,
                (stresses[2] + stresses[14]) / 2d, (stresses[3] + stresses[15]) / 2d,
                (stresses[4] + stresses[16]) / 2d, (stresses[5] + stresses[17]) / 2d,
                (stresses[6] + stresses[18]) / 2d, (stresses[7] + stresses[19]) / 2d,
                (stresses[8] + stresses[20]) / 2d, (stresses[9] + stresses[21]) / 2d,
                (stresses[10] + stresses[22]) / 2d, (stresses[11] + stresses[23]) / 2d
            };
        }

        private static double[] GetSigmaArrayTria2(List<Point> sesamPoints, double[] sigma)
        {
            // Keeps only Ids 3 and 7, in that order.
            var sortOrderList = new SortedDictionary<int, int>
            {
                {3, 0},
                {7, 3}
            };

            return FillSigmaArray(6, sesamPoints, sigma, sortOrderList);
        }

        private static double[] GetSigmaArrayTria1(List<Point> sesamPoints, double[] sigma)
        {
            // Takes the component-wise mean of the Id 3 and Id 7 blocks. For example, first
            // components of 10 and 20 give 15.
            var stresses = GetSigmaArrayTria2(sesamPoints, sigma);

            return new[] {(stresses[0] + stresses[3]) / 2d, (stresses[1] + stresses[4]) / 2d, (stresses[2] + stresses[5]) / 2d};
        }

        /// <summary>
        /// Walks sigma three values at a time in sesamPoints order and copies each block to the
        /// offset mapped from its point's Id. For example, with the Tria8 map, a second point with
        /// Id 5 sends sigma[3..5] to sigmaArray[12..14]. Slots whose Id never appears stay zero,
        /// and a repeated Id keeps its last block. sigma must hold three values per point.
        /// </summary>
        private static double[] FillSigmaArray(int size, List<Point> sesamPoints, double[] sigma,
            SortedDictionary<int, int> sortOrder)
        {
            var sigmaArray = new double[size];

            var j = 0;
            foreach (var point in sesamPoints)
            {
                if (sortOrder.TryGetValue(point.Id, out var i))
                {
                    sigmaArray[i] = sigma[j];
                    sigmaArray[i + 1] = sigma[j + 1];
                    sigmaArray[i + 2] = sigma[j + 2];
                }

                // j advances for skipped points too, which keeps sigma aligned with sesamPoints.
                j += 3;
            }

            return sigmaArray;
        }

        /// <summary>
        /// Converts each point from xi-eta to area coordinates, maps the points to global
        /// coordinates, and builds the labelled list. At least eight points are needed.
        /// </summary>
        public override List<double> TheRegularIjkPlanesInGlobalCoordinates(List<Point> pointsCartesian)
        {
            var pointsLocal = new List<Point>();
            foreach (var point in pointsCartesian)
            {
                // Conversion keeps the input order, which fixes the labels assigned later.
                pointsLocal.Add(CoreDefinitions.ConvertXiEtaToAreaUnitCoordinatesSesam(point));
            }
            
            return SetUpTheRegularIjkPlanes(ComputeResultPointGlobalCoordinates(pointsLocal));
        }


        /// <summary>
        /// The standard list must hold at least eight entries, or the indexing below throws.
        /// </summary>
        private static List<Point> GetTheFtrsResultPointOrder(SesamCoreContext sesamCoreContext)
        {
            var resultPoints =
                Rdielcor.GetTheStandardUnitDomainResultPointCoordinatesOfSesamA(SesamFiniteElementType.FTRS, sesamCoreContext);

            // Pairs standard entry k with entry k+4 in consecutive positions, matching the node
            // pairs (0,1), (2,3) and (4,5) and the Tria4 averaging.
            return new List<Point> {resultPoints[0], resultPoints[4], resultPoints[1], resultPoints[5], resultPoints[3], resultPoints[7], resultPoints[2], resultPoints[6]};
        }

        /// <summary>
        /// Writes, for each of the first eight points, the label 1–8, then X, Y and Z, then -1. An
        /// extra -1 follows points 3 and 7, giving 42 values. Entries past index 7 are ignored, and
        /// fewer than eight throw.
        /// </summary>
        private static List<double> SetUpTheRegularIjkPlanes(List<Point> theTransformedResultPointCoordinates)
        {
            return new List<double>
            {
                1, theTransformedResultPointCoordinates[0].X, theTransformedResultPointCoordinates[0].Y,
                theTransformedResultPointCoordinates[0].Z, -1, 2, theTransformedResultPointCoordinates[1].X, theTransformedResultPointCoordinates[1].Y, theTransformedResultPointCoordinates[1].Z, -1, 3,
                theTransformedResultPointCoordinates[2].X, theTransformedResultPointCoordinates[2].Y, theTransformedResultPointCoordinates[2].Z, -1, -1, 4,
                theTransformedResultPointCoordinates[3].X,
                theTransformedResultPointCoordinates[3].Y, theTransformedResultPointCoordinates[3].Z, -1, 5,
                theTransformedResultPointCoordinates[4].X,
                theTransformedResultPointCoordinates[4].Y, theTransformedResultPointCoordinates[4].Z, -1, 6,
                theTransformedResultPointCoordinates[5].X,
                theTransformedResultPointCoordinates[5].Y, theTransformedResultPointCoordinates[5].Z, -1, 7,
                theTransformedResultPointCoordinates[6].X,
                theTransformedResultPointCoordinates[6].Y, theTransformedResultPointCoordinates[6].Z, -1, -1, 8,
                theTransformedResultPointCoordinates[7].X,
                theTransformedResultPointCoordinates[7].Y, theTransformedResultPointCoordinates[7].Z, -1
            };
        }
    }
}
