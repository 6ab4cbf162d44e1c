/*
 * Represents one hot spot node as a fatigue check point: it builds the hot spot's geometry,
 * element and extrapolation setup, turns per-time-step element stresses into extrapolated hot spot
 * stresses and principal directions, and hands rainflow counts to a damage computer. The full
 * constructor asks a model verifier for the extrapolation data, element levels and connectivity,
 * then creates one check-point element per connected element and a stress computer. Callers must
 * first attach stress sources through SetResultSpecifications, then call ComputeTheStressHistories
 * for each series of time steps, and only then call ComputeDamage. The per-element result APIs
 * inherited from the base check point throw NotSupportedException here. Principal stress angles
 * are gathered across calls and only reset by ClearHotSpotPrincipalStressAngles.
 */
using System.Globalization;
using MELVENIX.Sesam.Sif.Engineering;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Graph;
using MathNet.Numerics.RootFinding;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Hot spot check point keyed by its node number (stored as the base FatigueCheckPointEntry), with
/// up to two extrapolated result points per time step.
/// </summary>
public class FatigueCheckPointHotSpot : FatigueCheckPoint, IFatigueCheckPointHotSpot
{
    /// <summary>
    /// Set only by the full constructor; it is handed to every HotSpotFinalResult so each time step
    /// gets its principal stresses and direction.
    /// </summary>
    private readonly IPrincipalStressComputer _principalStressComputer;
    /// <summary>
    /// Built once from FatigueExtrapolateData and used for the first-order contour patch types;
    /// second-order patch types build their own extrapolator on each call.
    /// </summary>
    private readonly IFatigueExtrapolator _fatigueExtrapolator;
    /// <summary>
    /// The three in-plane stress component descriptors (Sigxx, Sigyy, Tauxy) attached to every
    /// HotSpotFinalResult made by ComputeThePrincipalStressesAndFirstDirection.
    /// </summary>
    private readonly List<FiniteElementResultDescription> _components;
    private readonly SesamCoreContext _sesamCoreContext;
    /// <summary>
    /// Null after the simple constructor; the full constructor sets it, and both stress
    /// extrapolation and TransformedWeldNormalLines go through it.
    /// </summary>
    private readonly IFatigueCheckPointHotSpotStressComputer? _fatigueCheckPointHotSpotStressComputer;
    /// <summary>
    /// Created in both constructors; ComputeDamage feeds it rainflow counts and reads back damage
    /// per stress component.
    /// </summary>
    private readonly IFatigueCheckPointHotSpotDamageComputer _fatigueCheckPointHotSpotDamageComputer;
    /// <summary>
    /// Write-once flag behind SesamCoreElements: the first set stores the dictionary and any later
    /// set is ignored.
    /// </summary>
    private bool _isSesamCoreElementsAssigned;
    private SortedDictionary<int, ISesamCoreElement>? _sesamCoreElements;
    private readonly IFatigueCheckPointSpecification _fatigueCheckPointSpecification;
    private readonly FatigueCheckPointHotSpotAnalysisSpecification _fatigueCheckPointHotSpotAnalysisSpecification;
    /// <summary>
    /// Plane-stress von Mises values below this are treated as zero stress, so their principal
    /// directions are not added to the angle statistics.
    /// </summary>
    private const double ZeroStressVonMisesTolerance = 1e-6;

    /// <summary>
    /// Simple constructor: records only the node, specification and context, and builds a damage
    /// computer over component 0. It creates no elements, extrapolation data or stress computer, so
    /// FatigueCheckPointElements stays null and the stress history methods cannot work on such an
    /// instance.
    /// </summary>
    public FatigueCheckPointHotSpot(int hotSpotNodeNumber, IFatigueCheckPointSpecification fatigueCheckPointSpecification, 
                                    ISnCurveLibrary snCurveLibrary, IUnitAdapter unitAdapter,
                                    SesamCoreContext sesamCoreContext,
                                    SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod) 
                                        : base(hotSpotNodeNumber, SesamFatigueCheckPointType.NotAssigned, snCurveLibrary, unitAdapter)
    {
        _sesamCoreContext = sesamCoreContext;
        Side = SesamFatigueCheckPointSide.NotAssigned;
        _fatigueCheckPointSpecification = fatigueCheckPointSpecification;
        _fatigueCheckPointHotSpotAnalysisSpecification = default!;
        _fatigueCheckPointHotSpotStressComputer = null;
        IsWeldNormalLineAssigned = false;
        IsWeldLineAssigned = false;
        // Thickness is left at -1.0 here instead of being read from extrapolation data as the full
        // constructor does.
        Thickness = -1.0;
        _isSesamCoreElementsAssigned = false;
        
        // A single-entry component range, so the damage computer works on component 0 only.
        List<int> componentRange = [0];
        _fatigueCheckPointHotSpotDamageComputer = FatigueCheckPointHotSpotDamageComputerFactory.Create(componentRange, sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod);
    }

    /// <summary>
    /// Full constructor: derives the hot spot type, component range and result points from the
    /// element check and side, verifies the model geometry, then builds elements, the stress
    /// computer and the damage computer. The steps are ordered: ElementLevels must exist before
    /// elements and the stress computer are made.
    /// </summary>
    public FatigueCheckPointHotSpot(FatigueCheckPointHotSpotAnalysisSpecification fatigueCheckPointHotSpotAnalysisSpecification, ISnCurveLibrary snCurveLibrary, 
                                    IUnitAdapter unitAdapter, SesamCoreContext sesamCoreContext,
                                    SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod,
                                    bool collectAllAnglesAndDirections = false) : 
        base(fatigueCheckPointHotSpotAnalysisSpecification.HotSpotNodeNumber, 
                SesamFatigueCheckPointType.NotAssigned, snCurveLibrary, unitAdapter)
    {
        _sesamCoreContext = sesamCoreContext;
        // Stored first because AdjustElementLevelData reads it back through the
        // FatigueCheckPointHotSpotAnalysisSpecification property.
        _fatigueCheckPointHotSpotAnalysisSpecification = fatigueCheckPointHotSpotAnalysisSpecification;
        IFatigueCheckPointHotSpotGeometryOptions caGeomOptions = fatigueCheckPointHotSpotAnalysisSpecification.FatigueCheckPointHotSpotOptions.FatigueCheckPointHotSpotGeometryOptions;
        IFatigueCheckPointHotSpotFiniteElementData caFieOptions = fatigueCheckPointHotSpotAnalysisSpecification.FatigueCheckPointHotSpotOptions.FatigueCheckPointHotSpotFiniteElementData;
        
        Side = fatigueCheckPointHotSpotAnalysisSpecification.Side;
         
        (SesamFatigueHotSpotType SesamFatigueHotSpotType, List<int> componentRange, List<int> resultPointIndex, List<int> resultPointNumber) = 
             FatigueCheckPointHotSpotStatic.SpecifyTheHotSpot(fatigueCheckPointHotSpotAnalysisSpecification.ElementCheck, fatigueCheckPointHotSpotAnalysisSpecification.Side);

        // The user-supplied specification is not used directly; its method, alpha and angle
        // settings are copied into a new specification whose type comes from SpecifyTheHotSpot.
        IFatigueCheckPointSpecification caFCPS = fatigueCheckPointHotSpotAnalysisSpecification.FatigueCheckPointHotSpotOptions.FatigueCheckPointSpecification;
        // This specification's Type and Method steer the model verifier below, and its Type also
        // picks the point layers in the SetResultSpecifications overload that takes stress
        // computers.
        _fatigueCheckPointSpecification = FatigueCheckPointSpecificationFactory.Create(SesamFatigueHotSpotType, caFCPS.Method, caFCPS.AlphaMethod, 
                                                                                        caFCPS.Alpha, caFCPS.AngleUnit, caFCPS.AngleTolerance);
        
        ResultPointIndex = resultPointIndex;
        ResultPointNumber = resultPointNumber;

        ConnectedElements = fatigueCheckPointHotSpotAnalysisSpecification.HotSpotPatchElements;
        WeldNormalLine = fatigueCheckPointHotSpotAnalysisSpecification.WeldNormalLine;
        WeldLine = fatigueCheckPointHotSpotAnalysisSpecification.WeldLine;
        IsWeldNormalLineAssigned = true;
        IsWeldLineAssigned = true;
        
        // Both checks throw before the verifier is built, so a null or empty start node set never
        // reaches FatigueModelVerifierFactory.
        if (fatigueCheckPointHotSpotAnalysisSpecification.StartNodeSet is null)
            throw new Exception("FatigueCheckPointHotSpot.FatigueCheckPointHotSpot -- The start node set is null. Cannot happen.");
        if (fatigueCheckPointHotSpotAnalysisSpecification.StartNodeSet.Count <= 0)
            throw new Exception("FatigueCheckPointHotSpot.FatigueCheckPointHotSpot -- The start node set is empty. Cannot happen.");
        
        // The verifier runs on the hot spot node, the weld normal and weld line directions and the
        // start nodes, and from these produces the extrapolation data, connectivity, node and
        // element levels and diagnostics that are copied out below.
        IFatigueModelVerifier fmv = FatigueModelVerifierFactory.Create(_fatigueCheckPointSpecification.Type, _fatigueCheckPointSpecification.Method, HotSpotNodeNumber, 
                                                       WeldNormalLine.Direction, WeldLine.Direction, caFieOptions, caGeomOptions, fatigueCheckPointHotSpotAnalysisSpecification.StartNodeSet);

        FatigueExtrapolateData = fmv.FatigueExtrapolateData;
        _fatigueExtrapolator = FatigueExtrapolatorFactory.Create(FatigueExtrapolateData);
        ElementNodeConnectivity = fmv.ElementNodeConnectivity;
        NodeLevels = fmv.NodeLevels;
        StartNodes = fmv.StartNodes;
        Diagnostics = fmv.Diagnostics;

        // Must run before AddElementsToTheHotSpot and the stress computer factory, since both read
        // ElementLevels.
        AdjustElementLevelData(fmv);
        
        // Created empty here and then filled with one entry per connected element.
        FatigueCheckPointElements = new SortedDictionary<int, IFatigueCheckPointElement>();
        AddElementsToTheHotSpot(fatigueCheckPointHotSpotAnalysisSpecification.ElementCheck, fatigueCheckPointHotSpotAnalysisSpecification.Side);

        // Gets the adjusted ElementLevels and the component range, so it sees the same patch type
        // on shell-shell entries as the elements do.
        _fatigueCheckPointHotSpotStressComputer = FatigueCheckPointHotSpotStressComputerFactory.Create(HotSpotNodeNumber, 
                                                        fatigueCheckPointHotSpotAnalysisSpecification.ElementCheck, caFieOptions, ElementLevels, componentRange, FatigueExtrapolateData, sesamCoreContext);

        Thickness = FatigueExtrapolateData.ElementThicknessAtHotSpot;
        _isSesamCoreElementsAssigned = false;
        // The flag passed to PrincipalStressComputerFactory is fixed at true for every hot spot.
        _principalStressComputer = PrincipalStressComputerFactory.Create(true);
        IsTransformedWeldNormalLinesNotAssigned = true;
        // Order matters: the three descriptors match the first three entries of each extrapolated
        // stress array, which are read as σxx, σyy and τxy.
        _components = [ new FiniteElementResultDescription(RdstressCompRef.Sigxx),
                        new FiniteElementResultDescription(RdstressCompRef.Sigyy),
                        new FiniteElementResultDescription(RdstressCompRef.Tauxy)];
    
        // Keys 0 and 1 match the resultPoint argument of UpdatePrincipalStressAngle, which is the
        // first and second extrapolated result point.
        HotSpotPrincipalStressAngles = new SortedDictionary<int, IAngleAnalysis>{{0, new AngleAnalysis()},{1, new AngleAnalysis()}};
        // Alpha and Method are copied after creation so damage uses the same values as the derived
        // check point specification.
        _fatigueCheckPointHotSpotDamageComputer = FatigueCheckPointHotSpotDamageComputerFactory.Create(componentRange, sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod);
        _fatigueCheckPointHotSpotDamageComputer.Alpha = _fatigueCheckPointSpecification.Alpha;
        _fatigueCheckPointHotSpotDamageComputer.Method = _fatigueCheckPointSpecification.Method;
    }

    /// <summary>
    /// Picks the element levels used from now on. For the two shell-shell element checks every
    /// entry is rebuilt with the same identifier and element line plus the configured hot spot
    /// patch type, and the level keys are kept. For any other check the verifier's dictionary is
    /// used as it is, so both objects share one instance.
    /// </summary>
    private void AdjustElementLevelData(IFatigueModelVerifier fatigueModelVerifier)
    {
        // Reads the property, which only holds data after the full constructor has stored the
        // analysis specification.
        if (FatigueCheckPointHotSpotAnalysisSpecification.ElementCheck == SesamFatigueElementCheck.ShellShellWeld ||
            FatigueCheckPointHotSpotAnalysisSpecification.ElementCheck == SesamFatigueElementCheck.ShellShellBase)
        {
            ElementLevels = new SortedDictionary<int, List<ElementLevelEntry>>();
            foreach (KeyValuePair<int, List<ElementLevelEntry>> keyValuePair in fatigueModelVerifier.ElementLevels)
            {
                List<ElementLevelEntry> elementLevelEntries = new List<ElementLevelEntry>();
                foreach (ElementLevelEntry elementLevelEntry in keyValuePair.Value)
                {
                    ElementLevelEntry newElementLevelEntry =
                        new ElementLevelEntry(elementLevelEntry.ElementIdentifier, elementLevelEntry.ElementLine,
                                         FatigueCheckPointHotSpotAnalysisSpecification.FatigueCheckPointHotSpotOptions.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType);
                    elementLevelEntries.Add(newElementLevelEntry);
                }
                ElementLevels.Add(keyValuePair.Key, elementLevelEntries);
            }    
        }
        else
        {
            ElementLevels = fatigueModelVerifier.ElementLevels;
        }
    }

    public List<(string, int)> Diagnostics { get; }
    /// <summary>
    /// Set only by AdjustElementLevelData; the element identifiers across all levels must be
    /// distinct, since AddElementsToTheHotSpot puts them into one dictionary.
    /// </summary>
    public SortedDictionary<int, List<ElementLevelEntry>> ElementLevels { get; private set; } // { key = level[0,1,2,...] }
    public SortedDictionary<int, Dictionary<int, Point>> NodeLevels { get; } // { key = level[0,1,2,...] }
    public IFatigueExtrapolateData FatigueExtrapolateData { get; }
    public List<int> StartNodes { get; }
    public Adjacency ElementNodeConnectivity { get; }
    public IWeldNormalLine WeldNormalLine { get; }
    public IWeldLine WeldLine { get; }
    public bool IsWeldNormalLineAssigned { get; }
    public bool IsWeldLineAssigned { get; }
    public override List<int> ResultPointIndex { get; }
    public override List<int> ResultPointNumber { get; }

    /// <summary>
    /// Hot spot principal stresses come from extrapolated values in ComputeTheStressHistories, so
    /// this per-point base entry, like the other overrides below, always throws.
    /// </summary>
    public override void ComputePrincipalStress(int timeStepId, double timeStep, SortedDictionary<int, List<double>> principalStressHistory)
    {
        throw new NotSupportedException("ComputePrincipalStress is not supported for hot spot check points. Use ComputeTheStressHistories instead.");
    }

    public override IFiniteElementResult Result
    {
        get => throw new NotSupportedException("Result property is not supported for hot spot check points.");
        set => throw new NotSupportedException("Result property is not supported for hot spot check points.");
    }

    public override void SetResultData(int resultCaseId, IFiniteElementModel finiteElementModel)
    {
        throw new NotSupportedException("SetResultData is not supported for hot spot check points. Use SetResultSpecifications instead.");
    }

    public override void SetResultData(IFiniteElementResultCase finiteElementResultCase, IFiniteElementResult finiteElementResult)
    {
        throw new NotSupportedException("SetResultData is not supported for hot spot check points. Use SetResultSpecifications instead.");
    }

    public override List<HotSpotResult> GetResultDataForHotSpot(IFiniteElementResultCase finiteElementResultCase,
        IFiniteElementResult finiteElementResult, EngineeringAdaptions engineeringAdaptions = EngineeringAdaptions.None)
    {
        throw new NotSupportedException("GetResultDataForHotSpot is not supported for hot spot check points. Use ComputeTheStressHistories instead.");
    }

    public override IElementStressResultSpecification FiniteElementResultSpecification()
    {
        throw new NotSupportedException("FiniteElementResultSpecification is not supported for hot spot check points. Use SetResultSpecifications instead.");
    }

    public override void SetResultAdapter(IElementStressResultSpecification finiteElementResultSpecification)
    {
        throw new NotSupportedException("SetResultAdapter is not supported for hot spot check points. Use SetResultSpecifications instead.");
    }

    public override void SetResultAdapter(ISesamCoreElementStressComputer sesamCoreElementStressComputer, (List<IResultPointLayer> Closed, List<IResultPointLayer> Open) standardResultPoints)
    {
        throw new NotSupportedException("SetResultAdapter is not supported for hot spot check points. Use SetResultSpecifications instead.");
    }

    /// <summary>
    /// The hot spot node number is the entry number handed to the base constructor.
    /// </summary>
    public int HotSpotNodeNumber => FatigueCheckPointEntry;
    public SesamFatigueCheckPointSide Side { get; }
    public IFatigueCheckPointSpecification FatigueCheckPointSpecification => _fatigueCheckPointSpecification;
    public FatigueCheckPointHotSpotAnalysisSpecification FatigueCheckPointHotSpotAnalysisSpecification => _fatigueCheckPointHotSpotAnalysisSpecification;
    public double Thickness { get; }
    public List<int> ConnectedElements { get; }
    /// <summary>
    /// Gives each hot spot element its stress result specification. Entries are handled in
    /// ascending element number; the first number that is not a connected element throws, and the
    /// elements handled before it keep their new adapters.
    /// </summary>
    public void SetResultSpecifications(SortedDictionary<int, IElementStressResultSpecification> elementStressResultSpecifications)
    {
        if (FatigueCheckPointElements is null)
        {
            throw new ApplicationException("FatigueCheckPointHotSpot.SetResultSpecifications -- " +
                                           "FatigueCheckPointElements is not initialized. " +
                                           "This method cannot be called on a hot spot created with the simple constructor.");    
        }
        // Extra elements in the input are not ignored; every key must belong to this hot spot.
        foreach (KeyValuePair<int, IElementStressResultSpecification> keyValuePair in elementStressResultSpecifications)
        {
            if (FatigueCheckPointElements.TryGetValue(keyValuePair.Key, out IFatigueCheckPointElement? fatigueCheckPointElement))
            {
                fatigueCheckPointElement.SetResultAdapter(keyValuePair.Value);
            }
            else // Exception
            {
                throw new ApplicationException("FatigueCheckPointHotSpot.SetResultSpecifications -- Inconsistent Element Stress Result Specification -- " +
                           "this Fatigue Check Point Hotspot does not contain element number = " + keyValuePair.Key.ToString(CultureInfo.InvariantCulture));
            }
        }
    }

    /// <summary>
    /// Same element matching as the overload above, but each element also gets result point layers
    /// chosen from the core context and the element type of its stress computer.
    /// </summary>
    public void SetResultSpecifications(SortedDictionary<int, ISesamCoreElementStressComputer> sesamCoreElementStressComputer)
    {
        if (FatigueCheckPointElements is null)
        {
            throw new ApplicationException("FatigueCheckPointHotSpot.SetResultSpecifications -- " +
                                           "FatigueCheckPointElements is not initialized. " +
                                           "This method cannot be called on a hot spot created with the simple constructor.");    
        }
        
        foreach (KeyValuePair<int, ISesamCoreElementStressComputer> keyValuePair in sesamCoreElementStressComputer)
        {
            if (FatigueCheckPointElements.TryGetValue(keyValuePair.Key, out IFatigueCheckPointElement? fatigueCheckPointElement))
            {
                // In the SilentTree context only one set of layers is passed, in the second (open)
                // slot with an empty closed list: centroid layers for NominalSup, centre-surface
                // layers for every other hot spot type.
                if(_sesamCoreContext == SesamCoreContext.SilentTree)
                {
                    if(_fatigueCheckPointSpecification.Type == SesamFatigueHotSpotType.NominalSup)
                    {
                        fatigueCheckPointElement.SetResultAdapter(keyValuePair.Value, ([],Rdielcor.ComputeCentroidPointLayers(keyValuePair.Value.ElementType)));
                    }
                    else // Hot spot stress
                    {
                        fatigueCheckPointElement.SetResultAdapter(keyValuePair.Value, ([], Rdielcor.ComputeCentreSurfacePointLayers(keyValuePair.Value.ElementType)));
                    }
                }
                else // Sima
                {
                    // Any other context gets the full closed and open result point layers for the
                    // element type.
                    fatigueCheckPointElement.SetResultAdapter(keyValuePair.Value, Rdielcor.ComputeResultPointLayers(keyValuePair.Value.ElementType));
                }
                
            }
            else // Exception
            {
                throw new ApplicationException("FatigueCheckPointHotSpot.SetResultSpecifications -- Inconsistent Element Stress Result Specification -- " +
                                               "this Fatigue Check Point Hotspot does not contain element number = " + keyValuePair.Key.ToString(CultureInfo.InvariantCulture));
            }
        }
    }

    public SortedDictionary<int, IFatigueCheckPointElement>? FatigueCheckPointElements { get; }

    /// <summary>
    /// Write-once element map: reading before the first set throws, and the first set wins for
    /// good.
    /// </summary>
    public SortedDictionary<int, ISesamCoreElement> SesamCoreElements
    {
        get
        {
            if (_isSesamCoreElementsAssigned)
            {
                return _sesamCoreElements!;
            }
            else
            {
                throw new ApplicationException("FatigueCheckPointHotSpot.SesamCoreElements is not set");
            }
        }
        // A set after the first is silently ignored, and passing null still counts as assigned.
        set
        {
            if (!_isSesamCoreElementsAssigned)
            {
                _isSesamCoreElementsAssigned = true;
                _sesamCoreElements = value;
            }
        }
    }

    /// <summary>
    /// Forwards to the stress computer and is write-once through
    /// IsTransformedWeldNormalLinesNotAssigned: reading before the first set throws, and later sets
    /// are ignored.
    /// </summary>
    public SortedDictionary<int, ITransformedWeldNormalLine> TransformedWeldNormalLines
    {
        get
        {
            if (!IsTransformedWeldNormalLinesNotAssigned)
                return _fatigueCheckPointHotSpotStressComputer!.TransformedWeldNormalLines;
            throw new ApplicationException("FatigueCheckPointHotSpot.TransformedWeldNormalLines - Transformed weld normal lines are not assigned");
        }
        set
        {
            if (IsTransformedWeldNormalLinesNotAssigned)
            {
                IsTransformedWeldNormalLinesNotAssigned = false;
                _fatigueCheckPointHotSpotStressComputer!.TransformedWeldNormalLines = value;
            }
        }
    }

    /// <summary>
    /// True until TransformedWeldNormalLines is first set.
    /// </summary>
    public bool IsTransformedWeldNormalLinesNotAssigned { get; private set; }

    /// <summary>
    /// Builds the hot spot stress history: each time step is extrapolated to one or two result
    /// points, a stress-type k-factor is applied, and each point becomes a HotSpotFinalResult.
    /// Results for the first point are stored under key 1 and results for the second under key 2,
    /// one entry per time step in input order. Key 1 is always present, even for an empty input
    /// list; key 2 only if some step gave a second point.
    /// </summary>
    public SortedDictionary<int, List<HotSpotFinalResult>> ComputeTheStressHistories(List<ITimeStepAndResult> timeStepsAndResults)
    {
        SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults = new SortedDictionary<int, List<HotSpotFinalResult>>(); // result point a, b, etc. { key = 0, 1,..., value = HotSpotFinalResult}
        List<HotSpotFinalResult> resultsZ1 = [];
        List<HotSpotFinalResult> resultsZ2 = [];
        int idx = 0;
        
        foreach (ITimeStepAndResult timeStepAndResult in timeStepsAndResults)
        {
            SortedDictionary<int, double[]> extrapolatedStresses = GetExtrapolatedStresses(timeStepAndResult);

            // Every step must yield one or two extrapolated points; zero or more than two throws,
            // naming the check point and its external start nodes and patch elements.
            if(extrapolatedStresses.Count < 1 || extrapolatedStresses.Count > 2)
            {
                throw new ApplicationException("FatigueCheckPointHotSpot.ComputeTheStressHistories -- " +
                                               "Illegal extrapolated stress container, " +
                                               "number of results = " + extrapolatedStresses.Count.ToString(CultureInfo.InvariantCulture) + ", " +
                                               "CheckPointId = " + FatigueCheckPointHotSpotAnalysisSpecification.CheckPointId.ToString(CultureInfo.InvariantCulture) + ", " +
                                               "StartNodeSet = " + string.Join(",",FatigueCheckPointHotSpotAnalysisSpecification.StartNodeSetExternal.Select(x => x.ToString(CultureInfo.InvariantCulture))) + ", " +
                                               "HotSpotPatchElements = " + string.Join(",",FatigueCheckPointHotSpotAnalysisSpecification.HotSpotPatchElementsExternal.Select(x => x.ToString(CultureInfo.InvariantCulture))));
            }
           
            // One point is treated as a membrane state; two points as a bending state, with the
            // first and last entries in key order passed as the two surfaces.
            if(extrapolatedStresses.Count == 1)
            {   
                // Membrane state
                StressTypeKFactorComputer.ApplyToMembraneState(extrapolatedStresses.First().Value, _stressTypeKFactor);
            }
            else
            {
                // Bending state
                StressTypeKFactorComputer.ApplyToBendingState(extrapolatedStresses.First().Value, extrapolatedStresses.Last().Value, _stressTypeKFactor);
            }
            
            // Runs after the k-factor step, on the same extrapolated arrays.
            List<HotSpotFinalResult> resultsForEachCheckPoint = ComputeThePrincipalStressesAndFirstDirection(extrapolatedStresses);

            // Points with an effective stress near zero are still stored as results; only their
            // angle accumulation is skipped inside UpdatePrincipalStressAngle.
            if (resultsForEachCheckPoint.Count >= 1)
            {
                UpdatePrincipalStressAngle(idx, 0, resultsForEachCheckPoint[0].StressComponents.ListA, resultsForEachCheckPoint[0].Direction);
                resultsZ1.Add(resultsForEachCheckPoint[0]);
            }

            if (resultsForEachCheckPoint.Count == 2)
            {
                UpdatePrincipalStressAngle(idx, 1, resultsForEachCheckPoint[1].StressComponents.ListA, resultsForEachCheckPoint[1].Direction);
                resultsZ2.Add(resultsForEachCheckPoint[1]);
            }

            idx++;
        }

        hotSpotFinalResults.Add(1, resultsZ1);
        if (resultsZ2.Count > 0)
        {
            hotSpotFinalResults.Add(2, resultsZ2);
        }

        return hotSpotFinalResults;
    }
    
    public SortedDictionary<int, IAngleAnalysis> HotSpotPrincipalStressAngles { get; }
    
    /// <summary>
    /// Clears the accumulated angles for both result points without removing the entries, so later
    /// stress histories accumulate from empty.
    /// </summary>
    public void ClearHotSpotPrincipalStressAngles()
    {
        foreach (KeyValuePair<int, IAngleAnalysis> keyValuePair in HotSpotPrincipalStressAngles)
        {
            keyValuePair.Value.Clear();
        }
    }
    
    /// <summary>
    /// Order matters: the rainflow counts and time step data must be set on the damage computer
    /// before ComputeDamage runs, and GetDamage then gives one damage array per stress component.
    /// </summary>
    public List<(int componentNumber, double[] damage)> ComputeDamage(IFatigueRunData fatigueRunData, IRainflowCycleCountAccumulator rainflowCycleCountAccumulator, ITimeStepInformation timeStepData, SesamFatigueHotSpotEffectiveStressMethod method)
    {
        _fatigueCheckPointHotSpotDamageComputer.SetHotSpotFinalResults(rainflowCycleCountAccumulator.RainflowCycleCounts, timeStepData);
        _fatigueCheckPointHotSpotDamageComputer.ComputeDamage(method, fatigueRunData.SnCurveInstitution, fatigueRunData.SnCurveName, _snCurveLibrary, fatigueRunData.ThicknessCorrectionFactor());
        return _fatigueCheckPointHotSpotDamageComputer.GetDamage();
    }

    // { key = 1,.. ; value = HotSpotFinalResult (As a minimum from 2 time steps due to amplitude and also for SD and SH: List<RainflowCycleCount>)}
    public static SortedDictionary<int, List<HotSpotFinalResult>> ComputeHotSpotFinalResultsInCp(SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults, List<double[]> listOfTransformationMatrices)
    {
        // Rotates every stored time-step result into the critical plane. With one matrix all
        // groups share it; with more, the n-th group in key order uses matrix n. Example: keys {1,
        // 2} with two matrices put key 1 through matrix 0 and key 2 through matrix 1; with one
        // matrix both use matrix 0.
        int i = 0;
        // The index only advances between groups, never within a group's time steps, so every time
        // step of one group uses the same matrix.
        bool rotationOfCriticalPlaneActive = listOfTransformationMatrices.Count > 1; 
        SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResultsInCp = new SortedDictionary<int, List<HotSpotFinalResult>>();
        
        foreach (var hotSpotFinalResult in hotSpotFinalResults)
        {
            List<HotSpotFinalResult> finalResultsInCp = new List<HotSpotFinalResult>();
            foreach (var timeStepResult in hotSpotFinalResult.Value)
            {
                // An empty matrix list fails on the first time-step result, and more groups than
                // matrices fails on the first group left without one.
                HotSpotFinalResult newTimeStepResult = TransformHotSpotResultToCriticalPlane(listOfTransformationMatrices[i], timeStepResult);
                finalResultsInCp.Add(newTimeStepResult);
            }
            
            hotSpotFinalResultsInCp.Add(hotSpotFinalResult.Key, finalResultsInCp);
            
            if (rotationOfCriticalPlaneActive)
            {
                i++; // iterate only for Z1 and Z2, and not result point a,b,..
            }
        }

        return hotSpotFinalResultsInCp;
    }

    /// <summary>
    /// Converts a critical plane angle in degrees to radians in [0, 2π) by adding a full turn to
    /// negative angles. Example: 45° gives 0.7854 rad; -30° gives -0.5236, then 5.7596 rad.
    /// </summary>
    public static double ComputeThetaInRadians(double criticalPlaneAngle)
    {
        double theta = criticalPlaneAngle * Math.PI / 180.0; // In the range [-90,90]
        if (theta < 0.0) theta += 2.0 * Math.PI;
        return theta;
    }
    
    /// <summary>
    /// Gets the stresses at one time step and extrapolates them to the hot spot, returning the
    /// result points keyed as the extrapolator gives them. The patch type picks the stress source
    /// and extrapolator, and for first-order contours the configured effective stress method picks
    /// between extrapolation and the analytic 0.5t evaluation.
    /// </summary>
    private SortedDictionary<int, double[]> GetExtrapolatedStresses(ITimeStepAndResult result)
    {
        // Right-angled and parallelogram contours on first-order elements share the extrapolator
        // built in the constructor.
        if (FatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType ==
            SesamFatigueHotSpotPatchType.UsedRightAngledContour
            ||
            FatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType ==
            SesamFatigueHotSpotPatchType.UsedParallelogramContour
            )
        {
            SortedDictionary<int, List<double[]>> stressesForExtrapolation =
                _fatigueCheckPointHotSpotStressComputer!.GetStressesForExtrapolation(result);
            // Any S4341 method other than these two throws, naming the method.
            if (FatigueExtrapolateData.SesamFatigueHotSpotEffectiveStressRpc203MethodS4341 ==
                SesamFatigueHotSpotEffectiveStressMethodS4341.FourPointSPerSlideExtrapolation)
            {
                return _fatigueExtrapolator.Extrapolate(stressesForExtrapolation, 3);
            }
            else if (FatigueExtrapolateData.SesamFatigueHotSpotEffectiveStressRpc203MethodS4341 ==
                     SesamFatigueHotSpotEffectiveStressMethodS4341.AnalyticMethodAt05T)
            {
                return _fatigueExtrapolator.GetStressesAt05T(stressesForExtrapolation, 3);
            }
            else
            {
                throw new ApplicationException("FatigueCheckPointHotSpot.GetExtrapolatedStresses - extrapolation method - " +
                                               FatigueExtrapolateData.SesamFatigueHotSpotEffectiveStressRpc203MethodS4341.ToString());
            }
        }
        else if (FatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions
                 .SesamFatigueHotSpotPatchType ==
                 SesamFatigueHotSpotPatchType.UsedRightAngledContourWithSecondOrderElements
                 ||
                 FatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions
                 .SesamFatigueHotSpotPatchType == SesamFatigueHotSpotPatchType
                     .UsedParallelogramContourWithSecondOrderElements
                )
        {
            (SortedDictionary<int, List<double[]>> stressesForExtrapolation, List<double> sListOfCoordinates) =
                _fatigueCheckPointHotSpotStressComputer!.GetSecondOrderStressesForExtrapolation(result);
            // For second-order elements the sampling coordinates come back with each time step's
            // stresses, so a new extrapolator is built from them on every call.
            IFatigueExtrapolator fatigueExtrapolator = FatigueExtrapolatorFactory.Create(sListOfCoordinates);
            return fatigueExtrapolator.Extrapolate(stressesForExtrapolation, 3);
        }
        {
            // Reached for any patch type other than the four contour types above.
            throw new ApplicationException("FatigueCheckPointHotSpot.GetExtrapolatedStresses - unknown patch type - " +
                                           FatigueExtrapolateData.FatigueCheckPointHotSpotGeometryOptions.SesamFatigueHotSpotPatchType.ToString());
        }
    }
    
    // { key = 1 (second result point);  Z2 } will also be added
    // HotSpotFinalResults contains all the results needed for the final fatigue analysis
    private List<HotSpotFinalResult> ComputeThePrincipalStressesAndFirstDirection(SortedDictionary<int, double[]> extrapolatedStresses)
    {
        // Makes one HotSpotFinalResult per extrapolated point in key order, keeping the
        // extrapolator's key as the result point id and setting the time step to 0.0.
        List<HotSpotFinalResult> hotSpotFinalResults = [];
        foreach (var stress in extrapolatedStresses)
        {
            // The three component descriptors and the principal stress computer are passed in, so
            // each result carries its principal stresses and first principal direction.
            hotSpotFinalResults.Add(new HotSpotFinalResult(stress.Key, 0.0, new PairList<double>(stress.Value), 
                                    _components, _principalStressComputer));            
        }
        return hotSpotFinalResults;
    }

    /// <summary>
    /// Adds the principal direction of one result point to that point's angle statistics unless the
    /// stress state is close to zero. resultPoint 0 or 1 chooses the entry in
    /// HotSpotPrincipalStressAngles.
    /// </summary>
    private void UpdatePrincipalStressAngle(int idx, int resultPoint, double[] stressComponents, double[] direction)
    {
        // The first three components are read as σxx, σyy and τxy for a plane-stress von Mises
        // value. Example: σxx=σyy=τxy=0 gives 0, below 1e-6, so nothing is accumulated.
        if (EffectiveStressVariants.VonMisesPlaneStress(stressComponents[0], stressComponents[1], stressComponents[2]) < ZeroStressVonMisesTolerance)
        {
            return; // Should not be accumulated in the statistics
        }
        HotSpotPrincipalStressAngles[resultPoint].Accumulate(direction);
    }
    
    /// <summary>
    /// Creates one check-point element for each connected element, looking up that element's line
    /// in the element levels. Every element gets the given check and side, an angle of 90.0 and the
    /// FS element method.
    /// </summary>
    private void AddElementsToTheHotSpot(SesamFatigueElementCheck fatigueElementCheck, SesamFatigueCheckPointSide fatigueCheckPointSide)
    {
        // Flattens all levels into one lookup from element identifier to element line.
        SortedDictionary<int, ElementLine> elementLines = [];
        // { key = level[0,1,2,...] }
        foreach (KeyValuePair<int, List<ElementLevelEntry>> keyValuePair in ElementLevels)
        {
            foreach (ElementLevelEntry elementLevelEntry in keyValuePair.Value)
            {
                // Add throws if an identifier appears twice across levels.
                elementLines.Add(elementLevelEntry.ElementIdentifier, elementLevelEntry.ElementLine);    
            }
        }
        
        foreach (var elementNumber in ConnectedElements)
        {
            // Every connected element must appear in ElementLevels; a missing one throws
            // KeyNotFoundException from the indexer.
            FatigueCheckPointElementAnalysisSpecification fatigueCheckPointElementAnalysisSpecification = new FatigueCheckPointElementAnalysisSpecification(fatigueElementCheck, fatigueCheckPointSide, elementLines[elementNumber], 90.0);
            FatigueCheckPointElements!.Add(elementNumber, FatigueCheckPointFactory.CreateCheckPointElement(elementNumber, WeldNormalLine, fatigueCheckPointElementAnalysisSpecification, _snCurveLibrary, _unitAdapter, _sesamCoreContext, SesamFatigueCheckPointElementMethod.FsMethod));
        }
    }

    /// <summary>
    /// Rotates the in-plane stress state of one result with the given transformation matrix. The
    /// first three components are replaced by the rotated values, the components at index 3 and 4
    /// are copied unchanged, and the result point, time step, component types, component index and
    /// direction are carried over.
    /// </summary>
    private static HotSpotFinalResult TransformHotSpotResultToCriticalPlane(double[] transformationMatrix, HotSpotFinalResult timeStepResult)
    {
        double[] originalStress = timeStepResult.StressComponents.ListA;
        double[] newStress = StressAlignmentComputer.ComputeStressState2D(transformationMatrix, originalStress);
        // The original stress must have at least five entries, since index 3 and 4 are read
        // directly.
        PairList<double> newStressAndShears = new PairList<double>([newStress[0], newStress[1], newStress[2], originalStress[3], originalStress[4]]);
        HotSpotFinalResult newTimeStepResult = new HotSpotFinalResult(timeStepResult.ResultPointId, timeStepResult.TimeStep, newStressAndShears, timeStepResult.StressComponentTypes, timeStepResult.StressComponentIndex, timeStepResult.Direction);
        return newTimeStepResult;
    }
}
