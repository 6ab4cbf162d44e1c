/*
 * Builds, for a 2D finite element, a chosen fatigue check and a surface side, the list of result
 * point ids and the matching positions in the element's stress vector that later stress lookups
 * use. Each constructor checks the context, stores the element type, a result-point interpretation
 * and the mandatory and non-mandatory result point layers, and then builds ResultPoint. To build
 * it, a dispatcher keyed on the fatigue check picks one of several private builders, which read
 * those stored layers and pass id and index lists to FiniteElementResultPointFactory. Builders for
 * the negative Z side read layer 0 and builders for positive Z read layer 1. The builders read
 * ResultPointInterpretation.Method and the layer properties, so both must be assigned before
 * ResultPoint is built. Unsupported contexts, dimensions, checks and sides throw exceptions
 * instead of falling back to a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;


namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Holds the element type, the interpretation, the layers and the built ResultPoint. All the
    /// work happens in the constructors; ResultPoint and ResultPoints can still be set afterwards.
    /// </summary>
    public class FiniteElementStressAdapter : IFiniteElementStressAdapter
    {
        /// <summary>
        /// Accepts only the SesamCore context. The caller passes the standard layers already split
        /// into mandatory and non-mandatory lists.
        /// </summary>
        public FiniteElementStressAdapter(CoreDefinitions.SesamFiniteElementType elementType,
            CoreDefinitions.SesamFatigueElementCheck elementCheck,
            CoreDefinitions.SesamFatigueCheckPointSide fatigueCheckPointSide,
            (List<IResultPointLayer> mandatoryResultPoints, List<IResultPointLayer> nonMandatoryResultPoints) standardResultPoints,
            CoreDefinitions.SesamCoreContext sesamCoreContext)
        {
            // Any other context goes to the else branch and throws ApplicationException, so no
            // instance is created.
            if (sesamCoreContext == CoreDefinitions.SesamCoreContext.SesamCore)
            {
                ElementType = elementType;
                // The dimension picks the path. Only Dim2D is built here; Dim3D and every other
                // dimension throw NotImplementedException.
                CoreDefinitions.SesamFiniteElementTypeDimension dimension = CoreDefinitions.GetSesamFiniteElementTypeDimension(ElementType);
                switch (dimension)
                {
                    case CoreDefinitions.SesamFiniteElementTypeDimension.Dim2D:
                        // Assigned before any builder runs, because the layer-based builders read
                        // its Method when they call the factory.
                        ResultPointInterpretation = Sif.FiniteElement.Model.FiniteElementResultPointInterpreter.ShellsAndSolids(elementType: ElementType,
                                                                                                                                elementCheck: elementCheck,
                                                                                                                                checkPointSide: fatigueCheckPointSide,
                                                                                                                                sesamCoreContext);
                        // The checks are compared as integers, so the set inside the range follows
                        // the enum's declared order from ElementStress to WeldXCXC, both ends
                        // included. Checks outside the range go to the layer-based dispatcher in
                        // the else branch.
                        if ((int)elementCheck >= (int)CoreDefinitions.SesamFatigueElementCheck.ElementStress &&
                            (int)elementCheck <= (int)CoreDefinitions.SesamFatigueElementCheck.WeldXCXC)
                        {
                            // In this branch the stored layer lists stay empty, and all points are
                            // gathered into ResultPoints instead. Any builder that read
                            // MandatoryResultPoints here would find no layers.
                            MandatoryResultPoints = new List<IResultPointLayer>();
                            NonMandatoryResultPoints = new List<IResultPointLayer>();
                            // Merges both sets sorted by point id and splits them into one or two
                            // layers according to the check. A duplicate id across the two sets
                            // throws inside GetResultPoints.
                            ResultPoints = GetResultPoints(elementCheck,
                                                           mandatoryResultPoints: standardResultPoints.mandatoryResultPoints,
                                                           nonMandatoryResultPoints: standardResultPoints.nonMandatoryResultPoints);
                            // Numbers the points 1..N with indices 0..N-1 in layer order. The
                            // interpretation's Method is not passed on this path.
                            ResultPoint = CreatePointsSesamCoreContext(ResultPoints);
                        }
                        else
                        {
                            // The layer-based builders called below index these lists directly,
                            // for example [0] and [1], so the caller's lists must hold the layers
                            // they expect.
                            MandatoryResultPoints = standardResultPoints.mandatoryResultPoints;
                            NonMandatoryResultPoints = standardResultPoints.nonMandatoryResultPoints;
                            // Taken from the first layer of each list and doubled. With 4
                            // mandatory and 1 non-mandatory point per layer this gives 2 * (4 + 1)
                            // = 10.
                            int NumberOfResultPoint = GetNumberOfResultPoints();
                            // This dispatcher has no NodalElementStress case, so that check throws
                            // on this path.
                            ResultPoint = GetResultPointDim2DsCore(elementType: this.ElementType,
                                                                 NumberOfResultPoint,
                                                                 elementCheck: elementCheck,
                                                                 fatigueCheckPointSide: fatigueCheckPointSide);
                        }
                        break;
                    case CoreDefinitions.SesamFiniteElementTypeDimension.Dim3D:
                    default:
                        throw new NotImplementedException("FiniteElementStressAdapter.FiniteElementStressAdapter -- this element type is not implemented in SesamCore: " + ElementType.ToString());
                }
            }
            else
            {
                throw new ApplicationException("FiniteElementStressAdapter - Unknown context = " + sesamCoreContext.ToString());
            }
        }


        /// <summary>
        /// Variant for the SifGallium context. It derives the layers from the specification itself
        /// instead of receiving them.
        /// </summary>
        [Obsolete("Not needed for SesamCore")]
        public FiniteElementStressAdapter(IElementStressResultSpecification finiteElementResultSpecification,
                                           CoreDefinitions.SesamFatigueElementCheck elementCheck,
                                           CoreDefinitions.SesamFatigueCheckPointSide fatigueCheckPointSide,
                                           CoreDefinitions.SesamCoreContext sesamCoreContext)
        {
            if (sesamCoreContext == CoreDefinitions.SesamCoreContext.SifGallium)
            {
                // The element type comes from Rdpoints.Ieltyp, and every later call in this
                // constructor uses that same value.
                ElementType = finiteElementResultSpecification.Rdpoints.Ieltyp;
                (List<IResultPointLayer> mandatoryResultPoints, List<IResultPointLayer> nonMandatoryResultPoints) standardResultPoints 
                    = finiteElementResultSpecification.Rdielcor.ComputeMandatoryAndNonMandatoryResultPointLayers(finiteElementResultSpecification.Rdpoints.Ieltyp,
                                                                                                                         finiteElementResultSpecification.Rdpoints.Ipoint, 
                                                                                                                         sesamCoreContext);
                // The layers are stored before dispatching, because the builders and
                // DoesElementHaveNonMandatoryResultPoints read these properties and not local
                // variables.
                MandatoryResultPoints = standardResultPoints.mandatoryResultPoints;
                NonMandatoryResultPoints = standardResultPoints.nonMandatoryResultPoints;
                // Only an empty list here; in this constructor the mapping is carried by
                // ResultPoint alone.
                ResultPoints = new List<IResultPointLayer>();
                // Membrane2D has no case label of its own and is handled inside the default
                // branch.
                CoreDefinitions.SesamFiniteElementTypeDimension dimension = CoreDefinitions.GetSesamFiniteElementTypeDimension(finiteElementResultSpecification.Rdpoints.Ieltyp);
                switch (dimension)
                {
                    case CoreDefinitions.SesamFiniteElementTypeDimension.Dim2D:
                        ResultPointInterpretation = Sif.FiniteElement.Model.FiniteElementResultPointInterpreter.ShellsAndSolids(elementType: finiteElementResultSpecification.Rdpoints.Ieltyp,
                                                                                                                                elementCheck: elementCheck,
                                                                                                                                checkPointSide: fatigueCheckPointSide,
                                                                                                                                sesamCoreContext);
                        // Nrp is passed as the total number of result points; only the
                        // surface-stress positive Z builder uses it, to find the start index of
                        // the upper layer.
                        ResultPoint = GetResultPointDim2D(elementType: finiteElementResultSpecification.Rdpoints.Ieltyp,
                                                                finiteElementResultSpecification.Rdpoints.Nrp,
                                                                elementCheck: elementCheck,
                                                                fatigueCheckPointSide: fatigueCheckPointSide);
                        break;
                    case CoreDefinitions.SesamFiniteElementTypeDimension.Dim3D:
                        // The interpretation is assigned, but the next line throws, so no instance
                        // is produced for 3D elements.
                        ResultPointInterpretation = Sif.FiniteElement.Model.FiniteElementResultPointInterpreter.ShellsAndSolids(elementType: finiteElementResultSpecification.Rdpoints.Ieltyp,
                                                                                                                                elementCheck: elementCheck,
                                                                                                                                checkPointSide: fatigueCheckPointSide,
                                                                                                                                sesamCoreContext);
                        throw new NotImplementedException("FiniteElementStressAdapter.FiniteElementStressAdapter -- result points for this element type is not implemented: " + finiteElementResultSpecification.Rdpoints.Ieltyp.ToString());
                    default:
                        // Membranes use their own interpretation factory, which takes no context
                        // argument, and then go through the same dispatcher as shells.
                        if (dimension == CoreDefinitions.SesamFiniteElementTypeDimension.Membrane2D)
                        {
                            ResultPointInterpretation = Sif.FiniteElement.Model.FiniteElementResultPointInterpreter.Membranes(elementType: finiteElementResultSpecification.Rdpoints.Ieltyp,
                                                                                                                            elementCheck: elementCheck,
                                                                                                                            checkPointSide: fatigueCheckPointSide);
                            ResultPoint = GetResultPointDim2D(elementType: finiteElementResultSpecification.Rdpoints.Ieltyp,
                                                                     finiteElementResultSpecification.Rdpoints.Nrp,
                                                                     elementCheck: elementCheck,
                                                                     fatigueCheckPointSide: fatigueCheckPointSide);
                            break;
                        }
                        else
                        {
                            // Every dimension other than Dim2D, Dim3D and Membrane2D ends here.
                            throw new NotImplementedException("FiniteElementStressAdapter.FiniteElementStressAdapter -- element type not implemented: " + finiteElementResultSpecification.Rdpoints.Ieltyp.ToString());
                        }
                }
            }
            else
            {
                throw new ApplicationException("FiniteElementStressAdapter - Unknown context = " + sesamCoreContext.ToString());
            }
        }

        /// <summary>
        /// Set only by the constructors. It is cast to int to look up the node count for nodal
        /// points.
        /// </summary>
        public CoreDefinitions.SesamFiniteElementType ElementType { get; }

        /// <summary>
        /// Supplies the Method handed to FiniteElementResultPointFactory by every builder except
        /// the single-argument CreatePointsSesamCoreContext.
        /// </summary>
        public IFiniteElementResultPointInterpretation ResultPointInterpretation { get; }

        /// <summary>
        /// In the SesamCore constructor this holds the merged, id-sorted layers for checks inside
        /// the enum range. The SifGallium constructor sets it to an empty list.
        /// </summary>
        public List<IResultPointLayer> ResultPoints { get; set; }

        /// <summary>
        /// Layer 0 is read for the negative Z side and layer 1 for positive Z. Several builders use
        /// the two layers only when the list holds exactly two.
        /// </summary>
        public List<IResultPointLayer> MandatoryResultPoints { get; }

        /// <summary>
        /// Layers of the optional points. Centre builders read the first point of layer 0 or layer
        /// 1 without checking the count first.
        /// </summary>
        public List<IResultPointLayer> NonMandatoryResultPoints { get; }

        /// <summary>
        /// The id-to-index mapping built by the constructor; it is the main result of this class.
        /// </summary>
        public IFiniteElementResultPoint ResultPoint { get; set; }

        /// <summary>
        /// Dispatcher for the SifGallium constructor. It maps each check to a builder and throws
        /// for any check it does not list, such as weld and beam checks.
        /// </summary>
        private IFiniteElementResultPoint GetResultPointDim2D(CoreDefinitions.SesamFiniteElementType elementType,
                                                              int numberOfResultPoints,
                                                              CoreDefinitions.SesamFatigueElementCheck elementCheck,
                                                              CoreDefinitions.SesamFatigueCheckPointSide fatigueCheckPointSide)
        {
            IFiniteElementResultPoint result;
            switch (elementCheck)
            {
                case CoreDefinitions.SesamFatigueElementCheck.ElementStress: // § L.6.6.9 -- Stress points does not apply to membranes§
                    result = CreateResultPointsDim2DElementStressPoints(elementType, fatigueCheckPointSide);
                    break;
                case CoreDefinitions.SesamFatigueElementCheck.ElementSurfaceStress:
                    result = CreateResultPointsDim2DElementSurfacePoints(elementType, numberOfResultPoints, fatigueCheckPointSide);
                    break;
                case CoreDefinitions.SesamFatigueElementCheck.NodalElementStress: // § L.6.6.9 -- Node point does not apply to membranes§
                    result = CreateNodePointsDim2DElementStressPoints(elementType, fatigueCheckPointSide);
                    break;
                case CoreDefinitions.SesamFatigueElementCheck.CentreElementStress:
                case CoreDefinitions.SesamFatigueElementCheck.CentreElementSurfaceStress: // § L.6.6.9 -- Centre points does apply to membranes§
                    // Centre results need the non-mandatory points. The check fails if any
                    // non-mandatory layer has zero or fewer points.
                    if (DoesElementHaveNonMandatoryResultPoints())
                    {
                        result = CreateResultPointsDim2DCentreStressPoints(elementType, fatigueCheckPointSide);
                        break;
                    }
                    else
                    {
                        // The case ends with a throw, so the case section cannot fall through to
                        // the next case label.
                        throw new ApplicationException("FiniteElementStressAdapter.GetResultPointDim2D - element type " + elementType.ToString() + ", does not have non-mandatory result points -- i.e. the element does not support centre stress results and centre surface stress results.");
                    }
                case CoreDefinitions.SesamFatigueElementCheck.MiddlePlaneElementStress:
                case CoreDefinitions.SesamFatigueElementCheck.MiddlePlaneElementSurfaceStress:
                    // Both middle-plane checks use the negative Z mandatory and non-mandatory
                    // layers, whatever side was requested.
                    result = CreateResultPointsDim2DElementMiddlePlane();
                    break;
                case CoreDefinitions.SesamFatigueElementCheck.CentroidalElementStress:
                case CoreDefinitions.SesamFatigueElementCheck.CentroidalElementSurfaceStress:
                    if (DoesElementHaveNonMandatoryResultPoints())
                    {
                        // Centroid checks take the single centre point of non-mandatory layer 0.
                        result = CreateResultPointsDim2DCentroidElementMiddlePlane();
                        break;
                    }
                    else
                    {
                        throw new ApplicationException("FiniteElementStressAdapter.GetResultPointDim2D - element type " + elementType.ToString() + ", does not have non-mandatory result points -- i.e. the element does not support centroid membrane stresses.");
                    }
                default:
                    // Reached by every check without a case above, including WeldNoXCNoX,
                    // WeldNotchX, WeldXCXC and BeamStress.
                    throw new ApplicationException("FiniteElementStressAdapter.GetResultPointDim2D - element type " + elementType.ToString() + ", unknown  element fatigue check = " + elementCheck.ToString());

            }

            return result;
        }
        /// <summary>
        /// Dispatcher for the SesamCore constructor. It differs from GetResultPointDim2D in three
        /// ways: NodalElementStress has no case, CentroidalElementStress uses the side-dependent
        /// centre builder, and only CentroidalElementSurfaceStress uses the negative Z centre
        /// point.
        /// </summary>
        private IFiniteElementResultPoint GetResultPointDim2DsCore(CoreDefinitions.SesamFiniteElementType elementType,
                                                              int numberOfResultPoints,
                                                              CoreDefinitions.SesamFatigueElementCheck elementCheck,
                                                              CoreDefinitions.SesamFatigueCheckPointSide fatigueCheckPointSide)
        {
            IFiniteElementResultPoint result;
            switch (elementCheck)
            {
                // § L.6.6.9 -- Stress points does apply to membranes, but not in Sesam§
                case CoreDefinitions.SesamFatigueElementCheck.ElementStress:
                    result = CreateResultPointsDim2DElementStressPoints(elementType, fatigueCheckPointSide);
                    break;
                case CoreDefinitions.SesamFatigueElementCheck.ElementSurfaceStress:
                    // numberOfResultPoints comes from GetNumberOfResultPoints in the constructor.
                    result = CreateResultPointsDim2DElementSurfacePoints(elementType, numberOfResultPoints, fatigueCheckPointSide);
                    break;
                case CoreDefinitions.SesamFatigueElementCheck.MiddlePlaneElementStress:
                case CoreDefinitions.SesamFatigueElementCheck.MiddlePlaneElementSurfaceStress:
                    // Both middle-plane checks use the negative Z layers, whatever the requested
                    // side.
                    result = CreateResultPointsDim2DElementMiddlePlane();
                    break;
                case CoreDefinitions.SesamFatigueElementCheck.CentreElementStress:
                case CoreDefinitions.SesamFatigueElementCheck.CentreElementSurfaceStress: 
                    // Same guard as in GetResultPointDim2D: the check fails if any non-mandatory
                    // layer reports zero or fewer points.
                    if (DoesElementHaveNonMandatoryResultPoints())
                    {
                        result = CreateResultPointsDim2DCentreStressPoints(elementType, fatigueCheckPointSide);
                        break;
                    }
                    else
                    {
                        throw new ApplicationException("FiniteElementStressAdapter.GetResultPointDim2DsCore - element type " + elementType.ToString() + ", does not have non-mandatory result points -- i.e. the element does not support centre stress results and centre surface stress results.");
                    }
                // § L.6.6.9 -- Does apply to membranes, but not in Sesam§
                case CoreDefinitions.SesamFatigueElementCheck.CentroidalElementStress:
                    if (DoesElementHaveNonMandatoryResultPoints())
                    {
                        // The centroidal element stress uses the side-dependent centre builder
                        // here, so for shells with side Both it returns two points instead of one.
                        result = CreateResultPointsDim2DCentreStressPoints(elementType, fatigueCheckPointSide);
                        break;
                    }
                    else
                    {
                        throw new ApplicationException("FiniteElementStressAdapter.GetResultPointDim2DsCore - element type " + elementType.ToString() + ", does not have non-mandatory result points -- i.e. the element does not support centroid element stresses.");
                    }
                // § L.6.6.9 -- Does apply to membranes, but not in Sesam§
                case CoreDefinitions.SesamFatigueElementCheck.CentroidalElementSurfaceStress:
                    if (DoesElementHaveNonMandatoryResultPoints())
                    {
                        // The surface variant uses only the negative Z centre point.
                        result = CreateResultPointsDim2DCentroidElementMiddlePlane();
                        break;
                    }
                    else
                    {
                        throw new ApplicationException("FiniteElementStressAdapter.GetResultPointDim2DsCore - element type " + elementType.ToString() + ", does not have non-mandatory result points -- i.e. the element does not support centroid membrane stresses.");
                    }
                default:
                    // Catches NodalElementStress and the weld and beam checks, since none of them
                    // has a case in this method.
                    throw new ApplicationException("FiniteElementStressAdapter.GetResultPointDim2DsCore - element type " + elementType.ToString() + ", unknown  element fatigue check = " + elementCheck.ToString());

            }

            return result;
        }
        /// <summary>
        /// Returns false as soon as any non-mandatory layer reports zero or fewer points. An empty
        /// list of layers returns true, because the loop body never runs.
        /// </summary>
        private bool DoesElementHaveNonMandatoryResultPoints()
        {
            foreach (IResultPointLayer resultPoint in this.NonMandatoryResultPoints)
            {
                if (resultPoint.NumberOfResultPoint <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Surface points for shells depend on the side. numberOfResultPoints matters only for the
        /// positive Z branch.
        /// </summary>
        private IFiniteElementResultPoint CreateResultPointsDim2DElementSurfacePoints(CoreDefinitions.SesamFiniteElementType elementType, int numberOfResultPoints, CoreDefinitions.SesamFatigueCheckPointSide fatigueCheckPointSide)
        {
            // Membranes always use the negative Z stress points, whatever the side and count.
            if (CoreDefinitions.Is2DElementMembrane(elementType))
            {
                // We follow the SESAM implementation when dealing with membranes
                return CreateResultPointsDim2DElementStressPointsNegativeZSide();
            }
            else
            {
                switch (fatigueCheckPointSide)
                {
                    case CoreDefinitions.SesamFatigueCheckPointSide.Both:
                        // For Both, the builder takes the union of all layers with index = id - 1,
                        // the same as for plain element stress, and numberOfResultPoints is not
                        // used.
                        return CreateResultPointsDim2DElementStressPointsBothSides();
                    case CoreDefinitions.SesamFatigueCheckPointSide.PositiveZ:
                        // Only positive Z uses numberOfResultPoints: the upper layer's indices
                        // start at half of it.
                        return CreateResultPointsDim2DElementSurfacePointsPositiveZSide(numberOfResultPoints);
                    case CoreDefinitions.SesamFatigueCheckPointSide.NegativeZ:
                        return CreateResultPointsDim2DElementStressPointsNegativeZSide();
                    default:
                        // Any side value other than the three named ones throws here.
                        throw new ApplicationException("FiniteElementStressAdapter.CreateResultPointsDim2DElementSurfacePoints -- Illegal option: " + fatigueCheckPointSide.ToString());
                }
            }
        }
        /// <summary>
        /// Uses the same layers as negative Z element stress, so the middle-plane checks map to
        /// layer 0.
        /// </summary>
        private IFiniteElementResultPoint CreateResultPointsDim2DElementMiddlePlane()
        {
            return CreateResultPointsDim2DElementStressPointsNegativeZSide();
        }
        /// <summary>
        /// Uses the first point of non-mandatory layer 0.
        /// </summary>
        private IFiniteElementResultPoint CreateResultPointsDim2DCentroidElementMiddlePlane()
        {
            return CreateResultPointsDim2DCentreStressPointsNegativeZSide();
        }

        /// <summary>
        /// Stress points for the element. Membranes are forced to negative Z; for shells the side
        /// picks the builder, and each builder uses index = id - 1.
        /// </summary>
        private IFiniteElementResultPoint CreateResultPointsDim2DElementStressPoints(CoreDefinitions.SesamFiniteElementType elementType, CoreDefinitions.SesamFatigueCheckPointSide fatigueCheckPointSide)
        {
            if (CoreDefinitions.Is2DElementMembrane(elementType))
            {
                // We follow the SESAM implementation when dealing with membranes
                return CreateResultPointsDim2DElementStressPointsNegativeZSide();
            }
            else
            {
                switch (fatigueCheckPointSide)
                {
                    case CoreDefinitions.SesamFatigueCheckPointSide.Both:
                        return CreateResultPointsDim2DElementStressPointsBothSides();
                    case CoreDefinitions.SesamFatigueCheckPointSide.PositiveZ:
                        // Reads layer 1 of both lists, with index = id - 1.
                        return CreateResultPointsDim2DsElementStressPointsPositiveZSide();
                    case CoreDefinitions.SesamFatigueCheckPointSide.NegativeZ:
                        return CreateResultPointsDim2DElementStressPointsNegativeZSide();
                    default:
                        throw new ApplicationException("FiniteElementStressAdapter.CreateResultPointsDim2DElementStressPoints -- Illegal option: " + fatigueCheckPointSide.ToString());
                }
            }
        }
        /// <summary>
        /// Validates the side before building node points. Membranes are forced to negative Z, and
        /// for shells all three valid sides are passed through unchanged.
        /// </summary>
        private IFiniteElementResultPoint CreateNodePointsDim2DElementStressPoints(CoreDefinitions.SesamFiniteElementType elementType, CoreDefinitions.SesamFatigueCheckPointSide fatigueCheckPointSide)
        {
            if (CoreDefinitions.Is2DElementMembrane(elementType))
            {
                // The membrane path ignores the requested side.
                return CreateNodePointsDim2DsNodeStressPoints(CoreDefinitions.SesamFatigueCheckPointSide.NegativeZ);
            }
            else
            {
                switch (fatigueCheckPointSide)
                {
                    case CoreDefinitions.SesamFatigueCheckPointSide.Both:
                        // The three cases return the same call; the switch only serves to reject
                        // side values outside the three named ones.
                        return CreateNodePointsDim2DsNodeStressPoints(fatigueCheckPointSide);
                    case CoreDefinitions.SesamFatigueCheckPointSide.PositiveZ:
                        return CreateNodePointsDim2DsNodeStressPoints(fatigueCheckPointSide);
                    case CoreDefinitions.SesamFatigueCheckPointSide.NegativeZ:
                        return CreateNodePointsDim2DsNodeStressPoints(fatigueCheckPointSide);
                    default:
                        throw new ApplicationException("FiniteElementStressAdapter.CreateNodePointsDim2DElementStressPoints -- Illegal option: " + fatigueCheckPointSide.ToString());
                }
            }
        }
        /// <summary>
        /// Builds one entry per element node, with ids starting at 1. The side decides where the
        /// stress indices start and whether a second block of nodes is added.
        /// </summary>
        private IFiniteElementResultPoint CreateNodePointsDim2DsNodeStressPoints(CoreDefinitions.SesamFatigueCheckPointSide side)
        {
            List<int> resultPointIds = new List<int>();
            List<int> indexForStressAtResultPoints = new List<int>();
            // The node count comes from Gelmnt1, using the element type cast to int. It sets how
            // many entries each block gets.
            int numberOfNodesInElement = Gelmnt1.GetNumberOfNodes((int)this.ElementType);
            int j = 0;
            
            if (side == CoreDefinitions.SesamFatigueCheckPointSide.PositiveZ)
            {
                // For positive Z the indices skip the first block. With 4 nodes this gives ids
                // 1..4 paired with indices 4..7.
                j = numberOfNodesInElement;
            }
            for (int i = 0; i < numberOfNodesInElement; i++)
            {
                resultPointIds.Add(i + 1);
                indexForStressAtResultPoints.Add(j++);
            }
            // For Both, a second block continues the ids and indices. With 4 nodes this gives ids
            // 1..8 and indices 0..7. For NegativeZ it gives ids 1..4 and indices 0..3.
            if (side == CoreDefinitions.SesamFatigueCheckPointSide.Both)
            {
                for (int i = numberOfNodesInElement; i < numberOfNodesInElement + numberOfNodesInElement; i++)
                {
                    resultPointIds.Add(i + 1);
                    indexForStressAtResultPoints.Add(i);
                }
            }
            // The Method comes from the interpretation, so ResultPointInterpretation must already
            // be set when this runs.
            CoreDefinitions.Method method = ResultPointInterpretation.Method;
            return FiniteElementResultPointFactory.Create(resultPointNumber: resultPointIds,
                                                            resultPointIndex: indexForStressAtResultPoints,
                                                            method: method);

        }
        /// <summary>
        /// Takes every point in every mandatory and non-mandatory layer and maps each id to index
        /// id - 1.
        /// </summary>
        private IFiniteElementResultPoint CreateResultPointsDim2DElementStressPointsBothSides()
        {
            // Sorted sets remove duplicate ids and keep ids ascending. Since each index is id - 1,
            // the two sets stay aligned position by position.
            SortedSet<int> resultPointIds = new SortedSet<int>();
            SortedSet<int> indexForStressAtResultPoints = new SortedSet<int>();
            foreach (IResultPointLayer mandatoryResultPointLayer in MandatoryResultPoints)
            {
                foreach (Point mandatoryPoint in mandatoryResultPointLayer.ResultPoints)
                {
                    resultPointIds.Add(mandatoryPoint.Id);
                    // For example, point ids 1..8 give indices 0..7.
                    indexForStressAtResultPoints.Add(mandatoryPoint.Id - 1);
                }
            }
            foreach (IResultPointLayer nonMandatoryResultPoint in NonMandatoryResultPoints)
            {
                foreach (Point mandatoryPoint in nonMandatoryResultPoint.ResultPoints)
                {
                    resultPointIds.Add(mandatoryPoint.Id);
                    indexForStressAtResultPoints.Add(mandatoryPoint.Id - 1);
                }
            }
            // Throws when no layer supplied any point, for example when both lists are empty.
            if (indexForStressAtResultPoints.Count > 0)
            {
                CoreDefinitions.Method method = ResultPointInterpretation.Method;
                return FiniteElementResultPointFactory.Create(resultPointNumber: resultPointIds.ToList(),
                                                                resultPointIndex: indexForStressAtResultPoints.ToList(),
                                                                method: method);
            }
            else
            {
                throw new ApplicationException("FiniteElementStressAdapter.CreateResultPointsDim2DsElementStressPointsBothSides -- Found no result point data");
            }
        }
        /// <summary>
        /// Uses the second layer, layer 1, of each list. Non-mandatory points are added only next
        /// to mandatory ones.
        /// </summary>
        private IFiniteElementResultPoint CreateResultPointsDim2DsElementStressPointsPositiveZSide()
        {
            // Define sets 
            SortedSet<int> resultPointIds = new SortedSet<int>();
            SortedSet<int> indexForStressAtResultPoints = new SortedSet<int>();

            // Set only by the mandatory branch. A list with only non-mandatory layers still throws
            // below.
            bool foundResultPointData = false;
            // First Try to use mandatory resultpoints
            if (MandatoryResultPoints.Count == 2)
            {
                foundResultPointData = true;
                // Layer 1 is taken only when exactly two mandatory layers exist; with any other
                // count this step is skipped.
                foreach (Point mandatoryPoint in MandatoryResultPoints[1].ResultPoints)
                {
                    resultPointIds.Add(mandatoryPoint.Id);
                    indexForStressAtResultPoints.Add(mandatoryPoint.Id - 1);
                }
            }
            // Only use non-mandatory with mandatory
            if (NonMandatoryResultPoints.Count == 2)
            {
                // Added only when exactly two non-mandatory layers exist. The index is again id -
                // 1.
                foreach (Point mandatoryPoint in NonMandatoryResultPoints[1].ResultPoints)
                {
                    resultPointIds.Add(mandatoryPoint.Id);
                    indexForStressAtResultPoints.Add(mandatoryPoint.Id - 1);
                }
            }
            // The result depends on the mandatory layers alone: non-mandatory points by themselves
            // do not count.
            if (foundResultPointData == true)
            {
                CoreDefinitions.Method method = ResultPointInterpretation.Method;
                return FiniteElementResultPointFactory.Create(resultPointNumber: resultPointIds.ToList(),
                                                               resultPointIndex: indexForStressAtResultPoints.ToList(),
                                                               method: method);
            }
            else
            {
                throw new ApplicationException("FiniteElementStressAdapter.CreateResultPointsDim2DsElementStressPointsPositiveZSide -- Found no result point data");
            }
        }
        /// <summary>
        /// Unlike the stress-point builder, the indices here are not id - 1. They count up from the
        /// middle of the stress vector, given by numberOfResultPoints.
        /// </summary>
        private IFiniteElementResultPoint CreateResultPointsDim2DElementSurfacePointsPositiveZSide(int numberOfResultPoints)
        {
            // Define sets 
            SortedSet<int> resultPointIds = new SortedSet<int>();
            SortedSet<int> indexForStressAtResultPoints = new SortedSet<int>();

            // Becomes true only when exactly two mandatory layers are present.
            bool foundResultPointData = false;
            // First Try to use mandatory result points
            if (numberOfResultPoints % 2 != 0)
            {
                // The total is split into two halves, so an odd total is rejected before any index
                // is computed.
                throw new ApplicationException("FiniteElementStressAdapter.CreateResultPointsDim2DsElementStressPointsPositiveZSide -- The number of result points in each result point layer must be the same.");
            }
            // With numberOfResultPoints = 10 the upper layer's indices start at 5.
            int indexCounter = numberOfResultPoints / 2;
            if (MandatoryResultPoints.Count == 2)
            {
                foundResultPointData = true;
                foreach (Point mandatoryPoint in MandatoryResultPoints[1].ResultPoints)
                {
                    resultPointIds.Add(mandatoryPoint.Id);
                    // Each mandatory upper point gets the next index: 4 points get indices 5, 6, 7
                    // and 8, and indexCounter then stands at 9.
                    indexForStressAtResultPoints.Add(indexCounter++);
                }
            }
            // Only use non-mandatory with mandatory
            if (NonMandatoryResultPoints.Count == 2)
            {
                foreach (Point nonMandatoryPoint in NonMandatoryResultPoints[1].ResultPoints)
                {
                    resultPointIds.Add(nonMandatoryPoint.Id);
                    // The counter is not advanced here, so the first non-mandatory upper point
                    // takes the value left by the mandatory loop, 9 in the example above.
                    indexForStressAtResultPoints.Add(indexCounter);
                }
            }
            // As in the stress-point builder, non-mandatory points alone do not produce a result.
            if (foundResultPointData == true)
            {
                CoreDefinitions.Method method = ResultPointInterpretation.Method;
                return FiniteElementResultPointFactory.Create(resultPointNumber: resultPointIds.ToList(),
                                                               resultPointIndex: indexForStressAtResultPoints.ToList(),
                                                               method: method);
            }
            else
            {
                throw new ApplicationException("FiniteElementStressAdapter.CreateResultPointsDim2DsElementStressPointsPositiveZSide -- Found no result point data");
            }
        }
        /// <summary>
        /// Reads layer 0 of each list, with index = id - 1. Membranes and both middle-plane checks
        /// also come here.
        /// </summary>
        private IFiniteElementResultPoint CreateResultPointsDim2DElementStressPointsNegativeZSide()
        {
            // Define sets 
            SortedSet<int> resultPointIds = new SortedSet<int>();
            SortedSet<int> indexForStressAtResultPoints = new SortedSet<int>();

            bool foundResultPointData = false;
            // First Try to use mandatory result points
            if (MandatoryResultPoints.Count == 2)
            {
                foundResultPointData = true;
                // Used only when there are exactly two mandatory layers; a single-layer list is
                // skipped and leads to the throw below.
                foreach (Point mandatoryPoint in MandatoryResultPoints[0].ResultPoints)
                {
                    resultPointIds.Add(mandatoryPoint.Id);
                    indexForStressAtResultPoints.Add(mandatoryPoint.Id - 1);
                }
            }
            // Only use non-mandatory with mandatory
            if (NonMandatoryResultPoints.Count == 2)
            {
                // Added only when exactly two non-mandatory layers exist.
                foreach (Point mandatoryPoint in NonMandatoryResultPoints[0].ResultPoints)
                {
                    resultPointIds.Add(mandatoryPoint.Id);
                    indexForStressAtResultPoints.Add(mandatoryPoint.Id - 1);
                }
            }
            // Throws unless the two-layer mandatory branch ran.
            if (foundResultPointData == true)
            {
                CoreDefinitions.Method method = ResultPointInterpretation.Method;
                return FiniteElementResultPointFactory.Create(resultPointNumber: resultPointIds.ToList(),
                                                               resultPointIndex: indexForStressAtResultPoints.ToList(),
                                                               method: method);
            }
            else
            {
                throw new ApplicationException("FiniteElementStressAdapter.CreateResultPointsDim2DsElementStressPointsNegativeZSide -- Found no result point data");
            }
        }

        /// <summary>
        /// Centre points come from the non-mandatory layers. Membranes are forced to negative Z,
        /// and shells follow the requested side.
        /// </summary>
        private IFiniteElementResultPoint CreateResultPointsDim2DCentreStressPoints(CoreDefinitions.SesamFiniteElementType elementType, CoreDefinitions.SesamFatigueCheckPointSide fatigueCheckPointSide)
        {
            if (CoreDefinitions.Is2DElementMembrane(elementType))
            {
                // We follow the SESAM implementation when dealing with membranes
                return CreateResultPointsDim2DCentreStressPointsNegativeZSide();
            }
            else
            {
                switch (fatigueCheckPointSide)
                {
                    case CoreDefinitions.SesamFatigueCheckPointSide.Both:
                        return CreateResultPointsDim2DCentreStressPointsBothSide();
                    case CoreDefinitions.SesamFatigueCheckPointSide.PositiveZ:
                        return CreateResultPointsDim2DCentreStressPointsPositiveZSide();
                    case CoreDefinitions.SesamFatigueCheckPointSide.NegativeZ:
                        return CreateResultPointsDim2DCentreStressPointsNegativeZSide();
                    default:
                        throw new ApplicationException("FiniteElementStressAdapter.CreateResultPointsDim2DCentreStressPoints -- Illegal option: " + fatigueCheckPointSide.ToString());
                }
            }
        }
        /// <summary>
        /// Returns two points: the first point of each non-mandatory layer. This needs at least two
        /// non-mandatory layers, each with at least one point, or the indexing throws.
        /// </summary>
        private IFiniteElementResultPoint CreateResultPointsDim2DCentreStressPointsBothSide()
        {
            // To find the index for the stress component in the stress vector, 
            // we have to subtract 1 (Since we den't support stresses in one additional
            // sampling point.
            List<int> resultPointIds = new List<int>();
            // Only element [0] of each layer is read; any further points in the layer are ignored.
            resultPointIds.Add(NonMandatoryResultPoints[0].ResultPoints[0].Id);
            resultPointIds.Add(NonMandatoryResultPoints[1].ResultPoints[0].Id);
            // For example, ids 9 and 18 map to indices 8 and 17.
            List<int> indexForStressAtResultPoints = new List<int>() { NonMandatoryResultPoints[0].ResultPoints[0].Id - 1,
                                                                        NonMandatoryResultPoints[1].ResultPoints[0].Id - 1 }; /* ---- Notice the -1 ---- */

            CoreDefinitions.Method method = ResultPointInterpretation.Method;
            return FiniteElementResultPointFactory.Create(resultPointNumber: resultPointIds,
                                                            resultPointIndex: indexForStressAtResultPoints,
                                                            method: method);
        }
        /// <summary>
        /// Uses the first point of non-mandatory layer 1, so at least two layers must exist.
        /// </summary>
        private IFiniteElementResultPoint CreateResultPointsDim2DCentreStressPointsPositiveZSide()
        {
            // To find the index for the stress component in the stress vector, 
            // we have to subtract 1 (Since we den't support stresses in one additional
            // sampling point.
            List<int> resultPointIds = new List<int>();
            // One point only: the id of the upper layer's first point.
            resultPointIds.Add(NonMandatoryResultPoints[1].ResultPoints[0].Id);
            List<int> indexForStressAtResultPoints = new List<int>() { NonMandatoryResultPoints[1].ResultPoints[0].Id - 1 }; /* ---- Notice the -1 ---- */

            CoreDefinitions.Method method = ResultPointInterpretation.Method;
            return FiniteElementResultPointFactory.Create(resultPointNumber: resultPointIds,
                                                            resultPointIndex: indexForStressAtResultPoints,
                                                            method: method);
        }
        /// <summary>
        /// Uses the first point of non-mandatory layer 0. Membranes, and centroid checks through
        /// CreateResultPointsDim2DCentroidElementMiddlePlane, also come here.
        /// </summary>
        private IFiniteElementResultPoint CreateResultPointsDim2DCentreStressPointsNegativeZSide()
        {
            // To find the index for the stress component in the stress vector, 
            // we have to subtract 1 (Since we den't support stresses in one additional
            // sampling point.
            List<int> resultPointIds = new List<int>();
            // Throws if there are no non-mandatory layers or if layer 0 is empty.
            resultPointIds.Add(NonMandatoryResultPoints[0].ResultPoints[0].Id);
            List<int> indexForStressAtResultPoints = new List<int>() { NonMandatoryResultPoints[0].ResultPoints[0].Id - 1 }; /* ---- Notice the -1 ---- */

            CoreDefinitions.Method method = ResultPointInterpretation.Method;
            return FiniteElementResultPointFactory.Create(resultPointNumber: resultPointIds,
                                                            resultPointIndex: indexForStressAtResultPoints,
                                                            method: method);
        }
        /// <summary>
        /// Doubles the first layer's count, so the result equals the real total only when both
        /// layers hold the same number of points.
        /// </summary>
        private int GetNumberOfResultPoints()
        {
            // Both lists need at least one layer; an empty list throws on the [0] access.
            return 2 * (MandatoryResultPoints[0].NumberOfResultPoint + NonMandatoryResultPoints[0].NumberOfResultPoint);
        }
        /// <summary>
        /// Gives every point in every layer a running number, in layer order. The id is always the
        /// index plus one, and it does not restart in the second layer.
        /// </summary>
        private static IFiniteElementResultPoint CreatePointsSesamCoreContext(List<IResultPointLayer> resultPoints)
        {
            List<int> ids = new List<int>();
            List<int> indexForStressAtResultPoints = new List<int>();
            int indexCounter = 0;
            foreach (IResultPointLayer layer in resultPoints)
            {
                // Two layers of 5 points give indices 0..9 and ids 1..10.
                for (int i = 0; i < layer.NumberOfResultPoint; i++)
                {
                    indexForStressAtResultPoints.Add(indexCounter);
                    ids.Add(indexCounter + 1);
                    indexCounter++;
                }
            }
            // This call passes no Method, unlike the other builders.
            return FiniteElementResultPointFactory.Create(resultPointNumber: ids,
                                                                resultPointIndex: indexForStressAtResultPoints);
        }

        /// <summary>
        /// Differs from the overload above: ids restart at 1 in each layer while indices keep
        /// counting, and the interpretation's Method is passed to the factory.
        /// </summary>
        [Obsolete("Not needed for SesamCore")]
        private static IFiniteElementResultPoint CreatePointsSesamCoreContext(List<IResultPointLayer> resultPoints, IFiniteElementResultPointInterpretation resultPointInterpretation)
        {
            List<int> ids = new List<int>();
            List<int> indexForStressAtResultPoints = new List<int>();
            int indexCounter = 0;
            foreach (IResultPointLayer layer in resultPoints)
            {
                for (int i = 0; i < layer.NumberOfResultPoint; i++)
                {
                    indexForStressAtResultPoints.Add(indexCounter++);
                    // Two layers of 5 points give ids 1..5, 1..5 and indices 0..9.
                    ids.Add(i + 1);
                }
            }
            
            CoreDefinitions.Method method = resultPointInterpretation.Method;
            return FiniteElementResultPointFactory.Create(resultPointNumber: ids,
                                                                resultPointIndex: indexForStressAtResultPoints,
                                                                method: method);
        }

        /// <summary>
        /// Get sorted result point layer by ID.
        /// </summary>
        /// <param name="elementCheck"></param>
        /// <param name="mandatoryResultPoints"></param>
        /// <param name="nonMandatoryResultPoints"></param>
        /// <returns></returns>
        private static List<IResultPointLayer> GetResultPoints(CoreDefinitions.SesamFatigueElementCheck elementCheck,
                                                                        List<IResultPointLayer> mandatoryResultPoints,
                                                                        List<IResultPointLayer> nonMandatoryResultPoints)
        {
            // Keyed by point id, so the points come out in ascending id order no matter which
            // layer or list they came from. Adding an id that is already present throws
            // ArgumentException.
            SortedDictionary<int, Point> sortedResultPoints = new SortedDictionary<int, Point>();
            // Add mandatory points
            foreach (IResultPointLayer resultPointLayer in mandatoryResultPoints)
            {
                foreach (Point point in resultPointLayer.ResultPoints)
                {
                    // Mandatory and non-mandatory points go into the same dictionary, so an id
                    // must not appear in both lists.
                    sortedResultPoints.Add(point.Id, point);
                }
            }
            // Add non-mandatory poins
            foreach (IResultPointLayer resultPointLayer in nonMandatoryResultPoints)
            {
                foreach (Point point in resultPointLayer.ResultPoints)
                {
                    sortedResultPoints.Add(point.Id, point);
                }
            }
            // Split into layer
            switch (elementCheck)
            {
                // These checks split the sorted points into a lower and an upper half.
                // NodalElementStress and two weld checks are in this group.
                case CoreDefinitions.SesamFatigueElementCheck.ElementStress:
                case CoreDefinitions.SesamFatigueElementCheck.ElementSurfaceStress:
                case CoreDefinitions.SesamFatigueElementCheck.NodalElementStress:
                case CoreDefinitions.SesamFatigueElementCheck.CentreElementStress:
                case CoreDefinitions.SesamFatigueElementCheck.CentreElementSurfaceStress:
                case CoreDefinitions.SesamFatigueElementCheck.WeldNoXCNoX:
                case CoreDefinitions.SesamFatigueElementCheck.WeldNotchX:
                    return GetResultPointsTwoLayer(sortedResultPoints);
                // Middle-plane, centroidal, beam and WeldXCXC checks keep all points in one layer.
                case CoreDefinitions.SesamFatigueElementCheck.MiddlePlaneElementStress:
                case CoreDefinitions.SesamFatigueElementCheck.MiddlePlaneElementSurfaceStress:
                case CoreDefinitions.SesamFatigueElementCheck.CentroidalElementStress:
                case CoreDefinitions.SesamFatigueElementCheck.CentroidalElementSurfaceStress:
                case CoreDefinitions.SesamFatigueElementCheck.BeamStress:
                case CoreDefinitions.SesamFatigueElementCheck.WeldXCXC:
                    return GetResultPointsOneLayer(sortedResultPoints);
                default:
                    // Any check not listed above throws, even one inside the integer range tested
                    // in the constructor.
                    throw new ApplicationException("FiniteElementStressAdapter.GetResultPoints -- Unknown element check: " + elementCheck.ToString());
            }
        }

        /// <summary>
        /// Splits the points by position in id order, not by id value. The first half goes to the
        /// first layer.
        /// </summary>
        private static List<IResultPointLayer> GetResultPointsTwoLayer(SortedDictionary<int, Point> sortedResultPoints)
        {
            // Integer division: with 9 points middle is 4, so the layers get 4 and 5 points. With
            // no points both layers are built from empty lists.
            int middle = sortedResultPoints.Count / 2;
            List<Point> layerOnePoints = new List<Point>();
            List<Point> layerTwoPoints = new List<Point>();
            int counter = 0;
            foreach (KeyValuePair<int, Point> pair in sortedResultPoints)
            {
                // Counts positions, so gaps between ids do not change where the split falls.
                if (counter < middle)
                {
                    layerOnePoints.Add(pair.Value);
                }
                else
                {
                    layerTwoPoints.Add(pair.Value);
                }
                counter++;
            }
            // The layer order matters: the first layer holds the lower ids and the second the
            // higher ids.
            return new List<IResultPointLayer>() { ResultPointLayerFactory.Create(layerOnePoints), ResultPointLayerFactory.Create(layerTwoPoints) };
        }
        /// <summary>
        /// Puts every point into a single layer in ascending id order.
        /// </summary>
        private static List<IResultPointLayer> GetResultPointsOneLayer(SortedDictionary<int, Point> sortedResultPoints)
        {
            List<Point> layerOnePoints = new List<Point>();
            foreach (KeyValuePair<int, Point> pair in sortedResultPoints)
            {
                layerOnePoints.Add(pair.Value);
            }
            // Returns a one-element list, which is what the single-layer checks expect.
            return new List<IResultPointLayer>() { ResultPointLayerFactory.Create(layerOnePoints) };
        }
    }
}
