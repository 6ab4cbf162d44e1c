/*
 * Contract for an element that turns nodal data into stresses. It holds node numbers, coordinates
 * and thicknesses, and maps unit-domain points to global coordinates and transformation matrices.
 * It converts global displacements into a local vector and computes stresses at points, along one
 * element line or between two lines. Through ISesamCoreWarpControl it also offers the purged
 * displacement vector and the warping corrector flag.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface ISesamCoreElement : ISesamCoreWarpControl
    {
        SesamFiniteElementType ElementType { get; }
        bool DisplacementsInLocalCoordinatesForStresses { get; }
        /// <summary>
        /// ElementNumber is the only member with a setter.
        /// </summary>
        int ElementNumber { get; set; }
        int NumberOfNodes { get; }
        int[] NodeNumbers { get; }
        List<Point> NodeCoordinates { get; }
        double[] NodeThicknesses { get; }
        double ThicknessInTheCentroid();
        double ThicknessInAPoint(Point point);
        List<Point> UnitDomainNodeCoordinates { get; }
        List<TransformationMatrix> NodalTransformationMatrices();
        /// <summary>
        /// Takes precomputed nodal matrices, so a caller can build them once with
        /// NodalTransformationMatrices and reuse them for many points.
        /// </summary>
        TransformationMatrix ResultPointTransformationMatrix(Point point, List<TransformationMatrix> nodalTransformationMatrices);
        List<TransformationMatrix> ResultPointTransformationMatrices(List<Point> points);
        Point ResultPointGlobalCoordinates(Point point);
        /// <summary>
        /// The list overload defaults to WarpCorrectorActive; the single-point overload above takes
        /// no option.
        /// </summary>
        List<Point> ResultPointGlobalCoordinates(List<Point> points, SesamCoreMethodOption option = SesamCoreMethodOption.WarpCorrectorActive);
        double[] ComputeTheLocalDisplacementVector(double[] globalDisplacements);
        /// <summary>
        /// convertToAreaCoordinates is true when omitted. All three overloads take the material and
        /// the local displacement array explicitly.
        /// </summary>
        IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material, List<Point> points, double[] localDisplacements, bool convertToAreaCoordinates = true);
        IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material,List<Point> points, ElementLine line, ElementSide side, ElementLineStressOption stressOption, double[] localDisplacements);
        /// <summary>
        /// The two-line overload takes a line and a line code for each of A and B, sharing one side
        /// and one stress option.
        /// </summary>
        IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material, List<Point> points, ElementLine lineA, ElementLine lineB, ElementLineCode lineCodeA, ElementLineCode lineCodeB, ElementSide side, ElementLineStressOption stressOption, double[] localDisplacements);
        List<double> TheRegularIjkPlanesInGlobalCoordinates(List<Point> resultPointUnitDomainCoordinates);
        /// <summary>
        /// Stress and force component specifications come back as arrays of the RdstressCompRef and
        /// RdforcesCompRef enums; FiniteElementResultDescription can be built from the stress ones.
        /// </summary>
        RdstressCompRef[] StressComponentSpecification();
        RdforcesCompRef[] ForceComponentSpecification();
        List<ThicknessFunction> ThicknessFunctions { get; }
        IFiniteElementBeamProperty BeamPropertyInAPoint(Point point);
        /// <summary>
        /// Returns a Jacobi value, which already carries the determinant and inverse computed at
        /// construction.
        /// </summary>
        Jacobi TheJacobiInAPoint(Point point);
        bool IsStandIn { get; }
    }
}
