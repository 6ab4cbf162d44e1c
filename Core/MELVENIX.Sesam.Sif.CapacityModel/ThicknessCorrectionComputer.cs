/*
 * Computes fatigue thickness correction factors, one per result point, from plate thickness
 * evaluated at those points. Each constructor fills _resultPointThickness first, then sizes
 * ThicknessCorrectionFactors to match, and only then calls UpdateThicknessCorrectionFactors, which
 * writes the factors into that array. The single-thickness constructor yields one factor. The
 * obsolete constructor derives thicknesses from the stress adapter's area and side interpretation.
 * The S-N curve constructor merges the check point layers into middle-plane points and evaluates
 * the thickness there. Nodal thicknesses given as one value are expanded to one value per node
 * before a core element is built from them.
 */
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>Holds thickness, thickness reduction and result points for checks that requires reduced plate thickness</summary>
    public class ThicknessCorrectionComputer : IThicknessCorrectionComputer
    {
#nullable disable
        /// <summary>
        /// Thickness per result point, in the same order as ThicknessCorrectionFactors. It is not
        /// readonly because the obsolete constructor's interpretation helpers replace the whole
        /// list.
        /// </summary>
        private List<double> _resultPointThickness;
        /// <summary>
        /// Always holds one thickness per element node after NodalThicknesses has run; the core
        /// element used for thickness lookups is built from it.
        /// </summary>
        private readonly List<double> _consistentNodalThicknesses;
        private readonly bool _oneThicknessGiven;
        /// <summary>
        /// Passed on to SesamCoreElementFactory so the thickness interpolation element matches the
        /// chosen context.
        /// </summary>
        private readonly SesamCoreContext _sesamCoreContext;
#nullable enable

        /// <summary>Thickness and representation of result points are known, e.g - in shell mid plane</summary>
        /// <param name="thickness">Thickness correction will be performed for this thickness</param>
        /// <param name="thicknessCorrectionData">Thickness correction parameters</param>
        /// <param name="sesamCoreContext">Sesam core or related extensions</param>
        public ThicknessCorrectionComputer(double thickness, IThicknessCorrectionData thicknessCorrectionData, SesamCoreContext sesamCoreContext)
        {
            // Must be set before UpdateThicknessCorrectionFactors, because the correction factory
            // reads the single-entry thickness list and fills the one-slot array in place.
            _sesamCoreContext = sesamCoreContext;
            ThicknessCorrectionFactors = new double[1];
            _resultPointThickness = [thickness];
            UpdateThicknessCorrectionFactors(thicknessCorrectionData);

            // dummy setting
            MiddlePlaneResultPoints = new List<Point>();
            // Both middle-plane properties stay empty here, so callers of this constructor get the
            // single factor without any point geometry.
            ThicknessAtEachPointInTheMiddlePlane = [];
        }

        /// <summary>Interpretation of thickness correction and points of evaluation based on element type and output type</summary>
        /// <param name="elementType">Element type - element connectivity and shape etc</param>
        /// <param name="nodalThickness">Nodal thicknesses. One number, or nodal thickness</param>
        /// <param name="fatigueCheckPointElement">Where should result be checked, what mesh is applied, match nodal thicknesses with topology</param>
        /// <param name="thicknessCorrectionData">Thickness correction parameters</param>
        /// <param name="sesamCoreContext">Sesam core or related extensions</param>
        [Obsolete("This constructor and it's processing is too complicated and a simpler version has been developed - delete when the other ctor is tested.")]
        public ThicknessCorrectionComputer(SesamFiniteElementType elementType, List<double> nodalThickness, IFatigueCheckPointElement fatigueCheckPointElement, IThicknessCorrectionData thicknessCorrectionData, SesamCoreContext sesamCoreContext)
        {
            // The order matters: the nodal thicknesses must exist before InterpretResultPoints
            // builds a core element from them, and InterpretResultPoints must assign
            // _resultPointThickness before the factor array is sized from its count.
            _sesamCoreContext = sesamCoreContext;
            _oneThicknessGiven = nodalThickness.Count == 1;
            _consistentNodalThicknesses = NodalThicknesses(elementType, nodalThickness);
            InterpretResultPoints(elementType, fatigueCheckPointElement);
            ThicknessCorrectionFactors = new double[_resultPointThickness.Count];
            UpdateThicknessCorrectionFactors(thicknessCorrectionData);

            // dummy setting
            MiddlePlaneResultPoints = new List<Point>();
            ThicknessAtEachPointInTheMiddlePlane = [];
        }

        /// <summary>Interpretation of thickness correction and points of evaluation based on element type and output type</summary>
        /// <param name="elementType">Element type - element connectivity and shape etc</param>
        /// <param name="elementCheck">Which check on fatigue is to be applied</param>
        /// <param name="nodalThickness">Nodal thicknesses. One number, or nodal thickness</param>
        /// <param name="snCurveSpecification">Specifies the reference thickness, cut off thickness and thickness correction exponent</param>
        /// <param name="sesamCoreContext">Sesam core or related extensions</param>
        public ThicknessCorrectionComputer(SesamFiniteElementType elementType, SesamFatigueElementCheck elementCheck, List<double> nodalThickness, ISnCurveSpecification snCurveSpecification, SesamCoreContext sesamCoreContext = SesamCoreContext.SesamCore)
        {
            // Any other context is rejected before any state is set, so no partially built
            // instance escapes.
            if (sesamCoreContext != SesamCoreContext.SesamCore)
            {
                throw new ApplicationException("ThicknessCorrectionComputer: Only SesamCoreContext.SesamCore is supported. Context = " + sesamCoreContext.ToString());
            }

            _sesamCoreContext = sesamCoreContext;
            // Throws if the count is neither 1 nor the element's node count.
            _consistentNodalThicknesses = NodalThicknesses(elementType, nodalThickness);
            var sesamCoreElement = SesamCoreElementFactory.Create(elementType, _consistentNodalThicknesses, _sesamCoreContext);
            // Returns a pair of layer lists; both are merged into one set of in-plane points
            // below.
            var checkPoints = FatigueCheckPointElementCheckPoints.GetCheckPoints(elementType, elementCheck);
            MiddlePlaneResultPoints = GetMiddlePlaneResultPoints(checkPoints);
            _resultPointThickness = [];

            // Thicknesses are added in the same order as MiddlePlaneResultPoints, so index i of
            // the thickness list, of ThicknessAtEachPointInTheMiddlePlane and of
            // ThicknessCorrectionFactors all refer to the same point.
            foreach (var point in MiddlePlaneResultPoints)
            {
                double thickness = sesamCoreElement.ThicknessInAPoint(point);
                _resultPointThickness.Add(thickness);
            }

            ThicknessCorrectionFactors = new double[_resultPointThickness.Count];
            // ToArray makes a copy, so later replacement of the list does not change this
            // property.
            ThicknessAtEachPointInTheMiddlePlane = _resultPointThickness.ToArray();
            // Builds the same data as ThicknessCorrectionDataFactory.Create(snCurveSpecification),
            // taken from the reference thickness, cut-off thickness and exponent.
            var thicknessCorrectionData = ThicknessCorrectionDataFactory.Create(snCurveSpecification.TheReferenceThickness, snCurveSpecification.TheCutOffThickness, snCurveSpecification.TheThicknessCorrectionExponent);
            UpdateThicknessCorrectionFactors(thicknessCorrectionData);
        }

        /// <summary>Get thickness correction factors per result point (one can easily match and map them to the related finite element result points)</summary>
        /// <returns>Thickness correction factors</returns>
        public double[] ThicknessCorrectionFactors { get; }

        /// <summary>Thickness value in each point in the  middle plane of the element for which the thickness correction factors are computed</summary>
        public double[] ThicknessAtEachPointInTheMiddlePlane { get; }

        /// <summary>Get points of which the element thickness correction factors have been computed</summary>
        public List<Point> MiddlePlaneResultPoints { get; }

        /// <summary>Update the thickness correction factors</summary>
        /// <param name="thicknessCorrectionData">Provides reference thickness, cut off thickness, and thickness correction exponent</param>
        public void UpdateThicknessCorrectionFactors(IThicknessCorrectionData thicknessCorrectionData)
        {
            // The factor array is passed by reference and the property has no setter, so the
            // factory can only change the contents. A caller holding the array from
            // ThicknessCorrectionFactors therefore sees the new values after a later update.
            ThicknessCorrectionFactory.Create(thicknessCorrectionData).SetTheThicknessCorrectionFactors(ThicknessCorrectionFactors, _resultPointThickness);
        }

        /// <summary>Points of element thickness correction evaluation - one orientation - middle plane</summary>
        /// <param name="checkPoints">Layers of result points, first is the most top layer, and last is the most bottom layer of result points</param>
        /// <returns>Middle plane result points</returns>
        public static List<Point> GetMiddlePlaneResultPoints((List<IResultPointLayer>, List<IResultPointLayer>) checkPoints)
        {
            // A null list in either tuple item throws, with the tuple itself named as the
            // offending argument.
            var firstSet = checkPoints.Item1 ?? throw new ArgumentNullException(nameof(checkPoints));
            var secondSet = checkPoints.Item2 ?? throw new ArgumentNullException(nameof(checkPoints));
            // Points are keyed on exact (X, Y) values, so points from different layers at the same
            // in-plane location collapse into one point at z = 0. Coordinates differing by any
            // rounding amount stay separate.
            var dict = new Dictionary<(double, double), Point>();
            // Records every Id already given to a merged point, so the second set cannot reuse an
            // Id for a different location.
            var ids = new HashSet<int>();

            foreach (var layer in firstSet)
            {
                foreach (var point in layer.ResultPoints)
                {
                    var key = (point.X, point.Y);

                    // The first point seen at a location wins and keeps its Id; its Z is replaced
                    // by 0.0.
                    if (!dict.ContainsKey(key))
                    {
                        var newPoint = new Point(point.Id, point.X, point.Y, 0.0, Point.PointType.None);
                        dict.Add(key, newPoint);
                        ids.Add(point.Id);
                    }
                }
            }

            foreach (var layer in secondSet)
            {
                foreach (var point in layer.ResultPoints)
                {
                    var key = (point.X, point.Y);

                    if (!dict.ContainsKey(key))
                    {
                        // Example: if the first set holds Id 3 at (0.5, 0) and the second set
                        // holds Id 3 at (0.25, 0.25), this throws. A second-set Id 3 at (0.5, 0)
                        // is skipped without a check.
                        if (!ids.Add(point.Id))
                        {
                            throw new ApplicationException($"ThicknessCorrectionComputer.GetMiddlePlaneResultPoints -- Cannot merge result points at z=0 because result-point ID {point.Id} is used by different points.");
                        }

                        var newPoint = new Point(point.Id, point.X, point.Y, 0.0, Point.PointType.None);
                        dict.Add(key, newPoint);
                    }
                }
            }

            // Yields one point per distinct in-plane location.
            return dict.Values.ToList();
        }

        private void InterpretResultPoints(SesamFiniteElementType elementType, IFatigueCheckPointElement fatigueCheckPointElement)
        {
            var area = fatigueCheckPointElement.FiniteElementStressAdapter.ResultPointInterpretation.Area;

            // Face and OneBnd both use the explicit result points, Corner uses the element nodes,
            // and any other area throws.
            switch (area)
            {
                case Area.Face:
                case Area.OneBnd:
                    InterpretResultPointsPoints(elementType, fatigueCheckPointElement);
                    break;
                case Area.Corner:
                    InterpretResultPointsCorners(elementType, fatigueCheckPointElement);
                    break;
                default:
                    throw new ApplicationException("ThicknessCorrectionComputer.InterpretResultPoints -- Unknown area definition = " + area.ToString());
            }
        }

        private void InterpretResultPointsPoints(SesamFiniteElementType elementType, IFatigueCheckPointElement fatigueCheckPointElement)
        {
            var sesamCoreElement = SesamCoreElementFactory.Create(elementType, _consistentNodalThicknesses, _sesamCoreContext);
            var nodalPoints = CoreDefinitions.GetAllNodalPointUnitDomainCoordinatesInDefinedOrder(elementType);
            AddNodalPoints(sesamCoreElement, nodalPoints);
            // The mandatory points are added before the non-mandatory ones. Because both go into
            // an Id-keyed sorted map, the final order is by Id, not by set.
            var firstSet = fatigueCheckPointElement.FiniteElementStressAdapter.MandatoryResultPoints;
            var secondSet = fatigueCheckPointElement.FiniteElementStressAdapter.NonMandatoryResultPoints;

            // For the result plane only the first layer of each set is used. For the other sides
            // every layer contributes its points.
            if (fatigueCheckPointElement.FiniteElementStressAdapter.ResultPointInterpretation.Side == ElementSide.ResultPlane)
            {
                _resultPointThickness = ResultPointThicknessesMiddle(sesamCoreElement, firstSet, secondSet);
            }
            else
            {
                _resultPointThickness = ResultPointThicknesses(sesamCoreElement, firstSet, secondSet);
            }
        }

        private void InterpretResultPointsCorners(SesamFiniteElementType elementType, IFatigueCheckPointElement fatigueCheckPointElement)
        {
            var sesamCoreElement = SesamCoreElementFactory.Create(elementType, _consistentNodalThicknesses, _sesamCoreContext);
            var nodalPoints = CoreDefinitions.GetAllNodalPointUnitDomainCoordinatesInDefinedOrder(elementType);
            var res = AddNodalPoints(sesamCoreElement, nodalPoints);
            var side = fatigueCheckPointElement.FiniteElementStressAdapter.ResultPointInterpretation.Side;

            switch (side)
            {
                case ElementSide.Both:
                    // For both sides the nodal thicknesses are repeated as two blocks. With three
                    // nodes, [t1, t2, t3] becomes [t1, t2, t3, t1, t2, t3].
                    _resultPointThickness = new List<double>(2 * res.Count);
                    _resultPointThickness.AddRange(res);
                    _resultPointThickness.AddRange(res);
                    break;
                case ElementSide.Top:
                case ElementSide.ResultPlane:
                case ElementSide.Bottom:
                    // A single side gives one thickness per node, in the defined nodal order.
                    _resultPointThickness = new List<double>(res.Count);
                    _resultPointThickness.AddRange(res);
                    break;
                default:
                    throw new ApplicationException("ThicknessCorrectionComputer.InterpretResultPointsCorners -- Unknown side definition = " + side.ToString());
            }
        }

        private static List<double> ResultPointThicknesses(ISesamCoreElement sesamCoreElement, List<IResultPointLayer> firstSet, List<IResultPointLayer> secondSet)
        {
            // Sorting by point Id fixes the thickness order to ascending Id whatever the layer
            // order. SortedDictionary.Add throws if the same Id appears in two layers or in both
            // sets.
            var ordering = new SortedDictionary<int, double>();
            AddResultPoints(sesamCoreElement, firstSet, ordering);
            AddResultPoints(sesamCoreElement, secondSet, ordering);
            // Values come out in ascending key order, which is the order the factors are stored
            // in.
            return ordering.Select(kvp => kvp.Value).ToList();
        }

        private static List<double> ResultPointThicknessesMiddle(ISesamCoreElement sesamCoreElement, List<IResultPointLayer> firstSet, List<IResultPointLayer> secondSet)
        {
            var ordering = new SortedDictionary<int, double>();
            AddResultPointsMiddle(sesamCoreElement, firstSet, ordering);
            AddResultPointsMiddle(sesamCoreElement, secondSet, ordering);
            return ordering.Select(kvp => kvp.Value).ToList();
        }

        /// <summary>
        /// Evaluates the core element thickness at each unit-domain node and keeps the input order,
        /// giving one value per node.
        /// </summary>
        private static List<double> AddNodalPoints(ISesamCoreElement sesamCoreElement, List<Point> unitDomainNodes)
        {
            var thicknesses = new List<double>(unitDomainNodes.Count);

            foreach (var node in unitDomainNodes)
            {
                thicknesses.Add(sesamCoreElement.ThicknessInAPoint(node));
            }

            return thicknesses;
        }

        private static void AddResultPoints(ISesamCoreElement sesamCoreElement, List<IResultPointLayer> points, SortedDictionary<int, double> list)
        {
            foreach (var layer in points)
            {
                foreach (var point in layer.ResultPoints)
                {
                    list.Add(point.Id, sesamCoreElement.ThicknessInAPoint(point));
                }
            }
        }

        private static void AddResultPointsMiddle(ISesamCoreElement sesamCoreElement, List<IResultPointLayer> points, SortedDictionary<int, double> list)
        {
            // First() throws on an empty layer list. Only the top-most layer is read, since the
            // middle plane needs one point per location.
            var layer = points.First();

            foreach (var point in layer.ResultPoints)
            {
                list.Add(point.Id, sesamCoreElement.ThicknessInAPoint(point));
            }
        }

        private static List<double> NodalThicknesses(SesamFiniteElementType elementType, List<double> nodalThickness)
        {
            // The node count for the element type sets how many nodal thicknesses are expected.
            int numberOfNodes = Gelmnt1.GetNumberOfNodes((int)elementType);

            // An exact count is copied, so later changes to the caller's list do not reach this
            // instance.
            if (nodalThickness.Count == numberOfNodes)
            {
                return [.. nodalThickness];
            }
            else if (nodalThickness.Count == 1)
            {
                // A single value is replicated to every node. A six-node element given [0.02] gets
                // six entries of 0.02.
                var nodalThicknesses = new List<double>(numberOfNodes);

                for (int i = 0; i < numberOfNodes; i++)
                {
                    nodalThicknesses.Add(nodalThickness[0]);
                }

                return nodalThicknesses;
            }
            else
            {
                // Any other count throws, for example two values for a six-node element.
                throw new ApplicationException("ThicknessCorrectionComputer.NodalThicknesses -- Ambiguous number of nodal thicknesses = " + nodalThickness.Count.ToString(CultureInfo.InvariantCulture) + ", for element type = " + elementType.ToString());
            }
        }
    }
}
