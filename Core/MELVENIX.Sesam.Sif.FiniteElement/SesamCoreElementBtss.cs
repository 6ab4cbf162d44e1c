using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    using Core = MELVENIX.Sesam.SifApi.Core;

    public class SesamCoreElementBtss : SesamCoreElementBeamCurved
    {
        /// <summary>
        /// Passed with a point's X to BeamResultPoint.SelectNode, which decides which node's matrix
        /// or property a result point uses.
        /// </summary>
        private readonly double _delta;
        /// <summary>
        /// Native section built once from the nodal section's properties and passed unchanged to
        /// every stress call.
        /// </summary>
        private readonly Ellib.Cpp.Section _section;
        /// <summary>
        /// The single entry of Sections. BeamPropertyInAPoint returns it for every node.
        /// </summary>
        private readonly SifApi.DataTypes.INodalSection _nodalSection;
        /// <summary>
        /// Always three entries once construction succeeds, indexed by node (0, 1, 2) in
        /// NodalTransformationMatrices and BeamPropertyInAPoint.
        /// </summary>
        private List<Core.Point> _crossSectionOrientation;

        private double[] _x;
        private double[] _y;
        private double[] _z;
        /// <summary>
        /// Nodal eccentricity components, with the same length as _x. A missing eccentricity is
        /// stored as zeros.
        /// </summary>
        private double[] _eccx;
        private double[] _eccy;
        private double[] _eccz;
        private double[] _gunivecx;
        private double[] _gunivecy;
        private double[] _gunivecz;
        
        /// <summary>
        /// Each thread gets its own Material, so concurrent stress calls on the same element do not
        /// overwrite each other's Poisson ratio and Young's modulus.
        /// </summary>
        private readonly ThreadLocal<Ellib.Cpp.Material> _material = new(() => new Ellib.Cpp.Material());

        public SesamCoreElementBtss(
            SifApi.Core.CoreDefinitions.SesamFiniteElementType elementType,
            List<Core.Point> nodeCoordinates,
            SifApi.AnalysisModel.IFiniteElementBeamProperties finiteElementBeamProperties,
            bool isBeasStandIn = false,
            SifApi.Core.CoreDefinitions.SesamCoreContext sesamCoreContext =
                SifApi.Core.CoreDefinitions.SesamCoreContext.FinelBool)
            : base(SifApi.Core.CoreDefinitions.SesamFiniteElementType.BeamStructuralSolidShell, nodeCoordinates,
                sesamCoreContext)
        {
            // Only NodalOrientations is checked for null here. NodalEccentricities may be null,
            // because the prepare methods treat null as zero offsets.
            if (nodeCoordinates == null || finiteElementBeamProperties.NodalOrientations == null)
            {
                throw new ApplicationException(
                    "SesamCoreElementBtss -- Node coordinates and/or cross-section orientation is/are null.");
            }

            if (elementType == SifApi.Core.CoreDefinitions.SesamFiniteElementType.BeamStructuralSolidShell ||
                elementType == SifApi.Core.CoreDefinitions.SesamFiniteElementType.BeamAxisymetric && isBeasStandIn)
            {
                // If the element type is "FiniteElementType.BeamStructuralSolidShell", the flag "_isBeasStandIn"
                // is true if the element is a stand in for a BEAS element.

                IsStandIn = isBeasStandIn;
                _delta = finiteElementBeamProperties.Delta;
                // Zero sections and more than one section are both rejected. The element carries
                // exactly one nodal section.
                if (finiteElementBeamProperties.Sections != null)
                {
                    if (finiteElementBeamProperties.Sections.Count == 1)
                    {
                        var sectionList = finiteElementBeamProperties.Sections;
                        var crossSectionOrientation = finiteElementBeamProperties.NodalOrientations;
                        var eccentricities = finiteElementBeamProperties.NodalEccentricities;

                        // _delta, IsStandIn, _nodalSection and _section are assigned before the
                        // prepare call, so they are set even when that call throws.
                        _nodalSection = sectionList[0];

                        // Section properties are conveniently organized for computation...
                        _section = GetSection(_nodalSection.SectionProperties);

                        if (elementType == SifApi.Core.CoreDefinitions.SesamFiniteElementType.BeamAxisymetric &&
                            isBeasStandIn)
                        {
                            AdmPrepareForBeas(elementType, nodeCoordinates, crossSectionOrientation,
                                eccentricities);
                        }
                        else if (elementType ==
                                 SifApi.Core.CoreDefinitions.SesamFiniteElementType.BeamStructuralSolidShell &&
                                 isBeasStandIn == false)
                        {
                            AdmPrepareForBtss(elementType, nodeCoordinates, crossSectionOrientation,
                                eccentricities);
                        }
                        else
                        {
                            throw new ApplicationException(
                                "SesamCoreElementBtss -- Illegal element type and/or stand in flag, element type = " +
                                elementType + ", flag = " +
                                isBeasStandIn.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                    else
                    {
                        throw new ApplicationException(
                            "SesamCoreElementBtss -- Section properties are ambiguous, element type = " +
                            elementType);
                    }
                }
                else
                {
                    throw new ApplicationException(
                        "SesamCoreElementBtss -- Section properties are undefined, element type = " + elementType);
                }
            }
            else
            {
                throw new ApplicationException("SesamCoreElementBtss -- Illegal element type = " +
                                               elementType);
            }
        }

        private void AdmPrepareForBeas(SifApi.Core.CoreDefinitions.SesamFiniteElementType elementType,
            List<Core.Point> nodeCoordinates, List<Core.Point> crossSectionOrientation, List<Core.Point> nodalEccentricities)
        {
            _crossSectionOrientation = GetCrossSectionOrientation(elementType, crossSectionOrientation);
            
            // The returned point list holds only the two given centroids, and it replaces the
            // element's NodeCoordinates below.
            var (data, points) = PrepareForBeasUsingBeas(elementType, nodeCoordinates, nodalEccentricities, _crossSectionOrientation);

            _x = data.X;
            _y = data.Y;
            _z = data.Z;
            _eccx = data.Eccx;
            _eccy = data.Eccy;
            _eccz = data.Eccz;
            _gunivecx = data.Gunivecx;
            _gunivecy = data.Gunivecy;
            _gunivecz = data.Gunivecz;

            // From here on, the base class sees the two centroids as the element's nodes.
            // TransformationMatrixInAPoint builds its x axis from these same two points.
            NodeCoordinates = points;
        }

        private void AdmPrepareForBtss(SifApi.Core.CoreDefinitions.SesamFiniteElementType elementType,
            List<Core.Point> nodeCoordinates, List<Core.Point> crossSectionOrientation, List<Core.Point> nodalEccentricities)
        {
            // Because this check requires three entries, PrepareForBtss below always receives
            // three orientations, and its single-orientation branch is not reached from here.
            if (crossSectionOrientation.Count == 3)
            {
                _crossSectionOrientation = crossSectionOrientation;
            }
            else
            {
                throw new ApplicationException(
                    "SesamCoreElementBtss.AdmPrepareForBtss -- Cross-section orientation is required for each node, element type = " +
                    elementType + ", count = " +
                    crossSectionOrientation.Count.ToString(CultureInfo.InvariantCulture));
            }

            // Coordinates, eccentricities and orientations are split into per-component arrays, in
            // the form that the native BTSS call expects.
            var data = PrepareForBtss(elementType, nodeCoordinates, nodalEccentricities, _crossSectionOrientation);

            _x = data.X;
            _y = data.Y;
            _z = data.Z;
            _eccx = data.Eccx;
            _eccy = data.Eccy;
            _eccz = data.Eccz;
            _gunivecx = data.Gunivecx;
            _gunivecy = data.Gunivecy;
            _gunivecz = data.Gunivecz;
        }

        /// <summary>
        /// Copies nine general section properties into the native Section. For example, Ix becomes
        /// the St. Venant torsion constant and Shary becomes the shear area in y.
        /// </summary>
        private static Ellib.Cpp.Section GetSection(SifApi.DataTypes.SectionGeneralProperties sectionProperties)
        {
            return new Ellib.Cpp.Section
            {
                Area = sectionProperties.Area,
                StVenantTorsionConstant = sectionProperties.Ix,
                MomentOfInertiaY = sectionProperties.Iy,
                MomentOfInertiaZ = sectionProperties.Iz,
                ProductOfInertia = sectionProperties.Iyz,
                ShearAreaY = sectionProperties.Shary,
                ShearAreaZ = sectionProperties.Sharz,
                ShearCenterY = sectionProperties.Shceny,
                ShearCenterZ = sectionProperties.Shcenz
            };
        }

        private static List<Core.Point> GetCrossSectionOrientation(
            SifApi.Core.CoreDefinitions.SesamFiniteElementType elementType, List<Core.Point> crossSectionOrientation)
        {
            if (crossSectionOrientation.Count == 3)
            {
                return crossSectionOrientation;
            }
            else if (crossSectionOrientation.Count == 1)
            {
                // A single vector is repeated for all three node slots, so nodes 1 to 3 share one
                // cross-section orientation.
                return new List<Core.Point>
                    { crossSectionOrientation[0], crossSectionOrientation[0], crossSectionOrientation[0] };
            }
            else if (crossSectionOrientation.Count == 2)
            {
                return new List<Core.Point>
                    { crossSectionOrientation[0], crossSectionOrientation[0], crossSectionOrientation[0] };
            }
            else
            {
                throw new ApplicationException(
                    "SesamCoreElementBtss.GetCrossSectionOrientation -- " +
                    "Cross-section orientation is required for each node, element type = " +
                    elementType + ", count = " +
                    crossSectionOrientation.Count.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// This overload accepts only one result point, and passes that point on to the general
        /// overload with area-coordinate conversion enabled. The line, line code, side and
        /// stress-option arguments are not used.
        /// </summary>
        public override SifApi.DataTypes.IBasicElementResult ComputeTheFiniteElementStresses(
            SifApi.AnalysisModel.ISesamCoreMaterial material, List<Core.Point> points, SifApi.Core.CoreDefinitions.ElementLine lineA,
            SifApi.Core.CoreDefinitions.ElementLine lineB, SifApi.Core.CoreDefinitions.ElementLineCode lineCodeA,
            SifApi.Core.CoreDefinitions.ElementLineCode lineCodeB, SifApi.Core.CoreDefinitions.ElementSide side,
            SifApi.Core.CoreDefinitions.ElementLineStressOption stressOption, double[] globalDisplacements)
        {
            // For example, a list of two points is rejected here before any native call.
            if (points.Count != 1)
            {
                throw new ArgumentException(
                    "SesamCoreElementBtss.ComputeTheFiniteElementStresses -- Illegal number of result points, number of points = " +
                    points.Count.ToString(CultureInfo.InvariantCulture));
            }
            return ComputeTheFiniteElementStresses(material, points, globalDisplacements, true);
        }

        /// <summary>
        /// Returns, for each result point, three stress components and six force components. Both
        /// are built from the six values that the native routine returns for each point.
        /// </summary>
        public override SifApi.DataTypes.IBasicElementResult ComputeTheFiniteElementStresses(
            SifApi.AnalysisModel.ISesamCoreMaterial material, List<Core.Point> points, double[] globalDisplacements,
            bool convertToAreaCoordinates = true)
        {
            // Poisson ratio is T[1]/T[0], and Young's modulus is T[0]·(1−ν²). For example,
            // T[0]=200 and T[1]=60 give ν=0.3 and E=200·0.91=182.
            _material.Value.PoissonRatio = material.T[1] / material.T[0];
            _material.Value.YoungsModulus =
                material.T[0] * (1.0 - _material.Value.PoissonRatio * _material.Value.PoissonRatio);

            // Both arrays are laid out point after point: the stress of point r starts at index
            // 3r, and its forces start at index 6r.
            var sigmaArray = new double[points.Count * 3]; // Three stress component per point
            var forceArray = new double[points.Count * 6]; // Six force components per point

            // Each point's X is mapped from the interval [-1, 1] to [0, 1]. For example, -1
            // becomes 0, 0 becomes 0.5, and 1 becomes 1.
            double[] abscissas = new double[points.Count];
            for (int r = 0; r < points.Count; r++)
            {
                abscissas[r] = points[r].X * 0.5 + 0.5;
            }

            if (IsStandIn && ElementType == SifApi.Core.CoreDefinitions.SesamFiniteElementType.BeamStructuralSolidShell)
            {
                var stressesAndForces = Ellib.Hub.BeasDotNet.Beas32Hub(_section, _material.Value, _x, _y, _z, _eccx, _eccy, _eccz, _gunivecx, _gunivecy, _gunivecz, globalDisplacements, abscissas);

                UpdateStressArray(sigmaArray, abscissas.Length, _section.Area, stressesAndForces);
                UpdateForceArray(forceArray, abscissas.Length, stressesAndForces);
            }
            else
            {
                // The output buffer holds six doubles per abscissa. It stays in scope until the
                // method returns, so it is still live when GetSigmaArray is read after the inner
                // block.
                using var results = new Ellib.Cpp.PinnedStressOutputData(abscissas.Length * 6);
                {
                    using var pinned = new Ellib.Cpp.PinnedStressInputDataBeamElements(ElementNumber, _material.Value, _x,
                        _y, _z, _eccx, _eccy, _eccz, _gunivecx, _gunivecy, _gunivecz, abscissas, _section,
                        globalDisplacements);
                    // The pinned input is disposed at the end of this inner block, right after the
                    // native call has filled the output buffer.
                    Ellib.Cpp.EllibCpp.btss32Hub(pinned.GetData(), results.GetData());
                }

                var stressesAndForces = results.GetSigmaArray();

                UpdateStressArray(sigmaArray, abscissas.Length, _section.Area, stressesAndForces);
                UpdateForceArray(forceArray, abscissas.Length, stressesAndForces);

            }
            // The point list, the stress and force arrays, and their component specifications are
            // handed to the factory together, so their counts must agree: three stresses and six
            // forces per point.
            return EllibElementResultFactory.Create(points, StressComponentSpecification(), sigmaArray,
                ForceComponentSpecification(), forceArray);
        }

        /// <summary>
        /// The first stress component is the first force value divided by the section area, and the
        /// other two are zero. For example, 5000 over an area of 0.02 gives 250000. An area of zero
        /// gives an infinite or NaN stress, not an exception.
        /// </summary>
        private static void UpdateStressArray(double[] stressArrays, int spLength, double sectionArea,
            double[] beamForces)
        {
            int n = 0;
            for (int r = 0; r < spLength; r++)
            {
                // beamForces holds six values per point, so r*6 is the first value of point r.
                stressArrays[n] = beamForces[r * 6] / sectionArea;
                stressArrays[n + 1] = 0;
                stressArrays[n + 2] = 0;
                n = n += 3;
            }
        }

        /// <summary>
        /// Copies the six values of each point unchanged into the force array, which has the same
        /// six-per-point layout as the native output.
        /// </summary>
        private static void UpdateForceArray(double[] forceArrays, int spLength, double[] beamForces)
        {
            int n = 0;
            for (int r = 0; r < spLength; r++)
            {
                forceArrays[n] = beamForces[r * 6];
                forceArrays[n + 1] = beamForces[r * 6 + 1];
                forceArrays[n + 2] = beamForces[r * 6 + 2];
                forceArrays[n + 3] = beamForces[r * 6 + 3];
                forceArrays[n + 4] = beamForces[r * 6 + 4];
                forceArrays[n + 5] = beamForces[r * 6 + 5];
                n += 6;
            }
        }

        /// <summary>
        /// Builds one matrix per unit-domain node and caches it. Later calls return the cached list
        /// until AreNodalTransformationMatricesComputed is cleared.
        /// </summary>
        public override List<SifApi.Core.TransformationMatrix> NodalTransformationMatrices()
        {
            if (AreNodalTransformationMatricesComputed)
            {
                return NodalTransformationMatricesBackingField;
            }

            // The tangent is taken from NodeCoordinates, so the matrices cannot be built before
            // the coordinates are assigned.
            if (AreNodalCoordinatesAssigned)
            {
                List<SifApi.Core.TransformationMatrix> transformationMatrices = new();

                var index = 0;
                // The orientation is picked by the node's position in the list.
                // UnitDomainNodeCoordinates therefore needs no more entries than the three held in
                // _crossSectionOrientation.
                foreach (var point in UnitDomainNodeCoordinates)
                {
                    transformationMatrices.Add(TransformationMatrixInAPoint(
                        ElementType, IsStandIn, point, BasisFunctions, NodeCoordinates,
                        _crossSectionOrientation[index++]));
                }
                // The list is stored before the flag is set, so a true flag always has a list to
                // return.
                NodalTransformationMatricesBackingField = transformationMatrices;
                AreNodalTransformationMatricesComputed = true;
                return NodalTransformationMatricesBackingField;
            }

            throw new ApplicationException("SesamCoreElementBtss.NodalTransformationMatrices -- " +
                                           "nodal coordinates are not assigned");
        }

        // Determines the element matrix in a result point, SesamCoreElement.Delta must be properly set.
        public override SifApi.Core.TransformationMatrix
            ResultPointTransformationMatrix(SifApi.Core.Point point, List<SifApi.Core.TransformationMatrix> nodalTransformationMatrices)
        {
            // The coordinates check comes before the count check, so unassigned coordinates
            // produce their own error message whatever the list length.
            if (AreNodalCoordinatesAssigned)
            {
                // Only the three-node layout is accepted, and every result point reuses one of the
                // nodal matrices rather than building a new one.
                if (nodalTransformationMatrices.Count == 3)
                {
                    // Three nodal transformation matrices.
                    int selectedNode = SifApi.Core.BeamResultPoint.SelectNode(point.X, _delta);
                    // SelectNode results 1 and 3 map to the end-node matrices, and every other
                    // value maps to the middle matrix.
                    switch (selectedNode)
                    {
                        case 1:
                            return nodalTransformationMatrices[0]; // Node 1
                        case 3:
                            return nodalTransformationMatrices[2]; // Node 3
                        default:
                            return nodalTransformationMatrices[1]; // Node 2
                    }
                }
                throw new ApplicationException(
                    "SesamCoreElementBtss.ResultPointTransformationMatrix -- Illegal number of node transformation matrices, count = " +
                    nodalTransformationMatrices.Count.ToString(CultureInfo.InvariantCulture));
            }
            throw new ApplicationException(
                "SesamCoreElementBtss.ResultPointTransformationMatrix -- nodal coordinates are not assigned");
        }

        /// <summary>
        /// Returns the section, orientation and eccentricity of the node that represents the point.
        /// A new FiniteElementBeamProperty is created on each call.
        /// </summary>
        public override SifApi.AnalysisModel.IFiniteElementBeamProperty BeamPropertyInAPoint(SifApi.Core.Point point)
        {
            int selectedNode;
            if (IsStandIn && ElementType == SifApi.Core.CoreDefinitions.SesamFiniteElementType.BeamStructuralSolidShell)
            {
                // Axisymmetric BEAST, the parameter "point" is a point in the line between the centroids of the FINELT
                // element being a "stand in" element for an axisymmetric BEAST. The "point" is identical to one of the
                // two nodes in the finite element.

                if (point.X < 0)
                {
                    // The first node in the element is located at an area coordinate -1.0.
                    selectedNode = 1;
                }
                else
                {
                    // The second node in the element is located at an area coordinate 1.0.
                    selectedNode = 2;
                }
            }
            else
            {
                // Regular BTSS cross-section property, "point" is located in a result point.
                selectedNode = SifApi.Core.BeamResultPoint.SelectNode(point.X, _delta);
            }
            switch (selectedNode)
            {
                case 1:
                    return new FiniteElementBeamProperty(_nodalSection, _crossSectionOrientation[0],
                        new Core.Point(-1, _eccx[0], _eccy[0], _eccz[0],
                            Core.Point.PointType.NodalEccentricity));
                case 3:
                    return new FiniteElementBeamProperty(_nodalSection, _crossSectionOrientation[2],
                        new Core.Point(-1, _eccx[2], _eccy[2], _eccz[2],
                            Core.Point.PointType.NodalEccentricity));
                default:
                    return new FiniteElementBeamProperty(_nodalSection, _crossSectionOrientation[1],
                        new Core.Point(-1, _eccx[1], _eccy[1], _eccz[1],
                            Core.Point.PointType.NodalEccentricity));
            }
        }

        public override bool IsStandIn { get; }

        private static SifApi.Core.TransformationMatrix TransformationMatrixInAPoint(
            SifApi.Core.CoreDefinitions.SesamFiniteElementType elementType,
            bool isStandIn, 
            Core.Point point,
            Helper.IBasisFunctions basisFunctions,
            List<Core.Point> nodeCoordinates, 
            Core.Point crossSectionOrientation)
        {
            Core.Point xAxis, yAxis, zAxis;
            if (elementType == SifApi.Core.CoreDefinitions.SesamFiniteElementType.BeamStructuralSolidShell &&
                isStandIn)
            {
                // A stand in element located between the centroids in an axisymmetric BEAST.
                xAxis = Core.PointAlgorithms.GetNormalizedVector(nodeCoordinates[0], nodeCoordinates[1]);
            }
            else
            {
                // Regular element, the tangent is the curve direction at a point.
                basisFunctions.TangentVectors(out var tangentXi1, out _, point, nodeCoordinates);
                xAxis = Core.PointAlgorithms.Normalize(tangentXi1);
            }
            
            // The orientation vector gives a first local z, which is afterwards made perpendicular
            // to x as z = x × y. Local
            // y = z × x is then normalised, so an orientation parallel to the tangent gives a zero
            // cross product.
            zAxis = Core.PointAlgorithms.Normalize(crossSectionOrientation); // Local Z axis.
            // For example, x=(1,0,0) with orientation (0,0,1) gives y = z×x = (0,1,0), and then z
            // = x×y = (0,0,1).
            yAxis = // Local Y axis.
                Core.PointAlgorithms.Normalize(
                    Core.PointAlgorithms.CrossProduct(zAxis, xAxis));
            zAxis = Core.PointAlgorithms.Normalize(
                Core.PointAlgorithms.CrossProduct(xAxis, yAxis)); // Local Z axis, orthogonal to x and y.
            // The point's Id is carried into the matrix, so each matrix can be matched to the node
            // or result point it was built for.
            return new SifApi.Core.TransformationMatrix(point.Id,
                new[]
                {
                    xAxis.X, xAxis.Y, xAxis.Z, yAxis.X, yAxis.Y, yAxis.Z, zAxis.X, zAxis.Y, zAxis.Z
                }, true);
        }

        /// <summary>
        /// Repeats one component of the first point three times. For example, an eccentricity (0.1,
        /// 0, 0.2) with index 2 gives {0.2, 0.2, 0.2}.
        /// </summary>
        private static double[] GetNodalVectorFromPointListOne2Three(List<Core.Point> points, int index)
        {
            double value = points[0].Xyz[index];
            return new double[] { value, value, value };
        }

        /// <summary>
        /// Collects one component of every point. The result has the same length as the list, so
        /// three nodes give three values.
        /// </summary>
        private static double[] GetNodalVectorFromPointList(List<Core.Point> points, int index)
        {
            double[] v = new double[points.Count];
            for (int c = 0; c < points.Count; c++)
            {
                v[c] = points[c].Xyz[index];
            }
            return v;
        }

        /// <summary>
        /// Immutable carrier for the nine per-component arrays. The arrays are stored by reference,
        /// so the element fields point to the same arrays that the prepare methods built.
        /// </summary>
        readonly struct BasicBeamDataContainer
        {
            public BasicBeamDataContainer(double[] x, double[] y, double[] z, double[] eccx, double[] eccy, 
                double[] eccz, double[] gunivecx, double[] gunivecy, double[] gunivecz)
            { 
                X = x;
                Y = y;
                Z = z;
                Eccx = eccx;
                Eccy = eccy;
                Eccz = eccz;
                Gunivecx = gunivecx;
                Gunivecy = gunivecy;
                Gunivecz = gunivecz;
            }

            public double[] X { get; }
            public double[] Y { get; }
            public double[] Z { get; }
            public double[] Eccx { get; }
            public double[] Eccy { get;  }
            public double[] Eccz { get; }
            public double[] Gunivecx { get; }
            public double[] Gunivecy { get; }
            public double[] Gunivecz { get; }
        }

        /// <summary>
        /// Converts three nodes into per-component arrays. Eccentricity may be null, empty, one
        /// entry or three entries, and orientation may be one entry or three entries.
        /// </summary>
        private static BasicBeamDataContainer PrepareForBtss(SifApi.Core.CoreDefinitions.SesamFiniteElementType elementType,
            List<Core.Point> nodeCoordinates, List<Core.Point> nodalEccentricities, List<Core.Point> crossSectionOrientation)
        {
            double[] x, y, z;
            // Two-node and four-node lists both fall into the exception below. This path requires
            // exactly three nodes.
            if (nodeCoordinates.Count == 3)
            {
                // Element with three nodes, coordinates for node 1 and 3 from user
                // coordinate for node 2 (mid-node) computed by BTSS
                x = GetNodalVectorFromPointList(nodeCoordinates, 0);
                y = GetNodalVectorFromPointList(nodeCoordinates, 1);
                z = GetNodalVectorFromPointList(nodeCoordinates, 2);
            }
            else
            {
                throw new ApplicationException(
                    "SesamCoreElementBtss.PrepareForBTSS -- Illegal #coordinates for element type = " +
                    elementType + ", #coordinates = " +
                    nodeCoordinates.Count.ToString(CultureInfo.InvariantCulture));
            }
            double[] eccx, eccy, eccz;
            // Null and empty eccentricity lists both give three zero offsets, so the native call
            // always receives arrays of length three.
            if (nodalEccentricities == null)
            {
                // Element eccentricity in three points are not defined.
                eccx = new double[3];
                eccy = new double[3];
                eccz = new double[3];
            }
            else if (nodalEccentricities.Count == 0)
            {
                // Element eccentricity in three points are not defined, empty vector.
                eccx = new double[3];
                eccy = new double[3];
                eccz = new double[3];
            }
            else if (nodalEccentricities.Count == 1)
            {
                // Element eccentricity in one point assumes constant value for node 1-3.
                eccx = GetNodalVectorFromPointListOne2Three(nodalEccentricities, 0);
                eccy = GetNodalVectorFromPointListOne2Three(nodalEccentricities, 1);
                eccz = GetNodalVectorFromPointListOne2Three(nodalEccentricities, 2);
            }
            else if (nodalEccentricities.Count == 3)
            {
                eccx = GetNodalVectorFromPointList(nodalEccentricities, 0);
                eccy = GetNodalVectorFromPointList(nodalEccentricities, 1);
                eccz = GetNodalVectorFromPointList(nodalEccentricities, 2);
            }
            else
            {
                // Reached for two entries or for more than three entries, since neither per-end
                // nor partial eccentricity is accepted here.
                throw new ApplicationException(
                    "SesamCoreElementBtss.PrepareForBTSS -- Illegal #nodalEccentricities for element type = " +
                    elementType + ", #nodalEccentricities = " +
                    nodalEccentricities.Count.ToString(CultureInfo.InvariantCulture));
            }
            double[] gunivecx, gunivecy, gunivecz;
            // A single orientation is repeated for all three nodes. Three orientations are used
            // node by node.
            if (crossSectionOrientation.Count == 1)
            {
                gunivecx = GetNodalVectorFromPointListOne2Three(crossSectionOrientation, 0);
                gunivecy = GetNodalVectorFromPointListOne2Three(crossSectionOrientation, 1);
                gunivecz = GetNodalVectorFromPointListOne2Three(crossSectionOrientation, 2);
            }
            else if (crossSectionOrientation.Count == 3)
            {
                gunivecx = GetNodalVectorFromPointList(crossSectionOrientation, 0);
                gunivecy = GetNodalVectorFromPointList(crossSectionOrientation, 1);
                gunivecz = GetNodalVectorFromPointList(crossSectionOrientation, 2);
            }
            else
            {
                throw new ApplicationException(
                    "SesamCoreElementBtss.PrepareForBTSS -- Illegal #crossSectionOrientation for element type = " +
                    elementType + ", #crossSectionOrientation = " +
                    crossSectionOrientation.Count.ToString(CultureInfo.InvariantCulture));
            }
            return new BasicBeamDataContainer(x, y, z, eccx, eccy, eccz, gunivecx, gunivecy, gunivecz);
        }

        private static (BasicBeamDataContainer,List<Core.Point>) PrepareForBeasUsingBeas(
            SifApi.Core.CoreDefinitions.SesamFiniteElementType elementType,
            List<Core.Point> nodeCoordinates, List<Core.Point> nodalEccentricities, List<Core.Point> crossSectionOrientation)
        {
            List<Core.Point> beasCoordinates;
            double[] x, y, z;

            if (nodeCoordinates.Count == 2 )
            {
                // Element with two nodes, the coordinates of the two centroids are used as they are.
                x = new double[] { nodeCoordinates[0].X, nodeCoordinates[1].X };
                y = new double[] { nodeCoordinates[0].Y, nodeCoordinates[1].Y };
                z = new double[] { nodeCoordinates[0].Z, nodeCoordinates[1].Z };
                beasCoordinates = new List<Core.Point>(2) { nodeCoordinates[0], nodeCoordinates[1] };
            }
            else
            {
                throw new ApplicationException(
                    "SesamCoreElementBtss.PrepareForBeasUsingBeas -- Illegal #coordinates for element type = " +
                    elementType + ", #coordinates = " +
                    nodeCoordinates.Count.ToString(CultureInfo.InvariantCulture));
            }
            double[] eccx, eccy, eccz;
            // Null gives zero offsets at both ends. Counts of 0 or more than 2 also end in zeros,
            // in the final else below, instead of throwing.
            if (nodalEccentricities == null)
            {
                // Element eccentricity in the two centroids is not defined.
                eccx = new double[2];
                eccy = new double[2];
                eccz = new double[2];
            }
            else if (nodalEccentricities.Count == 1 || nodalEccentricities.Count == 2)
            {
                eccx = new double[2];
                eccy = new double[2];
                eccz = new double[2];
                if (nodalEccentricities.Count == 1)
                {
                    // Element eccentricity defined in one point assumes constant value.
                    eccx[0] = nodalEccentricities[0].X;
                    eccx[1] = nodalEccentricities[0].X;
                    eccy[0] = nodalEccentricities[0].Y;
                    eccy[1] = nodalEccentricities[0].Y;
                    eccz[0] = nodalEccentricities[0].Z;
                    eccz[1] = nodalEccentricities[0].Z;
                }
                else
                {
                    // Element eccentricity defined at both ends of the beam.
                    eccx[0] = nodalEccentricities[0].X;
                    eccx[1] = nodalEccentricities[1].X;
                    eccy[0] = nodalEccentricities[0].Y;
                    eccy[1] = nodalEccentricities[1].Y;
                    eccz[0] = nodalEccentricities[0].Z;
                    eccz[1] = nodalEccentricities[1].Z;
                }
            }
            else
            {
                // Any other count, including an empty list, lands here and is treated as no
                // eccentricity.
                eccx = new double[2];
                eccy = new double[2];
                eccz = new double[2];
            }
            double[] gunivecx, gunivecy, gunivecz;

            // Only the first orientation is used. Each orientation array has a single entry, not
            // one entry per node.
            if (crossSectionOrientation.Count > 0)
            {
                gunivecx = new double[] { crossSectionOrientation[0].X };
                gunivecy = new double[] { crossSectionOrientation[0].Y };
                gunivecz = new double[] { crossSectionOrientation[0].Z };
            }
            else
            {
                throw new ApplicationException(
                    "SesamCoreElementBtss.PrepareForBeasUsingBeas -- Illegal #crossSectionOrientation for element type = " +
                    elementType + ", #crossSectionOrientation = " +
                    crossSectionOrientation.Count.ToString(CultureInfo.InvariantCulture));
            }
            // The coordinate list is returned together with the data so that the caller can
            // replace NodeCoordinates with the two centroids.
            return (new BasicBeamDataContainer(x, y, z, eccx, eccy, eccz, gunivecx, gunivecy, gunivecz), beasCoordinates);
        }

        /// <summary>
        /// Two-node preparation that adds a midpoint, giving three points: first centroid, average
        /// of the two centroids, second centroid.
        /// </summary>
        private static (BasicBeamDataContainer,List<Core.Point>) PrepareForBeas(
            SifApi.Core.CoreDefinitions.SesamFiniteElementType elementType,
            List<Core.Point> nodeCoordinates, List<Core.Point> nodalEccentricities, List<Core.Point> crossSectionOrientation)
        {
            List<Core.Point> beasCoordinates;
            double[] x, y, z;

            // For example, centroids at x=0 and x=4 give points at 0, 2 and 4.
            if (nodeCoordinates.Count == 2 )
            {
                // Element with two nodes, the coordinates for the point between the centroids are interpolated.
                Core.Point centroidMidPoint = new Core.Point(-1, 0.5 * (nodeCoordinates[0].X + nodeCoordinates[1].X),
                    0.5 * (nodeCoordinates[0].Y + nodeCoordinates[1].Y),
                    0.5 * (nodeCoordinates[0].Z + nodeCoordinates[1].Z), Core.Point.PointType.NoPointType);
                beasCoordinates = new List<Core.Point>() { nodeCoordinates[0], centroidMidPoint, nodeCoordinates[1] };
                // Coordinates for each of the three points
                
                x = GetNodalVectorFromPointList(beasCoordinates, 0);
                y = GetNodalVectorFromPointList(beasCoordinates, 1);
                z = GetNodalVectorFromPointList(beasCoordinates, 2);
            }
            else
            {
                throw new ApplicationException(
                    "SesamCoreElementBtss.PrepareForBeas -- Illegal #coordinates for element type = " +
                    elementType + ", #coordinates = " +
                    nodeCoordinates.Count.ToString(CultureInfo.InvariantCulture));
            }
            double[] eccx, eccy, eccz;
            // Null gives three zero offsets, and counts of 0 or more than 2 give zeros in the
            // final else.
            if (nodalEccentricities == null)
            {
                // Element eccentricity in three points is not defined.
                eccx = new double[3];
                eccy = new double[3];
                eccz = new double[3];
            }
            else if (nodalEccentricities.Count == 1 || nodalEccentricities.Count == 2)
            {
                eccx = new double[3];
                eccy = new double[3];
                eccz = new double[3];
                if (nodalEccentricities.Count == 1)
                {
                    // Element eccentricity defined in one point assumes constant value.
                    eccx[0] = nodalEccentricities[0].X;
                    eccx[1] = nodalEccentricities[0].X;
                    eccx[2] = nodalEccentricities[0].X;
                    eccy[0] = nodalEccentricities[0].Y;
                    eccy[1] = nodalEccentricities[0].Y;
                    eccy[2] = nodalEccentricities[0].Y;
                    eccz[0] = nodalEccentricities[0].Z;
                    eccz[1] = nodalEccentricities[0].Z;
                    eccz[2] = nodalEccentricities[0].Z;
                }
                else
                {
                    // Element eccentricity defined at both ends of the beam and computed in the middle.
                    eccx[0] = nodalEccentricities[0].X;
                    // The middle eccentricity is the average of the two ends. For example, end X
                    // values of 0 and 0.4 give 0.2 in the middle.
                    eccx[1] = 0.5 * (nodalEccentricities[0].X + nodalEccentricities[1].X);
                    eccx[2] = nodalEccentricities[1].X;
                    eccy[0] = nodalEccentricities[0].Y;
                    eccy[1] = 0.5 * (nodalEccentricities[0].Y + nodalEccentricities[1].Y);
                    eccy[2] = nodalEccentricities[1].Y;
                    eccz[0] = nodalEccentricities[0].Z;
                    eccz[1] = 0.5 * (nodalEccentricities[0].Z + nodalEccentricities[1].Z);
                    eccz[2] = nodalEccentricities[1].Z;
                }
            }
            else
            {
                // Any other count, including an empty list, is treated as no eccentricity at all
                // three points.
                eccx = new double[3];
                eccy = new double[3];
                eccz = new double[3];
            }
            double[] gunivecx, gunivecy, gunivecz;

            // The first orientation vector is repeated for all three points. Further entries are
            // ignored.
            if (crossSectionOrientation.Count > 0)
            {
                gunivecx = new double[] {
                    crossSectionOrientation[0].X, crossSectionOrientation[0].X, crossSectionOrientation[0].X
                };
                gunivecy = new double[] {
                    crossSectionOrientation[0].Y, crossSectionOrientation[0].Y, crossSectionOrientation[0].Y
                };
                gunivecz = new double[] {
                    crossSectionOrientation[0].Z, crossSectionOrientation[0].Z, crossSectionOrientation[0].Z
                };
            }
            else
            {
                throw new ApplicationException(
                    "SesamCoreElementBtss.PrepareForBeas -- Illegal #crossSectionOrientation for element type = " +
                    elementType + ", #crossSectionOrientation = " +
                    crossSectionOrientation.Count.ToString(CultureInfo.InvariantCulture));
            }
            // The returned list has three points, while nodeCoordinates held two.
            return (new BasicBeamDataContainer(x, y, z, eccx, eccy, eccz, gunivecx, gunivecy, gunivecz), beasCoordinates);
        }
    }
}
