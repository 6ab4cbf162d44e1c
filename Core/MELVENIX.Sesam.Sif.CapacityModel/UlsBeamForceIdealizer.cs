/*
 * Reduces the on-axis stress and force results of a stiffener or girder to one constant beam force
 * record. CollectForceAndResultantContributions accepts exactly one stress point carrying one or
 * two elements. For each element it builds a BeamForceAndResultants whose forces are stress
 * components times section area, and whose eccentricity and orientation are rotated into local
 * coordinates. The UlsBeamForceIdealizer constructor then keeps the first force component and, for
 * two elements, averages that force and the six resultants into a single entry of
 * ConstantBeamForce. Imaginary parts follow the real parts whenever complex is true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;


namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// BeamForceAndResultants
    /// </summary>
    public readonly partial struct BeamForceAndResultants
    {
        /// <summary>
        /// Built from forcesReal, plus forcesImag in the second constructor; forcesReal has been
        /// checked to hold 1, 3 or 6 values before this is assigned.
        /// </summary>
        private readonly PairList<double> _forces;
        /// <summary>
        /// Built from resultantsReal, plus resultantsImag in the second constructor; resultantsReal
        /// must hold exactly six values.
        /// </summary>
        private readonly PairList<double> _resultants;

        /// <summary>
        /// BeamForceAndResultants
        /// </summary>
        /// <param name="complex"></param>
        /// <param name="finiteElementBeamProperty"></param>
        /// <param name="forcesReal"></param>
        /// <param name="forceComponentTags"></param>
        /// <param name="resultantsReal"></param>
        /// <param name="resultantComponents"></param>
        public BeamForceAndResultants(bool complex, IFiniteElementBeamProperty finiteElementBeamProperty,
                                      double[] forcesReal, RdforcesCompRef[] forceComponentTags,
                                      double[] resultantsReal, RdforcesCompRef[] resultantComponents)
        {
            Complex = complex;
            FiniteElementBeamProperty = finiteElementBeamProperty;
            // The count is checked before _forces is set, so a length other than 1, 3 or 6 throws
            // SesamCoreUlsCapacityModelException and no instance is built.
            NumberOfForceComponents = GetNumberOfForceComponents(forcesReal);
            _forces = new PairList<double>(forcesReal);
            ForceComponentTags = forceComponentTags;
            NumberOfResultantComponents = GetNumberOfResultantComponents(resultantsReal);
            _resultants = new PairList<double>(resultantsReal);
            ResultantComponents = resultantComponents;
        }

        /// <summary>
        /// Same as the first constructor, but also passes the imaginary arrays into the pair lists;
        /// counts are taken from the real arrays only, so this constructor does not check the
        /// imaginary lengths.
        /// </summary>
        public BeamForceAndResultants(bool complex, IFiniteElementBeamProperty finiteElementBeamProperty,
                                      double[] forcesReal, double[] forcesImag, RdforcesCompRef[] forceComponentTags,
                                      double[] resultantsReal, double[] resultantsImag, RdforcesCompRef[] resultantComponents)
        {
            Complex = complex;
            FiniteElementBeamProperty = finiteElementBeamProperty;
            NumberOfForceComponents = GetNumberOfForceComponents(forcesReal);
            _forces = new PairList<double>(forcesReal, forcesImag);
            ForceComponentTags = forceComponentTags;
            NumberOfResultantComponents = GetNumberOfResultantComponents(resultantsReal);
            _resultants = new PairList<double>(resultantsReal, resultantsImag);
            ResultantComponents = resultantComponents;
        }

        /// <summary>
        /// NumberOfForceComponents
        /// </summary>
        public int NumberOfForceComponents { get; }

        /// <summary>
        /// NumberOfResultantComponents
        /// </summary>
        public int NumberOfResultantComponents { get; }

        /// <summary>
        /// ForceComponentTags
        /// </summary>
        public RdforcesCompRef[] ForceComponentTags { get; }

        /// <summary>
        /// ResultantComponents
        /// </summary>
        public RdforcesCompRef[] ResultantComponents { get; }

        /// <summary>
        /// Input Complex
        /// </summary>
        public bool Complex { get; }

        /// <summary>
        /// OriginalBeamProperty
        /// </summary>
        public IFiniteElementBeamProperty FiniteElementBeamProperty { get; }

        // Section is already transformed to global coordinates

        /// <summary>
        /// BeamSection
        /// </summary>
        public INodalSection BeamSection => FiniteElementBeamProperty.Section;

        /// <summary>
        /// BeamOrientation
        /// </summary>
        public Point BeamOrientation => FiniteElementBeamProperty.Orientation;

        /// <summary>
        /// BeamEccentricity
        /// </summary>
        public Point BeamEccentricity => FiniteElementBeamProperty.Eccentricity;

        /// <summary>
        /// Accepts only 1, 3 or 6 entries and returns that same count; any other length, including
        /// 0, throws.
        /// </summary>
        private static int GetNumberOfForceComponents(IReadOnlyCollection<double> forcesReal)
        {
            if (forcesReal.Count == 1) return 1;
            if (forcesReal.Count == 3) return 3;
            if (forcesReal.Count == 6) return 6;

            throw new SesamCoreUlsCapacityModelException("BeamForceState.GetNumberOfForceComponents -- Illegal number of force components" +
                                                         ", number of components = " + forcesReal.Count
                                                                                                 .ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Resultants must be a full set of six values; any other length, including 0, throws.
        /// </summary>
        private static int GetNumberOfResultantComponents(IReadOnlyCollection<double> resultantsReal)
        {
            if (resultantsReal.Count == 6) return 6;

            throw new SesamCoreUlsCapacityModelException("BeamForceState.GetNumberOfResultantComponents -- Illegal number of resultant components" +
                                                         ", number of components = " + resultantsReal.Count
                                                                                                     .ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Builds a one-line diagnostic text of all fields. The Complex flag and the count are
        /// formatted with the invariant culture, and each array is joined with ", ".
        /// </summary>
        public static string ToString(BeamForceAndResultants beamForceState)
        {
            return "BeamForceState: " +
                   "Complex = " + beamForceState.Complex
                                                .ToString(CultureInfo.InvariantCulture) + "," +
                   " NumberOfForceComponents = " + beamForceState.NumberOfForceComponents
                                                                 .ToString(CultureInfo.InvariantCulture) + ", " +
                   "ForcesReal = " + string.Join(", ", beamForceState.ForcesReal) + ", ForcesImag = "
                   + string.Join(", ", beamForceState.ForcesImag) + "," +
                   " ForceComponentTags = " + string.Join(", ", beamForceState.ForceComponentTags) + ", " +
                   "ResultantsReal = " + string.Join(", ", beamForceState.ResultantsReal) + ", ResultantsImag = "
                   + string.Join(", ", beamForceState.ResultantsImag) + ", " +
                   "ResultantComponents = " + string.Join(", ", beamForceState.ResultantComponents);
        }
    }

    /// <summary>
    /// UlsForceIdealizer
    /// </summary>
    public class UlsBeamForceIdealizer : IUlsBeamForceIdealizer
    {
        /// <summary>
        /// Builds ConstantBeamForce at once from the inputs. On every path the list ends with zero
        /// entries or one entry.
        /// </summary>
        public UlsBeamForceIdealizer(double[] globalToLocalTransformation, bool complex
                                   , SortedDictionary<int, ISesamCoreElement> sortedListOfSesamCoreElements
                                   , SortedDictionary<UlsThisModelEnums.UlsAxisSide
                                   , SortedDictionary<double, List<IElementIdAndStressForce>>> listOfElementStressAndForce
                                   , SortedDictionary<int, int> internalExternalElementMap)
        {
            // Gives one entry per on-axis element, so one or two entries, or none when there is no
            // on-axis stress point.
            var beamForcesAndResultantsList = CollectForceAndResultantContributions(globalToLocalTransformation, complex
                                                                                  , sortedListOfSesamCoreElements, listOfElementStressAndForce
                                                                                  , internalExternalElementMap);

            // Only the first force tag of the first entry is kept, since the idealized force has a
            // single component.
            if (beamForcesAndResultantsList.Count > 0)
            {
                // All beams have the same component tags
                var forceComponentTags = new[] { beamForcesAndResultantsList[0].ForceComponentTags[0] };

                ConstantBeamForce = new List<BeamForceAndResultants>();

                // One element: its first force component becomes the constant force, and its
                // resultants pass through unchanged.
                if (beamForcesAndResultantsList.Count == 1)
                {
                    if (complex)
                    {
                        ConstantBeamForce.Add(new BeamForceAndResultants(
                                                  complex, beamForcesAndResultantsList[0].FiniteElementBeamProperty
                                                , new[] { beamForcesAndResultantsList[0].ForcesReal[0] }
                                                , new[] { beamForcesAndResultantsList[0].ForcesImag[0] }
                                                , forceComponentTags
                                                , beamForcesAndResultantsList[0].ResultantsReal, beamForcesAndResultantsList[0].ResultantsImag
                                                , beamForcesAndResultantsList[0].ResultantComponents));
                    }
                    else
                    {
                        ConstantBeamForce.Add(new BeamForceAndResultants(
                                                  complex, beamForcesAndResultantsList[0].FiniteElementBeamProperty
                                                , new[] { beamForcesAndResultantsList[0].ForcesReal[0] }
                                                , forceComponentTags
                                                , beamForcesAndResultantsList[0].ResultantsReal
                                                , beamForcesAndResultantsList[0].ResultantComponents));
                    }
                }
                else if (beamForcesAndResultantsList.Count == 2)
                {
                    // Two elements: the first force component and each resultant component are
                    // averaged. Example: real forces 10 and 14 give (10 + 14) * 0.5 = 12.
                    double realForceSum = 0;
                    double imagForceSum = 0;

                    int count = 0;
                    foreach (var beamForceAndResultants in beamForcesAndResultantsList)
                    {
                        realForceSum += beamForceAndResultants.ForcesReal[0];
                        if (complex) imagForceSum += beamForceAndResultants.ForcesImag[0];

                        count += 1;
                    }

                    if (count != 2)
                    {
                        throw new SesamCoreUlsCapacityModelException(
                            "UlsForceIdealizer.CollectForceContributions -- Illegal number of force components" +
                            ", number of components = " + count.ToString(CultureInfo.InvariantCulture)
                        );
                    }

                    // With count fixed at 2 this is 0.5, so multiplying a sum by it gives the mean
                    // of the two entries.
                    double reduction = 1.0 / Convert.ToDouble(count);

                    // Compute the real (and imaginary) part of the force constant
                    double[] realForces = new[] { realForceSum * reduction };

                    // Compute the real and imaginary parts of the resultant
                    int numberOfResultantComponents = beamForcesAndResultantsList[0].NumberOfResultantComponents;

                    // The length is taken from the first entry; both entries hold exactly six
                    // resultants because their constructor enforces it.
                    double[] realResultant = new double[numberOfResultantComponents];

                    foreach (var beamForcesAndResultants in beamForcesAndResultantsList)
                    {
                        for (int i = 0; i < numberOfResultantComponents; i++)
                            realResultant[i] += beamForcesAndResultants.ResultantsReal[i];
                    }

                    // Example: resultant values 4 and 6 sum to 10, and 10 * 0.5 gives 5.
                    for (int i = 0; i < numberOfResultantComponents; i++)
                        realResultant[i] *= reduction;

                    // Imaginary force and resultants are averaged the same way, and only when
                    // complex is true; otherwise the real-only constructor is used.
                    if (complex)
                    {
                        double[] imagForces = new[] { imagForceSum * reduction };

                        double[] imagResultant = new double[numberOfResultantComponents];

                        foreach (var beamForcesAndResultants in beamForcesAndResultantsList)
                        {
                            for (int i = 0; i < numberOfResultantComponents; i++)
                                imagResultant[i] += beamForcesAndResultants.ResultantsImag[i];
                        }

                        for (int i = 0; i < numberOfResultantComponents; i++)
                            imagResultant[i] *= reduction;

                        // The beam property of the first element is reused for the averaged
                        // record.
                        ConstantBeamForce.Add(new BeamForceAndResultants(
                                                  complex, beamForcesAndResultantsList[0].FiniteElementBeamProperty
                                                , realForces, imagForces, forceComponentTags, realResultant, imagResultant
                                                , beamForcesAndResultantsList[0].ResultantComponents
                                              ));
                    }
                    else
                    {
                        ConstantBeamForce.Add(new BeamForceAndResultants(
                                                  complex, beamForcesAndResultantsList[0].FiniteElementBeamProperty
                                                , realForces, forceComponentTags, realResultant
                                                , beamForcesAndResultantsList[0].ResultantComponents
                                              ));
                    }
                }
            }
            else
            {
                // With no on-axis data, ConstantBeamForce is an empty list rather than null.
                ConstantBeamForce = new List<BeamForceAndResultants>();
            }
        }

        ///
        /// Private Algorithms
        ///
        private static List<RdforcesCompRef> ComputeTheForceComponents(RdstressCompRef[] stressComponentTags)
        {
            // Maps each stress component tag to a distributed force tag in input order. Only the
            // three tags below are mapped and the others are dropped, so the result can be shorter
            // than the input.
            var forcesCompRef = new List<RdforcesCompRef>();

            foreach (var stressCompRef in stressComponentTags)
            {
                switch (stressCompRef)
                {
                    case RdstressCompRef.BeamCurved_planeStressInPlaneBend:
                        forcesCompRef.Add(RdforcesCompRef.DistributedForceFx);
                        break;
                    case RdstressCompRef.SxAtXWithTx:
                        forcesCompRef.Add(RdforcesCompRef.DistributedForceFy);
                        break;
                    case RdstressCompRef.SxAtXWithTy:
                        forcesCompRef.Add(RdforcesCompRef.DistributedForceFz);
                        break;
                }
            }

            return forcesCompRef;
        }

        /// <summary>
        /// ConstantBeamForce
        /// </summary>
        public List<BeamForceAndResultants> ConstantBeamForce { get; }

        /// <summary>
        /// Returns an empty list when the OnAxis side is missing or has no stress point. Throws
        /// when there is more than one stress point, or when the stress point holds a number of
        /// elements other than 1 or 2.
        /// </summary>
        private static List<BeamForceAndResultants> CollectForceAndResultantContributions(
            double[] globalToLocalTransformation, bool complex
          , SortedDictionary<int, ISesamCoreElement> sortedListOfSesamCoreElements
          , SortedDictionary<UlsThisModelEnums.UlsAxisSide
          , SortedDictionary<double, List<IElementIdAndStressForce>>> listOfElementStressAndForce
          , SortedDictionary<int, int> internalExternalElementMap)
        {
            var forcesAndResultants = new List<BeamForceAndResultants>();

            // Only the OnAxis side is read; other sides in listOfElementStressAndForce are
            // ignored.
            if (listOfElementStressAndForce.TryGetValue(UlsThisModelEnums.UlsAxisSide.OnAxis
                                                      , out var stressPointSortedList))
            {
                if (stressPointSortedList.Count == 1)
                {
                    // Runs once, since the list has just been checked to hold one stress point.
                    foreach (var listOfStickeners in stressPointSortedList)
                    {
                        switch (listOfStickeners.Value.Count)
                        {
                            case 1:
                            case 2:
                                foreach (var elementStressAndForce in listOfStickeners.Value)
                                {
                                    // An element missing from sortedListOfSesamCoreElements, or
                                    // present without computed forces, throws. The message looks
                                    // up the external id, so internalExternalElementMap must
                                    // contain the element id; otherwise the indexer throws
                                    // KeyNotFoundException instead.
                                    if (sortedListOfSesamCoreElements.TryGetValue(elementStressAndForce.ElementId
                                                                                , out var sesamCoreElement))
                                    {
                                        if (!elementStressAndForce.ForcesAreComputed)
                                        {
                                            throw new SesamCoreUlsCapacityModelException(
                                                "UlsForceIdealizer.CollectForceContributions -- Sesam Core element forces not found" +
                                                " for ElementId = " + internalExternalElementMap[elementStressAndForce.ElementId]
                                                                      .ToString(CultureInfo.InvariantCulture)
                                            );
                                        }

                                        // Compute the refs for the force components
                                        var forceCompRef = ComputeTheForceComponents(elementStressAndForce.StressComponents);

                                        // Get the real stress components
                                        double[] stress = elementStressAndForce.StressReal;

                                        // Transform beam property to GlobalToLocalTransformation
                                        var beamProp = ComputeLocalCoordinateBeamProperties(
                                                           globalToLocalTransformation
                                                         , sesamCoreElement.BeamPropertyInAPoint(elementStressAndForce.Point));

                                        // Beam area
                                        double beamFloat = beamProp.Section.SectionProperties.Area;

                                        // Each stress component times the section area gives one
                                        // force component. Example: a stress of 2.5 with an area
                                        // of 0.04 gives 0.1. The list length equals the stress
                                        // length, which the constructor then requires to be 1, 3
                                        // or 6.
                                        var realForces = new List<double>();

                                        foreach (double compValue in stress)
                                        {
                                            realForces.Add(compValue * beamFloat);
                                        }

                                        // For complex input, the imaginary stresses are scaled by
                                        // the same area.
                                        if (complex)
                                        {
                                            double[] imagStress = elementStressAndForce.StressImag;

                                            var imagForces = new List<double>();

                                            foreach (double compValue in imagStress)
                                            {
                                                imagForces.Add(compValue * beamFloat);
                                            }

                                            // Resultants are passed as the element gives them, so
                                            // ForceReal must hold six values for the constructor
                                            // to accept them.
                                            forcesAndResultants.Add(new BeamForceAndResultants(complex, beamProp,
                                                                                               realForces.ToArray(), imagForces.ToArray(),
                                                                                               forceCompRef.ToArray(),
                                                                                               elementStressAndForce.ForceReal,
                                                                                               elementStressAndForce.ForceImag,
                                                                                               elementStressAndForce.ForceComponents
                                                                                  ));
                                        }
                                        else
                                        {
                                            forcesAndResultants.Add(new BeamForceAndResultants(complex, beamProp,
                                                                                               realForces.ToArray(),
                                                                                               forceCompRef.ToArray(),
                                                                                               elementStressAndForce.ForceReal,
                                                                                               elementStressAndForce.ForceComponents
                                                                                  ));
                                        }
                                    }
                                    else
                                    {
                                        throw new SesamCoreUlsCapacityModelException(
                                            "UlsForceIdealizer.CollectForceContributions -- Sesam Core element not found" +
                                            " for ElementId = " + internalExternalElementMap[elementStressAndForce.ElementId]
                                                                  .ToString(CultureInfo.InvariantCulture)
                                        );
                                    }
                                }

                                break;
                            // Zero elements, or more than two elements, at the stress point are
                            // rejected.
                            default:
                                throw new SesamCoreUlsCapacityModelException(
                                    "UlsForceIdealizer.CollectForceContributions -- Stiffener/Girder on axis consists of one beam only" +
                                    ", illegal number of beams, count = " +
                                    listOfStickeners.Value.Count.ToString(CultureInfo.InvariantCulture)
                                );
                        }
                    }
                }
                else if (stressPointSortedList.Count > 1)
                {
                    throw new SesamCoreUlsCapacityModelException(
                        "UlsForceIdealizer.CollectForceContributions -- Stiffener/Girder on axis consists of one stress point only" +
                        ", illegal number of stress points, count = " + stressPointSortedList.Count.ToString(CultureInfo.InvariantCulture)
                    );
                }
            }

            return forcesAndResultants;
        }

        /// <summary>
        /// Rotates the eccentricity and orientation coordinates with
        /// MatVecOps.MatrixVectorMultiply, using globalToLocalTransformation. The points keep their
        /// ids and point types, and the section object is reused unchanged in the new
        /// FiniteElementBeamProperty.
        /// </summary>
        private static IFiniteElementBeamProperty ComputeLocalCoordinateBeamProperties(
            double[] globalToLocalTransformation, IFiniteElementBeamProperty sesamCoreElementBeamProperty)
        {
            var eccentricity = sesamCoreElementBeamProperty.Eccentricity;
            var orientation = sesamCoreElementBeamProperty.Orientation;

            // The beam properties in Local coordinates
            double[] tempE = MatVecOps.MatrixVectorMultiply(3, globalToLocalTransformation, eccentricity.Xyz, 0);
            double[] tempO = MatVecOps.MatrixVectorMultiply(3, globalToLocalTransformation, orientation.Xyz, 0);

            // Only the first three values of each product are used, as x, y and z.
            var pointEccentricity = new Point(eccentricity.Id, tempE[0], tempE[1], tempE[2], Point.PointType.Eccentricity);
            var pointOrientation = new Point(orientation.Id, tempO[0], tempO[1], tempO[2], Point.PointType.OrientationPoint);

            return new FiniteElementBeamProperty(sesamCoreElementBeamProperty.Section, pointOrientation, pointEccentricity);
        }
    }
}
