/*
 * Computes stress and, where the element provides them, force results at chosen points of one
 * finite element from its nodal displacements, and builds the matching result-layout description.
 * All stress overloads funnel into ResultPointStressesLocal. It packs the node displacements into
 * flat arrays and, if the element asks for it, turns them into local and possibly warp-purged
 * vectors. It then has the element compute real results, and imaginary ones when complex input was
 * seen, and finally splits the flat result arrays per point, sorted by point Id. The
 * _complexResult flag is set while packing, read by every later step and reset at the end of each
 * computation, so those steps must run in that order within one call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;



namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public partial class SesamCoreElementStressComputer : ISesamCoreElementStressComputer
    {
        /// <summary>
        /// True only when every node displacement of the current call is complex. Set in
        /// AssignTheDisplacements, it gates the transformation, computation and copying of
        /// imaginary parts, and is reset to false after each stress computation.
        /// </summary>
        private bool _complexResult;

        public SesamCoreElementStressComputer(ISesamCoreElement sesamCoreElement, ISesamCoreMaterial sesamCoreMaterial)
        {
            _complexResult = false;
            SesamCoreElement = sesamCoreElement;
            SesamCoreMaterial = sesamCoreMaterial;
        }

        public SesamFiniteElementType ElementType 
            => SesamCoreElement.ElementType;

        public ISesamCoreElement SesamCoreElement { get; }
        public ISesamCoreMaterial SesamCoreMaterial { get; }

        /// <summary>
        /// The point is wrapped in a list, and the first entry of the Id-sorted result is returned.
        /// That is the lowest-Id result point the element produced.
        /// </summary>
        public IElementStressAndForce ResultPointStresses(Point point, List<INodeDisplacement> globalDisplacements)
        {
            var list = new List<Point> { point };
            return ResultPointStressesLocal(list, globalDisplacements)[0];
        }

        /// <summary>
        /// Line-and-side extraction. When both are given, the stress option must be
        /// InterpolatedOnLine or ExtrapolatedFromGaussPoints, or the local overload throws.
        /// </summary>
        public List<IElementStressAndForce> ResultPointStresses(List<Point> points, ElementLine line, ElementSide side,
            List<INodeDisplacement> nodeDisplacements, ElementLineStressOption stressOption)
        {
            return ResultPointStressesLocal(points, nodeDisplacements, line, side, stressOption);
        }
        public List<IElementStressAndForce> ResultPointStresses(List<Point> points, 
            ElementLine lineA, ElementLine lineB, 
            ElementLineCode lineCodeA, ElementLineCode lineCodeB, 
            ElementSide side,
            List<INodeDisplacement> nodeDisplacements, 
            ElementLineStressOption stressOption)
        {
            return ResultPointStressesLocal(points, nodeDisplacements, lineA, lineB, lineCodeA, lineCodeB, side, stressOption);
        }

        /// <summary>
        /// Uses the sentinel defaults of the local overload, so no line or side is applied and the
        /// element computes directly at the points.
        /// </summary>
        public List<IElementStressAndForce> ResultPointStresses(List<Point> points, List<INodeDisplacement> globalDisplacements)
        {
            return ResultPointStressesLocal(points, globalDisplacements);
        }

        /// <summary>
        /// The dimension code from CodeIjkdim depends on the three index arrays returned by
        /// CreateRdielcorArray, so that call must come first. The same code then feeds both the
        /// coordinate factory and the points array, keeping the two layouts consistent. Result
        /// points here are described by the element's regular ijk planes.
        /// </summary>
        public IElementStressResultSpecification ResultPointSpecification(List<Point> points)
        {
            Rdielcor.CreateRdielcorArray(SesamCoreElement.ElementNumber, points, out var diellArray, 
                out var intsJ, out var intsK, out var ints);
            var rdieldim = Rdpoints.CodeIjkdim(ints, intsK, intsJ);
            var coords = ElementResultPointCoordinatesFactory.Create(diellArray, SesamCoreElement.ElementType, rdieldim);

            var planes = SesamCoreElement.TheRegularIjkPlanesInGlobalCoordinates(points);
            Rdpoints.CreateRdpointsArray(1, SesamCoreElement.ElementNumber, SesamCoreElement.ElementNumber, SesamCoreElement.ElementType, points.Count, rdieldim, planes, SesamCoreElement.ResultPointTransformationMatrices(points), out var rdpointArray);

            var ptsDef = ElementResultPointDefinitionFactory.Create(rdpointArray);
            var componentSpecification =SesamCoreElement.StressComponentSpecification();
            Rdstress.CreateRdstressArray(SesamCoreElement.ElementNumber, componentSpecification, out var rdstressArray);

            var stressCompDef = StressComponentDefinitionFactory.Create(rdstressArray);

            return ElementStressResultSpecificationFactory.Create(ptsDef, coords, stressCompDef);
        }


        /// <summary>
        /// Same layout steps as ResultPointSpecification, except that the planes argument is a flat
        /// Id, X, Y, Z list built from the points' global coordinates rather than the element's
        /// regular ijk planes.
        /// </summary>
        public IElementStressResultSpecification ResultPointSpecificationSesamCore(List<Point> point)
        {
            Rdielcor.CreateRdielcorArray(SesamCoreElement.ElementNumber, point, out var diellArray,
                out var intsJ, out var intsK, out var ints);
            var rdieldim = Rdpoints.CodeIjkdim(ints, intsK, intsJ);
            var coords = ElementResultPointCoordinatesFactory.Create(diellArray, SesamCoreElement.ElementType, rdieldim);

            var globalPts = SesamCoreElement.ResultPointGlobalCoordinates(point);
            // For example, two points give a list of eight doubles: Id1, X1, Y1, Z1, Id2, X2, Y2,
            // Z2.
            var planes = CreateNonStandardResultPoints(globalPts);
            Rdpoints.CreateRdpointsArray(1, SesamCoreElement.ElementNumber, SesamCoreElement.ElementNumber, 
                SesamCoreElement.ElementType, point.Count, 
                rdieldim, planes, SesamCoreElement.ResultPointTransformationMatrices(point), out var rdpointArray);

            var ptsDef = ElementResultPointDefinitionFactory.Create(rdpointArray);
            var componentSpecification = SesamCoreElement.StressComponentSpecification();
            Rdstress.CreateRdstressArray(SesamCoreElement.ElementNumber, componentSpecification, out var rdstressArray);

            var stressCompDef = StressComponentDefinitionFactory.Create(rdstressArray);

            return ElementStressResultSpecificationFactory.Create(ptsDef, coords, stressCompDef);
        }

        public List<Point> NodeCoordinates => SesamCoreElement.NodeCoordinates;

        public List<INodeDisplacement> Add6DofMidNodeDisplacement(IReadOnlyList<INodeDisplacement> displacements)
        {
            return AddMidNodeDisplacement(displacements);
        }
        /// <summary>
        /// Expands a two-node beam to three nodes: end 1, an interpolated midpoint, end 2, in that
        /// order. Each new displacement is created with a null first argument, and any other node
        /// count throws.
        /// </summary>
        public static List<INodeDisplacement> AddMidNodeDisplacement(IReadOnlyList<INodeDisplacement> displacements)
        {
            if (displacements.Count != 2)
                throw new ApplicationException("SesamCoreElementStressComputer.Add6DofMidNodeDisplacement -- Only 2-noded beams are supported.");

            // Both nodes must be complex or both real; a mix throws, since averaging needs
            // matching parts.
            var requireComplexConjugate = false;
            if (displacements[0].Complex && displacements[1].Complex) requireComplexConjugate = true;
            else if (!displacements[0].Complex && !displacements[1].Complex) requireComplexConjugate = false;
            else
                throw new ApplicationException("SesamCoreElementStressComputer.Add6DofMidNodeDisplacement -- A mix between real and complex results, aborts.");

            // Real and imaginary parts are averaged separately, so the midpoint's complex value is
            // the mean of the two end values.
            if (requireComplexConjugate)
                return new List<INodeDisplacement>
                {
                    Get6DofNodeDisplacementComplex(displacements[0].NodeResultsReal, displacements[0].NodeResultsImag),
                    Get6DofNodeDisplacementComplex(Get6DofMidNodeDisplacement(displacements[0].NodeResultsReal, displacements[1].NodeResultsReal), Get6DofMidNodeDisplacement(displacements[0].NodeResultsImag, displacements[1].NodeResultsImag)),
                    Get6DofNodeDisplacementComplex(displacements[1].NodeResultsReal, displacements[1].NodeResultsImag)
                };

            return new List<INodeDisplacement>
            {
                Get6DofNodeDisplacementReal(displacements[0].NodeResultsReal),
                Get6DofNodeDisplacementReal(Get6DofMidNodeDisplacement(displacements[0].NodeResultsReal, displacements[1].NodeResultsReal)),
                Get6DofNodeDisplacementReal(displacements[1].NodeResultsReal)
            };
        }



        private static INodeDisplacement Get6DofNodeDisplacementReal(double[] real) =>
            NodeResultFactory.CreateDisplacement(null, real);

        private static INodeDisplacement Get6DofNodeDisplacementComplex(double[] real, double[] imag) =>
            NodeResultFactory.CreateDisplacement(null, real, imag);

        /// <summary>
        /// Only the first six entries of each input are read and averaged, so both must hold at
        /// least six values. For example, 2.0 and 4.0 in entry 0 give 3.0.
        /// </summary>
        private static double[] Get6DofMidNodeDisplacement(IReadOnlyList<double> disp1, IReadOnlyList<double> disp2)
        {
            return new double[]
            {
                (disp1[0] + disp2[0])*0.50,
                (disp1[1] + disp2[1])*0.50,
                (disp1[2] + disp2[2])*0.50,
                (disp1[3] + disp2[3])*0.50,
                (disp1[4] + disp2[4])*0.50,
                (disp1[5] + disp2[5])*0.50
            };
        }
        private List<double> CreateNonStandardResultPoints(List<Point> globalCoordinates)
        {
            var points = new List<double>();
            foreach (var point in globalCoordinates)
            {
                points.Add(point.Id);
                points.Add(point.X);
                points.Add(point.Y);
                points.Add(point.Z);
            }
            return points;
        }
        /// <summary>
        /// Two-line variant of the local computation, with the same steps: pack or transform the
        /// displacements, compute the real results, compute the imaginary results only when
        /// _complexResult is set, pack per point and reset the flag.
        /// </summary>
        private List<IElementStressAndForce> ResultPointStressesLocal(List<Point> point, List<INodeDisplacement> globalDisplacements,
            ElementLine lineA, ElementLine lineB,
            ElementLineCode lineCodeA, ElementLineCode lineCodeB,
            ElementSide side,
            ElementLineStressOption stressOption)
        {
            //
            // Assign the element nodal displacements and compute the local displacement vector
            //
            double[] localDisplacements;
            double[] localDisplacementsImag;
            // Elements that do not want local displacements get the packed global arrays
            // unchanged. Otherwise the arrays are transformed to local coordinates, and possibly
            // warp-purged.
            if (!SesamCoreElement.DisplacementsInLocalCoordinatesForStresses)
            {
                (localDisplacements, localDisplacementsImag) = AssignTheDisplacements(globalDisplacements);
            }
            else
            {
                (localDisplacements, localDisplacementsImag) = ComputeTheLocalDisplacements(globalDisplacements);
            }

            var stressesAndForcesReal = SesamCoreElement.ComputeTheFiniteElementStresses(SesamCoreMaterial, point, lineA, lineB, lineCodeA, lineCodeB, side, stressOption, localDisplacements);
            // A null imaginary result tells the packing step that the results are real-only.
            IBasicElementResult stressesAndForcesImag = null;
            if (_complexResult)
            {
                stressesAndForcesImag = SesamCoreElement.ComputeTheFiniteElementStresses(SesamCoreMaterial, point, lineA, lineB, lineCodeA, lineCodeB, side, stressOption, localDisplacementsImag);
            }

            var results = AddTheResultPointStresses(stressesAndForcesReal, stressesAndForcesImag);
            // The flag is cleared only after packing, because AddTheResultPointStresses still
            // reads it to build each result.
            _complexResult = false;
            return results;
        }

        /// <summary>
        /// A value of -1 cast to ElementLine or ElementSide is a sentinel for "not given". Both
        /// must be set to take the line path.
        /// </summary>
        private List<IElementStressAndForce> ResultPointStressesLocal(List<Point> point, List<INodeDisplacement> globalDisplacements,
            ElementLine line = (ElementLine)(-1), ElementSide side = (ElementSide)(-1),
            ElementLineStressOption stressOption = ElementLineStressOption.InterpolatedOnLine)
        {
            //
            // Assign the element nodal displacements and compute the local displacement vector
            //
            double[] localDisplacements;
            double[] localDisplacementsImag;
            if (!SesamCoreElement.DisplacementsInLocalCoordinatesForStresses)
            {
                (localDisplacements, localDisplacementsImag) = AssignTheDisplacements(globalDisplacements);
            }
            else
            {
                (localDisplacements, localDisplacementsImag) = ComputeTheLocalDisplacements(globalDisplacements);
            }


            IBasicElementResult stressesAndForcesReal;
            IBasicElementResult stressesAndForcesImag = null;
            // If only one of line and side is given, the general point computation below is used
            // and stressOption is ignored.
            if (line != (ElementLine)(-1) && side != (ElementSide)(-1))  
            {
                if (stressOption == ElementLineStressOption.InterpolatedOnLine ||
                    stressOption == ElementLineStressOption.ExtrapolatedFromGaussPoints)
                {
                    stressesAndForcesReal = SesamCoreElement.ComputeTheFiniteElementStresses(SesamCoreMaterial, point,
                        line, side, stressOption, localDisplacements);
                    if (_complexResult)
                    {
                        stressesAndForcesImag = SesamCoreElement.ComputeTheFiniteElementStresses(SesamCoreMaterial, point,
                            line, side, stressOption, localDisplacementsImag);
                    }
                }
                else
                {
                    throw new ApplicationException("SesamCoreElementStressComputer.ResultPointStressesLocal -- Illegal stress point option for stress extraction = " + stressOption);
                }
            }
            else
            {
                stressesAndForcesReal = SesamCoreElement.ComputeTheFiniteElementStresses(SesamCoreMaterial, point,  
                    localDisplacements, true);
                if (_complexResult)
                {
                    stressesAndForcesImag = SesamCoreElement.ComputeTheFiniteElementStresses(SesamCoreMaterial, point,
                        localDisplacementsImag, true);
                }
            }

            var results = AddTheResultPointStresses(stressesAndForcesReal, stressesAndForcesImag);
            _complexResult = false;
            return results;
        }

        /// <summary>
        /// The element returns stresses as one flat array holding StressComponents.Length values
        /// per result point, in ResultPoints order, and forces likewise with their own component
        /// count. For example, with 3 points and 6 stress components, the second point reads
        /// Stress[6] to Stress[11].
        /// </summary>
        private List<IElementStressAndForce> AddTheResultPointStresses(IBasicElementResult stressesAndForcesReal, IBasicElementResult stressesAndForcesImag)
        {
            var stressResults = new List<IElementStressAndForce>(stressesAndForcesReal.ResultPoints.Count);
            int idxStressResult = 0;
            int idxForceResult = 0;
            foreach (var point in stressesAndForcesReal.ResultPoints)
            {
                var (stressRealArr, stressImagArr) = AddTheStressResults(idxStressResult, stressesAndForcesReal, stressesAndForcesImag);
                // Stress and force offsets advance separately because their component counts can
                // differ.
                idxStressResult += stressesAndForcesReal.StressComponents.Length;

                if (stressesAndForcesReal.ForcesAreComputed)
                {
                    var (forceRealArr, forceImagArr) = AddTheForceResults(idxForceResult, stressesAndForcesReal, stressesAndForcesImag);
                    idxForceResult += stressesAndForcesReal.ForceComponents.Length;
                    // _complexResult is still set here, so each result records whether it carries
                    // imaginary parts.
                    stressResults.Add(ElementStressAndForceFactory.Create(point, _complexResult,
                        stressesAndForcesReal.StressComponents, stressRealArr, stressImagArr,
                        stressesAndForcesReal.ForceComponents, forceRealArr, forceImagArr));
                }
                else
                {
                    stressResults.Add(ElementStressAndForceFactory.Create(point, _complexResult, 
                        stressesAndForcesReal.StressComponents, stressRealArr, stressImagArr));
                }
            }
            // Results are returned ordered by point Id, whatever order the element produced them
            // in.
            stressResults.Sort((s1, s2) =>
            {
                var pt1 = s1.Point;
                var id = pt1.Id;
                return id.CompareTo(s2.Point.Id);
            });

            return stressResults;
        }

        /// <summary>
        /// Copies one point's stress slice starting at idxStressResult. The imaginary result is
        /// read at the same offset, because it comes from the same element call layout. With no
        /// imaginary result, the imaginary array is empty.
        /// </summary>
        private (double[] realArr, double[] imagArr) AddTheStressResults( int idxStressResult, 
            IBasicElementResult stressesAndForcesReal, IBasicElementResult stressesAndForcesImag)
        {
            var realArr = new double[stressesAndForcesReal.StressComponents.Length];
            var imagArr = stressesAndForcesImag != null ? new double[stressesAndForcesReal.StressComponents.Length] : Array.Empty<double>();

            for (int i = 0; i < stressesAndForcesReal.StressComponents.Length; i++)
            {
                realArr[i] = stressesAndForcesReal.Stress[idxStressResult + i];
            }

            if (_complexResult && stressesAndForcesImag != null)
            {
                for (int i = 0; i < stressesAndForcesImag.StressComponents.Length; i++)
                {
                    imagArr[i] = stressesAndForcesImag.Stress[idxStressResult + i];
                }
            }

            return (realArr, imagArr);
        }
        /// <summary>
        /// Force counterpart of AddTheStressResults. The caller passes its force offset, not the
        /// stress offset, in idxStressResult.
        /// </summary>
        private (double[] realArr, double[] imagArr) AddTheForceResults(int idxStressResult,
            IBasicElementResult stressesAndForcesReal, IBasicElementResult stressesAndForcesImag)
        {
            var realArr = new double[stressesAndForcesReal.ForceComponents.Length];
            var imagArr = stressesAndForcesImag != null ? new double[stressesAndForcesReal.ForceComponents.Length] : Array.Empty<double>();

            for (int i = 0; i < stressesAndForcesReal.ForceComponents.Length; i++)
            {
                realArr[i] = stressesAndForcesReal.Force[idxStressResult + i];
            }

            if (_complexResult && stressesAndForcesImag != null)
            {
                for (int i = 0; i < stressesAndForcesImag.ForceComponents.Length; i++)
                {
                    imagArr[i] = stressesAndForcesImag.Force[idxStressResult + i];
                }
            }

            return (realArr, imagArr);
        }

        /// <summary>
        /// Elements that use the warping corrector get the local vector purged after
        /// transformation; all others get the plain local transform.
        /// </summary>
        private (double[] realDisp, double[] imagDisp) ComputeTheLocalDisplacements(List<INodeDisplacement> globalDisplacements)
        {
            if (!SesamCoreElement.UseTheWarpingCorrector)
            {
                return TheLocalDisp(globalDisplacements);
            }

            return TheLocalDispWarpCorrected(globalDisplacements);
        }

        /// <summary>
        /// The purge is applied to the real vector and, when complex, to the imaginary vector.
        /// Otherwise the empty imaginary array is passed on unchanged.
        /// </summary>
        private (double[] realDisp, double[] imagDisp) TheLocalDispWarpCorrected(List<INodeDisplacement> globalDisplacements)
        {
            var (localDisplacements, localDisplacementsImag) = TheLocalDisp(globalDisplacements);
            var localDisp = SesamCoreElement.ComputeThePurgedDisplacementVector(localDisplacements);
            if (_complexResult)
            {
                var localDispImag = SesamCoreElement.ComputeThePurgedDisplacementVector(localDisplacementsImag);
                return (localDisp, localDispImag);
            }
            return (localDisp, localDisplacementsImag);
        }

        /// <summary>
        /// AssignTheDisplacements must run first, because it sets _complexResult, which decides
        /// here whether the imaginary vector is transformed.
        /// </summary>
        private (double[] realDisp, double[] imagDisp) TheLocalDisp(List<INodeDisplacement> globalDisplacements)
        {
            var ( globalDisp, imagDisp ) = AssignTheDisplacements(globalDisplacements);
            var localDisp = SesamCoreElement.ComputeTheLocalDisplacementVector(globalDisp);
            if (_complexResult)
            {
                var localDispImag = SesamCoreElement.ComputeTheLocalDisplacementVector(imagDisp);
                return (localDisp, localDispImag);
            }
            return (localDisp, imagDisp);
        }

        /// <summary>
        /// First pass sizes the arrays; second pass copies each node's values in list order. For
        /// example, two nodes with six real values each give a 12-long array, with node 2 starting
        /// at index 6.
        /// </summary>
        private (double[] realDisp, double[] imagDisp) AssignTheDisplacements(List<INodeDisplacement> globalDisplacements)
        {
            int lengthReal = 0;
            int lengthImag = 0;
            int numComplexDisp = 0;
            for (int i = 0; i < globalDisplacements.Count; i++)
            {
                var nodeDisp = globalDisplacements[i];
                lengthReal += nodeDisp.NodeResultsReal.Length;

                if (nodeDisp.Complex)
                {
                    numComplexDisp++;
                    lengthImag += nodeDisp.NodeResultsImag.Length;
                }
            }

            var globalDispArr = new double[lengthReal];
            var globalDispArrImag = lengthImag > 0 ? new double[lengthImag] : Array.Empty<double>();
            
            int idxReal = 0;
            int idxImag = 0;
            for (int i = 0; i < globalDisplacements.Count; i++)
            {
                var nodeDisp = globalDisplacements[i];
               Array.Copy(nodeDisp.NodeResultsReal, 0, globalDispArr, idxReal, nodeDisp.NodeResultsReal.Length);
               idxReal +=  nodeDisp.NodeResultsReal.Length;
               if (nodeDisp.Complex)
               {
                   Array.Copy(nodeDisp.NodeResultsImag, 0, globalDispArrImag, idxImag, nodeDisp.NodeResultsImag.Length);
                   idxImag += nodeDisp.NodeResultsImag.Length;
               }
            }

            // A mix of complex and real nodes throws. An empty list gives zero complex nodes out
            // of zero, which sets the flag to true and returns empty arrays.
            _complexResult = numComplexDisp == globalDisplacements.Count;
            if (numComplexDisp == 0 || _complexResult)
                return (globalDispArr, globalDispArrImag);
            else
            {
                throw new ApplicationException("SesamCoreElementStressComputer.AssignTheDisplacements - inconsistent real and imag displacements.");
            }
        }

    }
}
