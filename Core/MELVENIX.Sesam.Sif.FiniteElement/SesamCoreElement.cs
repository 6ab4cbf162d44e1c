/*
 * Models a single shell/plate finite element and maps points from its unit domain into global
 * space. The constructor picks basis functions for the element type, and keeps the nodal
 * coordinates and any nodal thicknesses. Nodal transformation matrices are built lazily from the
 * basis-function tangents and cached behind a flag. Result points off the mid plane (non-zero Z)
 * are placed by shifting each node along its cached normal by Z times half its thickness, then
 * interpolating. Most stress, force and property methods throw in this base class and return
 * results only through overrides. SesamCoreElementStatic adds frame building, local displacements
 * and local node coordinates from three reference nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Sif.FiniteElement.Helper;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// Coordinate-dependent methods throw ApplicationException when the instance was built without node
/// coordinates; the thickness and node-count members rely only on the element type and thicknesses.
/// </summary>
public class SesamCoreElement : ISesamCoreElement, ISesamCoreWarpControl
{
    #region fields

    /// <summary>
    /// Origin of the unit domain; ThicknessInTheCentroid evaluates the interpolated thickness at
    /// this point.
    /// </summary>
    private readonly Point _centroid = new (0, 0, 0);
    
    /// <summary>
    /// Created by BasisFunctionFactory from the element type; supplies node count, interpolation,
    /// tangent vectors and unit-to-global mapping for every geometric method below.
    /// </summary>
    protected IBasisFunctions BasisFunctions;

    /// <summary>
    /// True when the nodal coordinates are assigned.
    /// </summary>
    protected readonly bool AreNodalCoordinatesAssigned;

    /// <summary>
    /// Nodal local coordinates
    /// </summary>
    protected bool AreLocalNodalCoordinatesComputed;
    
    /// <summary>
    /// Set once NodalTransformationMatrices has filled NodalTransformationMatricesBackingField, so
    /// later calls reuse the cached list instead of rebuilding it.
    /// </summary>
    protected bool AreNodalTransformationMatricesComputed;
    protected bool AreResultPointTransformationMatricesComputed;
    
    /// <summary>
    /// The list of nodal transformation matrices
    /// </summary>
    protected List<TransformationMatrix> NodalTransformationMatricesBackingField;

    /// <summary>
    /// The list of result point transformation matrices
    /// </summary>
    protected List<TransformationMatrix> ResultPointTransformationMatricesBackingField;

    /// <summary>
    /// Node coordinate list in element's local coordinates
    /// </summary>
    protected List<Point> LocalNodeCoordinates;

    protected readonly CoreDefinitions.SesamCoreContext SesamCoreContext;
    
   /// <summary>
   /// One ThicknessFunction per nodal thickness, in node order; left null when no thicknesses were
   /// given.
   /// </summary>
   private readonly List<ThicknessFunction> _thicknessFunctionAtNodes;

#endregion

#region constructors
    /// <summary>
    /// Builds an element with known global node coordinates, which enables the
    /// transformation-matrix and global-coordinate methods.
    /// </summary>
    public SesamCoreElement(CoreDefinitions.SesamFiniteElementType elementType,
       List<Point> nodeCoordinates, List<double> nodeThicknesses,
        bool displacementsInLocalCoordinatesForStresses,
        CoreDefinitions.SesamCoreContext sesamCoreContext)
    {
        ElementType = elementType;
        ElementNumber = 0;
        NodeCoordinates = nodeCoordinates;
        // Node numbers are the Id values of the coordinate points, in the same order as the
        // coordinates.
        NodeNumbers = GetNodeNumbers(nodeCoordinates);
        // ToArray copies the caller's list, so later edits to that list do not change the
        // element's thicknesses; a null list leaves NodeThicknesses null.
        NodeThicknesses = nodeThicknesses?.ToArray();
        AreNodalCoordinatesAssigned = true;
        AreLocalNodalCoordinatesComputed = false;
        AreNodalTransformationMatricesComputed = false;
        AreResultPointTransformationMatricesComputed = false;
        // Unit-domain node positions, one per node, at which NodalTransformationMatrices evaluates
        // the local frames.
        UnitDomainNodeCoordinates = CoreDefinitions.UnitDomain(elementType);
        DisplacementsInLocalCoordinatesForStresses = displacementsInLocalCoordinatesForStresses;
        SesamCoreContext = sesamCoreContext;
        BasisFunctions = BasisFunctionFactory.Create(elementType);
        // The basis functions receive the element type so later checks such as IsASolid and
        // IsATriangle can read it from BasisFunctions.
        BasisFunctions.SesamFiniteElementType = elementType;
        // Thickness functions exist only when thicknesses were supplied, so ThicknessFunctions
        // stays null otherwise.
        if(NodeThicknesses != null)
        {
            _thicknessFunctionAtNodes = BuildThicknessFunctionAtNodes();
        }
    }


    /// <summary>
    /// Builds an element without node coordinates: NodeCoordinates and NodeNumbers stay null and
    /// AreNodalCoordinatesAssigned is false, so every coordinate-based method throws
    /// ApplicationException.
    /// </summary>
    public SesamCoreElement(CoreDefinitions.SesamFiniteElementType elementType,
        List<double> nodeThicknesses,
        bool displacementsInLocalCoordinatesForStresses,
        CoreDefinitions.SesamCoreContext sesamCoreContext)
    {
        ElementType = elementType;
        ElementNumber = 0;
        // Unknown node coordinates
        NodeCoordinates = null;
        NodeNumbers = null;
        NodeThicknesses = nodeThicknesses?.ToArray();
        AreNodalCoordinatesAssigned = false;
        AreLocalNodalCoordinatesComputed = false;
        AreNodalTransformationMatricesComputed = false;
        AreResultPointTransformationMatricesComputed = false;
        BasisFunctions = BasisFunctionFactory.Create(elementType);
        BasisFunctions.SesamFiniteElementType = elementType;
        // Unit domain
        UnitDomainNodeCoordinates = CoreDefinitions.UnitDomain(elementType);
        DisplacementsInLocalCoordinatesForStresses = displacementsInLocalCoordinatesForStresses;
        SesamCoreContext = sesamCoreContext;
        if (NodeThicknesses != null)
        {
            // Thickness, possible more than constant
            _thicknessFunctionAtNodes = BuildThicknessFunctionAtNodes();
        }
    }

    #endregion

    #region properties
    /// <summary>
    /// True --  Displacements in local coordinates
    /// False (default) -- Displacements in global coordinates
    /// </summary>

    public bool DisplacementsInLocalCoordinatesForStresses { get; }

    /// <summary>
    /// The element type
    /// </summary>
    public CoreDefinitions.SesamFiniteElementType ElementType
    {
        get;
    }

    /// <summary>
    /// Element number
    /// </summary>
    public int ElementNumber
    {
        get; set;
    }

    /// <summary>
    /// Number of element nodes
    /// </summary>
    public int NumberOfNodes => BasisFunctions.NumberOfNodes;

    /// <summary>
    /// Compute the constant element thickness or when variation -- at the centroid.
    /// Only valid for surface element types.
    /// </summary>
    /// <returns>The thickness value.</returns>
    /// <exception cref="NotImplementedException">When not defined for a element type.</exception>
    public virtual double ThicknessInTheCentroid()
    {
        // Only the five listed surface element types are accepted; any other type throws instead
        // of returning a thickness.
        switch (ElementType)
        {
            case CoreDefinitions.SesamFiniteElementType.IQQE:
            case CoreDefinitions.SesamFiniteElementType.LQUA:
            case CoreDefinitions.SesamFiniteElementType.FQUS:
            case CoreDefinitions.SesamFiniteElementType.SCQS:
            case CoreDefinitions.SesamFiniteElementType.SQUS:
                return ThicknessInAPoint(_centroid);
            
            default:
                throw new NotImplementedException("Not implemented -- SesamCoreElement.ThicknessInTheCentroid for element type = " + ElementType);
        }
    }

    /// <summary>
    /// Evaluate the thickness in a point -- defined in the element's local coordinate system
    /// </summary>
    /// <param name="point">The point/coordinates</param>
    /// <returns>Thickness value.</returns>
    public double ThicknessInAPoint(Point point)
    {
        // Interpolates the nodal thicknesses with the element's basis functions at a unit-domain
        // point, so NodeThicknesses must hold one value per node.
        return BasisFunctions.EvaluateInUnitDomainPoint(point, NodeThicknesses);
    }

    /// <summary>
    /// Node identifier list
    /// </summary>
    public int[] NodeNumbers { get; }
    
    /// <summary>
    /// Nodal coordinates in real world (global) coordinates
    /// </summary>
    public List<Point> NodeCoordinates
    {
        get; protected set;
    }

    /// <summary>
    /// Nodal thicknesses (if any)
    /// </summary>
    public double[] NodeThicknesses { get; }

    /// <summary>
    /// Node coordinates in the element's unit domain of the unit cube
    /// </summary>
    public List<Point> UnitDomainNodeCoordinates { get; protected set; }

    /// <summary>
    /// Get the element nodal transformation matrices.
    /// </summary>
    /// <returns>A list of transformation matrices, one per node.</returns>
    public virtual List<TransformationMatrix> NodalTransformationMatrices()
    {
        // Returns the cached list itself, so callers share one instance across calls.
        if (AreNodalTransformationMatricesComputed)
        {
            return NodalTransformationMatricesBackingField;
        }

        if (AreNodalCoordinatesAssigned)
        {
            var nodalTransformationMatrices = new List<TransformationMatrix>();
            // One frame per unit-domain node, evaluated with the real node coordinates; entries 6
            // to 8 of each matrix hold the unit normal used by CoordinatesInAPlane.
            foreach (var unitPoint in this.UnitDomainNodeCoordinates)
            {
                nodalTransformationMatrices.Add(TransformationMatrixInAPoint(unitPoint, BasisFunctions, NodeCoordinates));
            }
            NodalTransformationMatricesBackingField = nodalTransformationMatrices;
            AreNodalTransformationMatricesComputed = true;
            return NodalTransformationMatricesBackingField;
        }
        else
        {
            throw new ApplicationException("SesamCoreElement.NodalTransformationMatrices -- nodal coordinates are not assigned");
        }
    }

    /// <summary>
    /// Get the element point transformation matrices for a list of (unit domain) points
    /// </summary>
    /// <param name="points">Point list, the result points requested.</param>
    /// <returns>A list of transformation matrices</returns>
    public virtual List<TransformationMatrix> ResultPointTransformationMatrices(List<Point> points)
    {
        // Each result point gets its own frame, built from node coordinates shifted to that
        // point's Z plane by ResultPointTransformationMatrix.
        List<TransformationMatrix> resultPointTransformationMatrices = new List<TransformationMatrix>();
        var nodalTransformationMatrices = NodalTransformationMatrices();
        foreach (var resultPoint in points)
        {
            resultPointTransformationMatrices.Add(ResultPointTransformationMatrix(resultPoint, nodalTransformationMatrices));
        }
        return resultPointTransformationMatrices;
    }

    /// <summary>
    /// Maps one unit-domain point to global coordinates; its Z value selects the through-thickness
    /// plane.
    /// </summary>
    public Point ResultPointGlobalCoordinates(Point point)
    {
        Point globalPoint = default;
        if (AreNodalCoordinatesAssigned)
        {
            // At Z exactly 0 the point lies on the mid plane, so the real node coordinates are
            // interpolated directly without needing transformation matrices.
            if (point.Z == 0.0)
            {
                // Mid plane of the element, use the nodal coordinates
                BasisFunctions.GlobalPoints(out globalPoint, point, NodeCoordinates);
            }
            else
            {
                // CoordinatesInAPlane reads the backing field directly, so the matrices must be
                // computed and cached first.
                if (!AreNodalTransformationMatricesComputed)
                {
                    NodalTransformationMatrices();
                }

                // Shifts every node along its normal to the point's Z plane before interpolating;
                // for Z = 1, thickness 0.02 and normal (0,0,1), each node moves up by 0.01.
                var points = CoordinatesInAPlane(point.Z, NodalTransformationMatricesBackingField);
                BasisFunctions.GlobalPoints(out globalPoint, point, points);
            }
            return globalPoint;
        }
        else
        {
            throw new ApplicationException("SesamCoreElement.ResultPointGlobalCoordinates -- nodal coordinates are not assigned");
        }
    }


    /// <summary>
    /// Compute the global coordinates -- should work for all elements that has 3 degrees of freedom in their nodes.
    /// </summary>
    /// <param name="points">The result points that equal the stress points' locations.</param>
    /// <param name="option">The option for the computations -- default is no option (zeros).</param>
    /// <returns>A list of global point coordinates.</returns>
    /// <exception cref="ApplicationException">When no nodal coordinates are assigned</exception>
    /// <exception cref="System.NotImplementedException">When not implemented -- this occurs for Solid elements.</exception>
    public List<Point> ResultPointGlobalCoordinates(List<Point> points,
        CoreDefinitions.SesamCoreMethodOption option = default)
    {
        // Solid element types are rejected before anything else.
        if (CoreDefinitions.IsASolid(BasisFunctions.SesamFiniteElementType))
        {
            throw new NotImplementedException("SesamCoreElement.ResultPointGlobalCoordinates -- Solids are not implemented.");
        }

        if (AreNodalCoordinatesAssigned)
        {
            // Checks whether all points share one Z value; triangle points come back converted to
            // area coordinates.
            var isGammaPlaneChecked = IsItTheSameGammaPlane(points);
            var isSameGammaPlane = isGammaPlaneChecked.isPlane;
            double gamma = isGammaPlaneChecked.gamma;
            
            if (isSameGammaPlane)
            {
                List<Point> globalPoints;
                // Every point on the mid plane: the unshifted node coordinates serve for all
                // points in one pass.
                if (gamma == 0.0) // Mid plane of the element
                {
                    globalPoints = isGammaPlaneChecked.allPoints;
                    return ComputeResultPointList(globalPoints, NodeCoordinates);
                }
                else
                {
                    // All points share one non-zero Z, so the nodes are shifted once and reused
                    // for every point.
                    if (!AreNodalTransformationMatricesComputed)
                    {
                        NodalTransformationMatrices();
                    }
                    var nodeCoordinates = CoordinatesInAPlane(gamma, NodalTransformationMatricesBackingField);
                    globalPoints = isGammaPlaneChecked.allPoints;
                    return ComputeResultPointList(globalPoints, nodeCoordinates);            
                }
            }

            // Mixed Z values: the per-point overload shifts the nodes separately for each point's
            // own plane.
            return ComputeResultPointList(isGammaPlaneChecked.allPoints);
        }
        else
        {
            throw new ApplicationException("SesamCoreElement.ResultPointGlobalCoordinates -- nodal coordinates are not assigned");
        }
    }


    /// <summary>
    /// Builds the local frame at a unit-domain point by first moving the nodes to the point's Z
    /// plane and then taking tangents there.
    /// </summary>
    public virtual TransformationMatrix ResultPointTransformationMatrix(Point point, List<TransformationMatrix> nodalTransformationMatrices)
    {
        if (AreNodalCoordinatesAssigned)
        {
            var coordinates = CoordinatesInAPlane(point.Z, nodalTransformationMatrices);
            return TransformationMatrixInAPoint(point, BasisFunctions, coordinates);
        }
        else
        {
            throw new ApplicationException("SesamCoreElement.ResultPointTransformationMatrix -- nodal coordinates are not assigned");
        }
    }

    /// <summary>
    /// Compute the finite element's local displacements from globals.
    /// This involve multiply a transformation matrix.
    /// </summary>
    /// <param name="globalDisplacements">The element's global displacements -- not including the warpings.</param>
    public virtual double[] ComputeTheLocalDisplacementVector(double[] globalDisplacements)
    {
        // The base version throws NotImplementedException, so a caller reaches a result only
        // through an override.
        throw new NotImplementedException("Not implemented -- SesamCoreElement.ComputeTheLocalDisplacementVector");
    }

    /// <summary>
    /// Each ComputeTheFiniteElementStresses overload throws NotImplementedException here and yields
    /// stresses only through an override.
    /// </summary>
    public virtual IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material,
        List<Point> point, double[] localDisplacements, bool convertToAreaCoordinates = true)
    {
        throw new NotImplementedException("Not implemented -- SesamCoreElement.ComputeTheFiniteElementStresses");
    }

    public virtual IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material,
        List<Point> points,
        CoreDefinitions.ElementLine line, CoreDefinitions.ElementSide side, CoreDefinitions.ElementLineStressOption stressOption,
        double[] localDisplacements)
    {
        throw new NotImplementedException(
            "Not implemented -- SesamCoreElement.ComputeTheFiniteElementStresses.");
    }

    public virtual IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material,
        List<Point> points,
        CoreDefinitions.ElementLine lineA, CoreDefinitions.ElementLine lineB,
        CoreDefinitions.ElementLineCode lineCodeA, CoreDefinitions.ElementLineCode lineCodeB,
        CoreDefinitions.ElementSide side, CoreDefinitions.ElementLineStressOption stressOption,
        double[] localDisplacements)
    {
        throw new NotImplementedException("Not implemented -- SesamCoreElement.ComputeTheFiniteElementStresses.");
    }
    
    /// <summary>
    /// Throws NotImplementedException in the base class.
    /// </summary>
    public virtual List<double> TheRegularIjkPlanesInGlobalCoordinates(List<Point> point)
    {
        throw new NotImplementedException("Not implemented -- SesamCoreElement.TheRegularIjkPlanesInGlobalCoordinates");
    }

    /// <summary>
    /// Stress and force component specifications both throw NotImplementedException in the base
    /// class.
    /// </summary>
    public virtual CoreDefinitions.RdstressCompRef[] StressComponentSpecification()
    {
        throw new NotImplementedException("Not implemented -- SesamCoreElement.StressComponentSpecification");
    }
    public virtual CoreDefinitions.RdforcesCompRef[] ForceComponentSpecification()
    {
        throw new NotImplementedException("Not implemented -- SesamCoreElement.ForceComponentSpecification");
    }
    
    /// <summary>
    /// Thickness Functions
    /// </summary>
    public List<ThicknessFunction> ThicknessFunctions => _thicknessFunctionAtNodes;

    /// <summary>
    /// Beam properties and the Jacobian both throw NotImplementedException in the base class.
    /// </summary>
    public virtual IFiniteElementBeamProperty BeamPropertyInAPoint(Point point)
    {
        throw new NotImplementedException("Not implemented -- SesamCoreElement.BeamPropertyInAPoint");
    }

    public virtual Jacobi TheJacobiInAPoint(Point point)
    {
        throw new NotImplementedException("Not implemented -- SesamCoreElement.TheJacobiInAPoint");
    }

    public virtual bool IsStandIn => false;

    /// <summary>
    /// Throws NotImplementedException in the base class.
    /// </summary>
    public virtual double[] ComputeThePurgedDisplacementVector(double[] localDisplacements)
    {
        throw new NotImplementedException("Not implemented -- SesamCoreElement.ComputeThePurgedDisplacementVector");
    }

    /// <summary>
    /// False in the base class.
    /// </summary>
    public virtual bool UseTheWarpingCorrector => false;

    #endregion
    #region methods

    /// <summary>
    /// Throws NotImplementedException here; local node coordinates come only from an override.
    /// </summary>
    protected virtual List<Point> GetLocalNodeCoordinates()
    {
        throw new NotImplementedException("SesamCoreElement.ComputeLocalNodeCoordinates");
    }

    /// <summary>
    /// Maps each point through the single-point ResultPointGlobalCoordinates, so each point is
    /// handled according to its own Z value.
    /// </summary>
    protected virtual List<Point> ComputeResultPointGlobalCoordinates(List<Point> resultPointUnitDomainCoordinates)
    {
        var resultPointGlobalCoordinates = new List<Point>();
        foreach (var unitCoordinates in resultPointUnitDomainCoordinates)
        {
            var global = ResultPointGlobalCoordinates(unitCoordinates);
            resultPointGlobalCoordinates.Add(global);
        }
        return resultPointGlobalCoordinates;
    }



    /// <summary>
    /// Reorders stress triplets from sesamPoints order into points order, matched by point Id.
    /// Example: points Ids [5,7] and sesamPoints Ids [7,5] with sigma [a,b,c,d,e,f] give
    /// [d,e,f,a,b,c].
    /// </summary>
    [Obsolete("Will be deleted.")]
    protected static double[] GetSigmaArray(List<Point> points, List<Point> sesamPoints, double[] sigma)
    {
        var array = new double[points.Count * 3];
        var indexTable = new SortedDictionary<int, int>();
        int index = 0;
        foreach (var point in points)
        {
            // SortedDictionary.Add throws ArgumentException if two points share an Id.
            indexTable.Add(point.Id, index);
            index += 3; // sigma_x, sigma_y, tau_xy
        }
        int pointIndex = 0;
        foreach (var sesamPoint in sesamPoints)
        {
            // A sesamPoint whose Id is not in points is skipped, but pointIndex still advances so
            // later triplets stay aligned; unmatched target slots remain zero.
            if (indexTable.TryGetValue(sesamPoint.Id, out int i))
            {
                array[i] = sigma[pointIndex];
                array[i + 1] = sigma[pointIndex + 1];
                array[i + 2] = sigma[pointIndex + 2];
            }
            pointIndex += 3;
        }
        return array;
    }

    /// <summary>
    /// Wraps each nodal thickness in a ThicknessFunction, keeping node order.
    /// </summary>
    private List<ThicknessFunction> BuildThicknessFunctionAtNodes()
    {
        var list = new List<ThicknessFunction>();
        foreach (var t in NodeThicknesses)
        {
            list.Add(new ThicknessFunction(t));
        }
        return list;
    }

    /// <summary>
    /// Returns the nodes moved to the through-thickness plane zeta: each node shifts along its
    /// matrix's entries 6 to 8 by zeta/2 times its own thickness, so zeta = ±1 reaches half the
    /// thickness.
    /// </summary>
    protected virtual List<Point> CoordinatesInAPlane(double zeta, List<TransformationMatrix> nodalTransformationMatrices)
    {
        // Matrix k must belong to node k, so a count mismatch throws ApplicationException instead
        // of pairing the wrong entries.
        if (nodalTransformationMatrices.Count == NodeCoordinates.Count) // Have to be the same when consistent
        {
            var list = new List<Point>();
            var s = zeta / 2.0;
            for (var k = 0; k < NodeCoordinates.Count; k++)
            {
                // Needs one thickness per node; for zeta = -1 and thickness 0.04 the node shifts
                // by -0.02 along its normal.
                var dZeta = s * NodeThicknesses[k];
                var x = NodeCoordinates[k].X + dZeta * nodalTransformationMatrices[k].T[6];
                var y = NodeCoordinates[k].Y + dZeta * nodalTransformationMatrices[k].T[7];
                var z = NodeCoordinates[k].Z + dZeta * nodalTransformationMatrices[k].T[8];
                list.Add(new Point(x, y, z));
            }

            return list;
        }
        else
        {
            throw new ApplicationException("SesamCoreElement.CoordinatesInAPlane -- the number nodal transformation matrices does not correspond to the number of nodes.");
        }
    }

    /// <summary>
    /// Compute the global coordinates of a list of points positioned in the unit domain points, only gamma is considered. 
    /// </summary>
    /// <param name="unitDomainPoints">a list unit domain points positioned on the same gamma plane.</param>
    /// <returns>A list with global points.</returns>
    private List<Point> ComputeResultPointList(IEnumerable<Point> unitDomainPoints)
    {
        // The shifting below reads the backing field, so the matrices are built first if they are
        // not cached.
        if (!AreNodalTransformationMatricesComputed )
        {
            NodalTransformationMatrices();
        }
        List<Point> result = new();
        Point point = default;
        foreach(var unit in unitDomainPoints)
        {
            // Nodes are shifted for every point separately because the points may lie on different
            // Z planes.
            var transformedNodeCoordinates = CoordinatesInAPlane(unit.Z, NodalTransformationMatricesBackingField);
            BasisFunctions.GlobalPoints(out point, unit, transformedNodeCoordinates);
            result.Add(point);
        }

        return result;
    }

    /// <summary>
    /// Interpolates every point against the same node coordinates, which the caller has already
    /// shifted to the common plane.
    /// </summary>
    private List<Point> ComputeResultPointList(IEnumerable<Point> unitDomainPoints,
        List<Point> nodeCoordinates)
    {
        List<Point> result = new();
        Point point = default;
        foreach(var unit in unitDomainPoints)
        {
            BasisFunctions.GlobalPoints(out point, unit, nodeCoordinates);
            result.Add(point);
        }

        return result;
    }

    /// <summary>
    /// Takes the first point's Z as gamma and reports whether all points share it. An empty list
    /// yields (true, 0.0, empty).
    /// </summary>
    private (bool isPlane, double gamma, List<Point> allPoints) IsItTheSameGammaPlane(List<Point> points)
    {
        var foundPlane = true;
        var startPlane = true;
        var gamma = 0.0;
        var isTriangle = CoreDefinitions.IsATriangle(BasisFunctions.SesamFiniteElementType);
        List<Point> allPoints = new List<Point>();
        foreach (var point in points)
        {
            if (startPlane)
            {
                // Compare the rest against the start plane
                startPlane = false;
                gamma = point.Z;
            }
            else if (foundPlane)
            {
                // Compare against the first found plane
                if(Math.Abs(gamma - point.Z) > 0.0)
                {
                    // Any difference, however small, marks the set as mixed; once that is found,
                    // no further comparisons are made, but points are still collected.
                    foundPlane = false;
                }
            }       
            // Triangle points are converted to area unit coordinates; the gamma comparison uses
            // the Z of the unconverted point.
            allPoints.Add(isTriangle ? CoreDefinitions.ConvertXiEtaToAreaUnitCoordinates(point) : point);
        }
        return (foundPlane, gamma, allPoints);
    }

    /// <summary>
    /// Collects the Id of each coordinate point in list order.
    /// </summary>
    private static int[] GetNodeNumbers(List<Point> nodeCoordinates)
    {
        var list = new List<int>();
        foreach (var nodal in nodeCoordinates)
        {
            list.Add(nodal.Id);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Builds an orthonormal frame from the basis-function tangents at a point. Rows are x, y and
    /// the normal, with y rebuilt as normal × x so it is perpendicular to x even for skewed
    /// tangents.
    /// </summary>
    private static TransformationMatrix TransformationMatrixInAPoint(Point point, IBasisFunctions basisFunctions, List<Point> nodeCoordinates)
    {
        Point localX = default, localY = default;
        basisFunctions.TangentVectors(out localX, out localY, point, nodeCoordinates);
        var nx = PointAlgorithms.Normalize(localX);
        var ny = PointAlgorithms.Normalize(localY);
        // Example: tangents (1,0,0) and (1,1,0) give nx = (1,0,0), ny ≈ (0.707,0.707,0), cross =
        // (0,0,0.707) and nz = (0,0,1).
        var cross = PointAlgorithms.CrossProduct(nx, ny);
        var nz = PointAlgorithms.Normalize(cross);
        // Continuing the example, nz × nx = (0,1,0), which replaces the skewed (0.707,0.707,0) as
        // the y row.
        var nzy = PointAlgorithms.CrossProduct(nz, nx);
        var nny = PointAlgorithms.Normalize(nzy);
        // Row-major layout: entries 0–2 are x, 3–5 are y and 6–8 the normal, which
        // CoordinatesInAPlane reads as T[6] to T[8].
        return new TransformationMatrix(point.Id, [nx.X, nx.Y, nx.Z, nny.X, nny.Y, nny.Z, nz.X, nz.Y, nz.Z], true);
    }

    
    #endregion
}

/// <summary>
/// Frame and coordinate helpers that depend only on their arguments, not on an element instance.
/// </summary>
public static class SesamCoreElementStatic
{
    /// <summary>
    /// Converts a displacement vector made of 3-component blocks, one per node, to local axes.
    /// </summary>
    public static double[] ComputeLocalDisplacements(double[] globalDisplacements, TransformationMatrix T)
    {
        // A length that is not a multiple of three throws ApplicationException; for example, 6
        // entries are treated as 2 blocks.
        if (globalDisplacements.Length % 3 == 0)
        {
            var nodes = globalDisplacements.Length / 3;
            var localDisplacements = new double[globalDisplacements.Length];
            var index = 0;
            for (var i = 0; i < nodes; i++)
            {
                // Each block is multiplied by T.Transpose and written into the matching slice of
                // the result, so the global array is left unchanged.
                MatVecOps.MatrixVectorMultiply(3, T.Transpose, new Span<double>(globalDisplacements, index, 3), new Span<double>(localDisplacements, index, 3));
                index += 3;
            }

            return localDisplacements;
        }
        else
        {
            throw new ApplicationException("SesamCoreElementStatic.ComputeLocalDisplacements - not block of three degrees of freedoms in the displacement vector");
        }
    }


    /// <summary>
    /// Compute the element's local node coordinates from the global coordinates.
    /// </summary>
    /// <param name="globalNodeCoordinates">The global coordinates.</param>
    /// <param name="T">The transformation matrix to apply.</param>
    public static List<Point> ComputeLocalNodeCoordinates(List<Point> globalNodeCoordinates, TransformationMatrix T)
    {
            
        // Transformation matrix T is the transposed transformation matrix that takes
        // us from the global coordinates to the local coordinates.
        // We need to subtract the first node (index 0) from each node
        // and assign it to the new local nodal coordinates.
        List<Point> localNodeCoordinates = new()
            {
                new Point(globalNodeCoordinates[0].Id, new double[] { 0, 0, 0 })
            };
        // Every other node becomes its offset from node 0, mapped by T.Transpose, keeping its Id;
        // at least one node must be present.
        for (var i = 1; i < globalNodeCoordinates.Count; i++)
        {
            localNodeCoordinates.Add(new Point(globalNodeCoordinates[i].Id,
                MatVecOps.MatrixVectorMultiply(3, T.Transpose,
                    new double[]
                    {
                        globalNodeCoordinates[i].X - globalNodeCoordinates[0].X,
                        globalNodeCoordinates[i].Y - globalNodeCoordinates[0].Y,
                        globalNodeCoordinates[i].Z - globalNodeCoordinates[0].Z
                    }, 0)));
        }
        return localNodeCoordinates;  
    }


    /// <summary>
    /// Builds an element frame from the first three nodes: x points from node 0 to node 1, the
    /// normal is x × (node2 − node0), and y is normal × x.
    /// </summary>
    public static TransformationMatrix ComputeLocalToGlobalTransformation(List<Point> globalNodeCoordinates)
    {
        // T_{local to global} is equal to this transformation matrix
        // | l1 l2 l3 |
        // | m1 m2 m3 |
        // | n1 n2 n3 |

        var matrix = new double[9];
        // first row vector
        var numeratorX = globalNodeCoordinates[1].X - globalNodeCoordinates[0].X;
        var numeratorY = globalNodeCoordinates[1].Y - globalNodeCoordinates[0].Y;
        var numeratorZ = globalNodeCoordinates[1].Z - globalNodeCoordinates[0].Z;
        var denominator = Math.Sqrt(Math.Pow(numeratorX, 2) + Math.Pow(numeratorY, 2) + Math.Pow(numeratorZ, 2));
        // A node 1 within 1e-5 of node 0 gives no usable x direction, so InvalidOperationException
        // is thrown.
        if (denominator < Math.Pow(10, -5))
        {
            throw new InvalidOperationException("SesamCoreElement.ComputeGlobalToLocalTransformation - coordinates are degenerated");
        }
        matrix[0] = numeratorX / denominator;
        matrix[3] = numeratorY / denominator;
        matrix[6] = numeratorZ / denominator;
        // second row vector
        numeratorX = matrix[3] * (globalNodeCoordinates[2].Z - globalNodeCoordinates[0].Z) -
                     matrix[6] * (globalNodeCoordinates[2].Y - globalNodeCoordinates[0].Y);
        // Column 2 (entries 2, 5, 8) receives the normal; it is near zero and throws when node 2
        // lies on the line through nodes 0 and 1.
        numeratorY = matrix[6] * (globalNodeCoordinates[2].X - globalNodeCoordinates[0].X) -
                     matrix[0] * (globalNodeCoordinates[2].Z - globalNodeCoordinates[0].Z);
        numeratorZ = matrix[0] * (globalNodeCoordinates[2].Y - globalNodeCoordinates[0].Y) -
                     matrix[3] * (globalNodeCoordinates[2].X - globalNodeCoordinates[0].X);
        denominator = Math.Sqrt(Math.Pow(numeratorX, 2) + Math.Pow(numeratorY, 2) + Math.Pow(numeratorZ, 2));
        if (denominator < Math.Pow(10, -5))
        {
            throw new InvalidOperationException("SesamCoreElement.ComputeGlobalToLocalTransformation - coordinates are degenerated");
        }
        matrix[2] = numeratorX / denominator;
        matrix[5] = numeratorY / denominator;
        matrix[8] = numeratorZ / denominator;
        // third row vector
        numeratorX = matrix[5] * matrix[6] - matrix[8] * matrix[3];
        // Column 1 (entries 1, 4, 7) becomes normal × x, completing a right-handed set.
        numeratorY = matrix[8] * matrix[0] - matrix[2] * matrix[6];
        numeratorZ = matrix[2] * matrix[3] - matrix[5] * matrix[0];
        denominator = Math.Sqrt(Math.Pow(numeratorX, 2) + Math.Pow(numeratorY, 2) + Math.Pow(numeratorZ, 2));
        if (denominator < Math.Pow(10, -5))
        {
            throw new InvalidOperationException("SesamCoreElement.ComputeGlobalToLocalTransformation - coordinates are degenerated");
        }
        matrix[1] = numeratorX / denominator;
        matrix[4] = numeratorY / denominator;
        matrix[7] = numeratorZ / denominator;
        // Reorders the column-stored axes into rows x, y, normal, the same layout
        // TransformationMatrixInAPoint uses. Example: nodes (0,0,0), (2,0,0), (0,3,0) give rows
        // (1,0,0), (0,1,0), (0,0,1).
        return new TransformationMatrix(0, [matrix[0], matrix[3], matrix[6], matrix[1], matrix[4], matrix[7], matrix[2], matrix[5], matrix[8]], true);
    }
}
