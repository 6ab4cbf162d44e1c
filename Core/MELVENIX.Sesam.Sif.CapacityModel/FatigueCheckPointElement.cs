/*
 * Turns finite element stress results for one element into fatigue inputs: stress histories at
 * result points and, from rainflow counts, damage per result point. SetResultAdapter must run
 * first, because every later method reads what it builds: FiniteElementStressAdapter, the result
 * point lists, the result specification and the set of result points to skip. For each time step,
 * a stress transformer produces transformed stresses; in the component path under SesamCore, an
 * engineering adaptor does this instead. From those stresses, principal stresses are computed and
 * reduced to per-point values by a principal stress selector or an element method strategy.
 * Histories go into sorted dictionaries keyed by result point, each list in the order the time
 * steps were given. The instance reuses fixed scratch arrays for principal stresses, direction
 * vectors and transformations, so calls on one instance must not overlap.
 */
using System.Collections.Immutable;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Sif.Engineering;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Besides its own state, the class uses members inherited from FatigueCheckPoint.
/// _stressTypeKFactor is handed to every stress transformer, and _stressHistory and _pStress
/// receive the histories written by ComputePrincipalStress. SetComputePrincipalStressHistory and
/// IsResultAdapterAssigned gate parts of the work.
/// </summary>
public class FatigueCheckPointElement : FatigueCheckPoint, IFatigueCheckPointElement, IWeldNormalLineHolder
{
    /// <summary>
    /// Set by either SetResultAdapter overload and returned by FiniteElementResultSpecification.
    /// ComputeOrthogonalResultPoints reads its Rdpoints, so it must be set before that scan runs.
    /// </summary>
    private IElementStressResultSpecification? _finiteElementResultSpecification;
    private readonly IPrincipalStressComputer _principalStressComputer;
    private readonly IPrincipalStressSelector _principalStressSelector;
    private readonly SesamCoreContext _sesamCoreContext;
    private readonly IElementMethodStrategy _elementMethodStrategy;
    private readonly IFiniteElementStressTransformerFactory _stressTransformerFactory;
    /// <summary>
    /// Optional; when null, no per-time-step finalisation is signalled. The same monitor is also
    /// given to the element method strategy at construction.
    /// </summary>
    private readonly IAxisSelectionMonitor? _axisSelectionMonitor;
    /// <summary>
    /// Receives the Screening2D sector-method warning from the constructor and one warning per
    /// skipped result point from ComputeOrthogonalResultPoints.
    /// </summary>
    private readonly IFatigueAnalysisDiagnostics? _diagnostics;
    /// <summary>
    /// Taken from the analysis specification and passed to the projection test that decides whether
    /// a result point is orthogonal to the weld normal line.
    /// </summary>
    private readonly double _projectionLengthTolerance;
    /// <summary>
    /// Holds 0-based positions within ResultPoint.ResultPointIndex, not the index values
    /// themselves. It stays null until a point fails the projection test, so every reader checks
    /// for null first. Example: if ResultPointIndex is [4, 7, 9] and only the second point fails,
    /// the set holds 1 and the point with index 7 is skipped.
    /// </summary>
    private HashSet<int>? _orthogonalResultPointIndices;
    /// <summary>
    /// Scratch buffers shared by every call: three principal stresses and three transformed
    /// direction cosines. They are overwritten for each result point, so a value read from them
    /// belongs to the last point processed.
    /// </summary>
    private readonly double[] _principalStresses;
    private readonly double[] _transformedDirectionCosines;
    /// <summary>
    /// Nine-element buffers, room for a 3 by 3 matrix: the rdpoint transformation and the principal
    /// direction vectors. The direction vectors hold one group per principal stress, which
    /// AddToPrincipalStressHistory reads at offset (axis - 1) * number of principal stresses.
    /// </summary>
    private readonly double[] _rdpointsTransformationMatrix;
    private readonly double[] _principalStressDirectionVectors;

    /// <summary>
    /// Creates an element check point without a weld normal line.
    /// </summary>
    /// <param name="elementNumber"></param>
    /// <param name="fatigueCheckPointElementAnalysisSpecification"></param>
    /// <param name="snCurveLibrary"></param>
    /// <param name="unitAdapter"></param>
    /// <param name="sesamCoreContext"></param>
    /// <param name="sesamFatigueCheckPointElementMethod"></param>
    /// <param name="principalStressComputer"></param>
    /// <param name="stressTransformerFactory"></param>
    /// <param name="principalStressSelector"></param>
    /// <param name="axisSelectionMonitor"></param>
    /// <param name="diagnostics">Central diagnostics sink for capacity-model warnings (<c>null</c> = silent).</param>
    public FatigueCheckPointElement(int elementNumber, FatigueCheckPointElementAnalysisSpecification fatigueCheckPointElementAnalysisSpecification, 
        ISnCurveLibrary snCurveLibrary, IUnitAdapter unitAdapter, SesamCoreContext sesamCoreContext, SesamFatigueCheckPointElementMethod sesamFatigueCheckPointElementMethod, IPrincipalStressComputer? principalStressComputer = null,
        IFiniteElementStressTransformerFactory? stressTransformerFactory = null, 
        IPrincipalStressSelector? principalStressSelector = null,
        IAxisSelectionMonitor? axisSelectionMonitor = null,
        IFatigueAnalysisDiagnostics? diagnostics = null) :
        this(elementNumber, null, fatigueCheckPointElementAnalysisSpecification, snCurveLibrary, unitAdapter, sesamCoreContext, sesamFatigueCheckPointElementMethod, principalStressComputer, stressTransformerFactory, principalStressSelector, axisSelectionMonitor, diagnostics)
    {
    }

    /// <summary>
    /// Creates an element check point, optionally with a weld normal line.
    /// </summary>
    /// <param name="elementNumber"></param>
    /// <param name="weldNormalLine"></param>
    /// <param name="fatigueCheckPointElementAnalysisSpecification"></param>
    /// <param name="snCurveLibrary"></param>
    /// <param name="unitAdapter"></param>
    /// <param name="sesamCoreContext"></param>
    /// <param name="sesamFatigueCheckPointElementMethod"></param>
    /// <param name="principalStressComputer"></param>
    /// <param name="stressTransformerFactory"></param>
    /// <param name="principalStressSelector"></param>
    /// <param name="axisSelectionMonitor"></param>
    /// <param name="diagnostics">Central diagnostics sink for capacity-model warnings (<c>null</c> = silent).</param>
    /// <exception cref="System.ArgumentException"></exception>
    public FatigueCheckPointElement(int elementNumber, IWeldNormalLine? weldNormalLine, FatigueCheckPointElementAnalysisSpecification fatigueCheckPointElementAnalysisSpecification, ISnCurveLibrary snCurveLibrary, IUnitAdapter unitAdapter,
        SesamCoreContext sesamCoreContext, SesamFatigueCheckPointElementMethod sesamFatigueCheckPointElementMethod, IPrincipalStressComputer? principalStressComputer = null, IFiniteElementStressTransformerFactory? stressTransformerFactory = null, 
        IPrincipalStressSelector? principalStressSelector = null, IAxisSelectionMonitor? axisSelectionMonitor = null,
        IFatigueAnalysisDiagnostics? diagnostics = null)
        : base(elementNumber, SesamFatigueCheckPointType.Element, snCurveLibrary, unitAdapter)
    {
        // A sector method of None is reserved for "no weld normal line assigned".
        if (weldNormalLine is not null && weldNormalLine.Method == SesamFatigueSectorMethod.None)
        {
            // Rejected here so that a non-null WeldNormalLine always carries a real sector method,
            // since IsWeldNormalLineAssigned is derived from the null test alone.
            throw new ArgumentException(
                $"A weld normal line was provided but its sector method is None. " +
                $"None is a sentinel for 'no WNL assigned'. Use the constructor overload without weld normal line, " +
                $"or assign a valid sector method (Sector or Area). Element: {elementNumber}.",
                nameof(weldNormalLine));
        }
        ElementNumber = elementNumber;
        // Every later branch on weld normal lines tests this flag, not the sector method.
        IsWeldNormalLineAssigned = weldNormalLine is not null;
        WeldNormalLine = weldNormalLine;
        _diagnostics = diagnostics;
        // The weld normal line is not used by Screening2D; its sector method is ignored there.
        if (sesamFatigueCheckPointElementMethod == SesamFatigueCheckPointElementMethod.Screening2D && weldNormalLine is not null && weldNormalLine.Method != SesamFatigueSectorMethod.None)
        {
            // Only a warning: construction continues and the weld normal line stays assigned, so
            // IsWeldNormalLineAssigned is still true under Screening2D.
            _diagnostics?.Warning($"Screening2D does not use sector methods. SesamFatigueSectorMethod '{weldNormalLine.Method}' " +
                                  $"is ignored for element {elementNumber}. The effective sector method is None.");
        }

        // Element check and check point side are also passed to the stress adapter factory and the
        // engineering adaptor. The element check picks the result point layers in
        // SetResultAdapter.
        SesamFatigueElementCheck = fatigueCheckPointElementAnalysisSpecification.FatigueElementCheck;
        SesamFatigueCheckPointSide = fatigueCheckPointElementAnalysisSpecification.FatigueCheckPointSide;
        ElementLine = fatigueCheckPointElementAnalysisSpecification.ElementLine;
        ElementSide = fatigueCheckPointElementAnalysisSpecification.ElementSide;
        // Each collaborator left null is replaced by a default: a computer from
        // PrincipalStressComputerFactory.Create(true), a new PrincipalStressSelector and a new
        // FiniteElementStressTransformerFactory.
        _principalStressComputer = principalStressComputer ?? PrincipalStressComputerFactory.Create(true);
        _principalStressSelector = principalStressSelector ?? new PrincipalStressSelector();
        _stressTransformerFactory = stressTransformerFactory ?? new FiniteElementStressTransformerFactory();
        _sesamCoreContext = sesamCoreContext;
        _principalStresses = new double[3];
        _transformedDirectionCosines = new double[3];
        _rdpointsTransformationMatrix = new double[9];
        _principalStressDirectionVectors = new double[9];
        SesamFatigueCheckPointElementMethod = sesamFatigueCheckPointElementMethod;
        _projectionLengthTolerance = fatigueCheckPointElementAnalysisSpecification.ProjectionLengthTolerance;
        _axisSelectionMonitor = axisSelectionMonitor;
        // The strategy is fixed for the lifetime of the instance by the element method. It is
        // built after _principalStressSelector is resolved, so it receives the default selector
        // when none was injected.
        _elementMethodStrategy = ElementMethodStrategyFactory.Create(sesamFatigueCheckPointElementMethod, _principalStressSelector, axisSelectionMonitor);
    }

    public int ElementNumber { get; }
    /// <summary>
    /// ResultPoints is always the two-layer selection of the adapter's original layers.
    /// ResultPointsAdapted is the one- or two-layer selection the element check asks for and
    /// becomes the adapter's only layer. Both stay null until a SetResultAdapter overload runs; the
    /// obsolete overload sets only ResultPoints.
    /// </summary>
    public List<MELVENIX.Sesam.SifApi.Core.Point> ResultPoints { get; private set; }
    public List<MELVENIX.Sesam.SifApi.Core.Point> ResultPointsAdapted { get; private set; }
    public SesamFatigueElementCheck SesamFatigueElementCheck { get; }
    public SesamFatigueCheckPointSide SesamFatigueCheckPointSide { get; }
    public SesamFatigueCheckPointElementMethod SesamFatigueCheckPointElementMethod { get; }
    public ElementLine ElementLine { get; }
    public ElementSide ElementSide { get; }
    /// <summary>
    /// Null until a SetResultAdapter overload runs. ResultPointIndex, ResultPointNumber and every
    /// stress method dereference it, so calling them earlier fails.
    /// </summary>
    public IFiniteElementStressAdapter FiniteElementStressAdapter { get; private set; }

    /// <summary>
    /// Gives, per result point id, one HotSpotPrincipalStressResult per time step with the selected
    /// stresses and direction vectors. Example: two time steps and result points 1 and 2 give two
    /// keys with two entries each, in time step order.
    /// </summary>
    public SortedDictionary<int,List<HotSpotPrincipalStressResult>> ComputeTheStressHistories(List<ITimeStepAndFiniteElementResult> timeStepsAndResults, EngineeringAdaptions engineeringAdaptions = EngineeringAdaptions.None)
    {
        SortedDictionary<int,List<HotSpotPrincipalStressResult>> hotSpotPrincipalStressResults = ComputeTheStressHistoriesInternal<HotSpotPrincipalStressResult>(timeStepsAndResults, engineeringAdaptions, AddPrincipalStresses);
        return hotSpotPrincipalStressResults;
    }

    /// <summary>
    /// Same loop as ComputeTheStressHistories, but direction vectors are dropped, and the element
    /// method strategy decides how each point's selected stresses are stored in the inner
    /// dictionary.
    /// </summary>
    public SortedDictionary<int, Dictionary<int, List<double>>> ComputeTheStressHistoriesDoubles(List<ITimeStepAndFiniteElementResult> timeStepsAndResults, EngineeringAdaptions engineeringAdaptions = EngineeringAdaptions.None)
    {
        var hotSpotPrincipalStressResults = ComputeTheStressHistoriesInternal2(timeStepsAndResults, engineeringAdaptions);
        return hotSpotPrincipalStressResults;
    }

    /// <summary>
    /// Keeps raw components instead of principal stresses. Each time step yields one
    /// HotSpotFinalResult per result point, keyed as GetComponentStress keys them: by index in
    /// Legacy, by number in SesamCore.
    /// </summary>
    public SortedDictionary<int, List<HotSpotFinalResult>> ComputeTheStressHistoriesComponentStresses(List<ITimeStepAndFiniteElementResult> timeStepsAndResults, EngineeringAdaptions engineeringAdaptions)
    {
        SortedDictionary<int, List<HotSpotFinalResult>> hotSpotComponentStressResults = new SortedDictionary<int, List<HotSpotFinalResult>>();
        foreach (ITimeStepAndFiniteElementResult timeStepAndFiniteElementResult in timeStepsAndResults)
        {
            IFiniteElementResultCase finiteElementResultCase = timeStepAndFiniteElementResult.TimeStep;
            IFiniteElementResultBase transformedFiniteElementResult;
            // Under SesamCore the stresses go through an engineering adaptor chosen by element
            // type instead of the stress transformer. The adaptation runs before any components
            // are read from it.
            if (_sesamCoreContext == SesamCoreContext.SesamCore)
            {
                // 1) EngineeringAdaption
                transformedFiniteElementResult = EngineeringAdaptorFactory.Create(FiniteElementStressAdapter.ElementType, timeStepAndFiniteElementResult.Result);
                ((IEngineeringAdaptor)transformedFiniteElementResult).DoEngineeringAdaption(SesamFatigueElementCheck, SesamFatigueCheckPointSide, engineeringAdaptions);
            }
            else
            {
                // 1.1) Do Stress Transformation for each result point
                transformedFiniteElementResult = _stressTransformerFactory.Create(
                    FiniteElementStressAdapter,
                    _stressTypeKFactor,
                    timeStepAndFiniteElementResult.Result,
                    _sesamCoreContext)
                    .Result;
            }
            List<(int,List<double>, List<FiniteElementResultDescription>)> hotSpotComponentStressResult = GetComponentStress(FiniteElementStressAdapter,transformedFiniteElementResult);
            for (int i = 0; i < hotSpotComponentStressResult.Count; i++)
            {
                // The time instant comes from the time step case; the same component description
                // list is shared by all points of the step.
                HotSpotFinalResult hotSpotFinalResult = new HotSpotFinalResult(hotSpotComponentStressResult[i].Item1, finiteElementResultCase.TimeInstant, new PairList<double>(hotSpotComponentStressResult[i].Item2.ToArray()), hotSpotComponentStressResult[i].Item3, _principalStressComputer);
                // The first result for a key creates its list and later time steps append to it,
                // keeping time order within each key.
                if (!hotSpotComponentStressResults.TryGetValue(hotSpotComponentStressResult[i].Item1, out List<HotSpotFinalResult>? hotSpotFinalResults))
                {
                    hotSpotComponentStressResults.Add(hotSpotComponentStressResult[i].Item1, new List<HotSpotFinalResult>() { hotSpotFinalResult } );
                }
                else
                {
                    hotSpotFinalResults.Add(hotSpotFinalResult);
                }
            }
        }
        return hotSpotComponentStressResults;
    }
    /// <summary>
    /// Shared loop for both principal-stress history methods. Per time step it builds a new
    /// transformer, computes and selects principal stresses for all non-skipped points, hands them
    /// to accumulate, then closes the step on the monitor. FinaliseTimeStep therefore runs once per
    /// time step, after that step's selections.
    /// </summary>
    private void ComputeStressHistoryLoop(List<ITimeStepAndFiniteElementResult> timeStepsAndResults, Action<List<(int, List<double>, double[])>, IFiniteElementResultCase> accumulate)
    {
        foreach (ITimeStepAndFiniteElementResult timeStepAndFiniteElementResult in timeStepsAndResults)
        {
            // 1.1) Do Stress Transformation for each result point
            IFiniteElementStressTransformer stressTransformer = _stressTransformerFactory.Create(
                FiniteElementStressAdapter, 
                _stressTypeKFactor,
                timeStepAndFiniteElementResult.Result,
                _sesamCoreContext);
            // Compute Principal Stress
            List<(int,List<double>,double[])> principalStresses = ComputePrincipalStress(FiniteElementStressAdapter,
                                                        stressTransformer.Result, 
                                                        _principalStressComputer, 
                                                        _transformedDirectionCosines, 
                                                        _rdpointsTransformationMatrix,
                                                        _principalStresses,
                                                        _principalStressDirectionVectors);
            // accumulate receives the time step case; the strategy-based path ignores it.
            accumulate(principalStresses, timeStepAndFiniteElementResult.TimeStep);
            // Let the axis selection monitor close the current time step.
            _axisSelectionMonitor?.FinaliseTimeStep();
        }
    }

    /// <summary>
    /// The delegate adds into the SortedDictionary captured by the lambda, and its bool return
    /// value is discarded. Because the dictionary is sorted, keys come out in ascending result
    /// point id order whatever order the points were processed in.
    /// </summary>
    private SortedDictionary<int, List<T>> ComputeTheStressHistoriesInternal<T>(List<ITimeStepAndFiniteElementResult> timeStepsAndResults, EngineeringAdaptions engineeringAdaptions, Func<List<(int, List<double>, double[])>, IDictionary<int, List<T>>, IFiniteElementResultCase, bool> AddPrincipalStressesPtr)
    {
        SortedDictionary<int,List<T>> sortedList = new SortedDictionary<int,List<T>>();
        ComputeStressHistoryLoop(timeStepsAndResults, (principalStresses, timeStep) => AddPrincipalStressesPtr(principalStresses, sortedList, timeStep));
        return sortedList;
    }

    /// <summary>
    /// Uses the strategy fixed at construction, so the inner dictionaries are shaped by the element
    /// method.
    /// </summary>
    private SortedDictionary<int, Dictionary<int, List<double>>> ComputeTheStressHistoriesInternal2(List<ITimeStepAndFiniteElementResult> timeStepsAndResults, EngineeringAdaptions engineeringAdaptions)
    {
        var sortedList = new SortedDictionary<int, Dictionary<int, List<double>>>();
        ComputeStressHistoryLoop(timeStepsAndResults, (principalStresses, _) => AddPrincipalStressesViaStrategy(_elementMethodStrategy, principalStresses, sortedList));
        return sortedList;
    }

    /// <summary>
    /// Turns rainflow counts into damage. The accumulator must hold one list per entry of
    /// ResultPointIndex, in the same order, and each list at most three counts, one per principal
    /// stress; otherwise an ApplicationException is thrown. Example: two result points with three
    /// counts each give six results, point 0 at positions 0, 1, 2, then point 1 at positions 0, 1,
    /// 2.
    /// </summary>
    public List<ElementDamageResult> ComputeDamage(IFatigueRunData fatigueRunData, IRainflowCycleCountElementAccumulator rainflowCycleCountElementAccumulator, ITimeStepInformation timeStepData)
    {
        if (rainflowCycleCountElementAccumulator.RainflowCycleCounts.Count == ResultPointIndex.Count)
        {
            // The S-N curve specification is looked up once and used for every count of every
            // result point.
            ISnCurveSpecification snCurveSpecification = GetSnCurveSpecification(fatigueRunData.SnCurveInstitution, fatigueRunData.SnCurveName);
            List<ElementDamageResult> result = new List<ElementDamageResult>();
            int i = 0;
            foreach (List<IRainflowCycleCount> rainflowCycleCountList in rainflowCycleCountElementAccumulator.RainflowCycleCounts)
            {
                // The check is per list, so results for earlier points are already built when a
                // later list with four or more counts throws; they are lost with the exception.
                if (rainflowCycleCountList.Count < 4)
                {
                    int j = 0;
                    foreach (IRainflowCycleCount rainflowCycleCount in rainflowCycleCountList)
                    {
                        // The ith list belongs to the ith result point number, so the accumulator
                        // order must match ResultPointNumber.
                        int resultPointNumber = ResultPointNumber[i];
                        var cycles = rainflowCycleCount.Cycles;
                        // The thickness correction factor is read from the run data again for each
                        // count.
                        var (numberOfContributions, damages) = FatigueCheckPointHotSpotDamageComputerHelper.ComputeAndAddDamage(snCurveSpecification, timeStepData, cycles, resultPointNumber, fatigueRunData.ThicknessCorrectionFactor());
                        // j is the count's position within its result point's list, not the result
                        // point number; an empty list adds no result for that point.
                        result.Add(new ElementDamageResult(numberOfContributions, j, damages));
                        j++;
                    }
                }
                else
                {
                    throw new ApplicationException("FatigueCheckPointElement.ComputeDamage - there are more than three counted variables for a result point - there are at most 3 principal stresses.");
                }
                i++;
            }
            return result;
        }

        throw new ApplicationException("FatigueCheckPointElement.ComputeDamage - rainflowCycleCountList and ResultPointIndex are not of equal count.");
    }

    /// <summary>
    /// Null exactly when IsWeldNormalLineAssigned is false; when set, its Method is never None.
    /// </summary>
    public IWeldNormalLine? WeldNormalLine { get; }

    /// <summary>
    /// Whether a weld normal line was assigned for element.
    /// </summary>
    public bool IsWeldNormalLineAssigned { get; }

    /// <inheritdoc />
    public override List<int> ResultPointIndex => FiniteElementStressAdapter.ResultPoint.ResultPointIndex;

    /// <inheritdoc />
    public override List<int> ResultPointNumber => FiniteElementStressAdapter.ResultPoint.ResultPointNumber;

    /// <inheritdoc />
    public override IFiniteElementResult Result { get; set; }


    /// <summary>
    /// Computes the principal stress of the current result for each result point and adds it to the history.
    /// </summary>
    /// <param name="timeStepId"></param>
    /// <param name="timeStep"></param>
    /// <param name="principalStressHistory"></param>
    public override void ComputePrincipalStress(int timeStepId, double timeStep, SortedDictionary<int, List<double>> principalStressHistory)
    {
        // Created lazily so the per-call list of history entries is only allocated when
        // SetComputePrincipalStressHistory is on.
        Lazy<List<(int,PrincipalStressHistoryEntry)>> lPStress = new Lazy<List<(int,PrincipalStressHistoryEntry)>>();

        // transformedDirectionCosines exist for result point number, and not for element point index
        List<(int,List<double>,double[])> principalStresses = new List<(int,List<double>,double[])>();
        // index counts positions in ResultPointIndex, which is what _orthogonalResultPointIndices
        // holds. It advances before the skip's continue so positions stay aligned.
        int index = 0;
        foreach (int resultPointIndex in FiniteElementStressAdapter.ResultPoint.ResultPointIndex)
        {
            // Orthogonal result points are skipped: no principal-stress history is written for them.
            if (_orthogonalResultPointIndices is not null && _orthogonalResultPointIndices.Contains(index)) { index++; continue; }
            index++;

            // Fills the shared _principalStresses and _principalStressDirectionVectors for this
            // point. NumberOfPrincipalStresses, read next, gives the count that the selector and
            // the history row use.
            _principalStressComputer.ComputePrincipalStressesAndDirectionVectors(Result.Results[resultPointIndex].ListA, Result.Components, _principalStresses, _principalStressDirectionVectors, SesamFatigueCheckPointElementMethod);
            int numberOfPrincipalStresses = _principalStressComputer.NumberOfPrincipalStresses;
            // Create layout specific container
            int indexPrincipal = principalStresses.Count;
            // The selector appends this point's entry to principalStresses. indexPrincipal was
            // taken as the count before the call, so it addresses that new entry.
            _principalStressSelector.SelectPrincipalStressComponent(IsWeldNormalLineAssigned, WeldNormalLine, resultPointIndex, Result, principalStresses, resultPointIndex, _transformedDirectionCosines, _rdpointsTransformationMatrix, _principalStresses, _principalStressDirectionVectors, numberOfPrincipalStresses);
            // Only the first selected stress is added to the history.
            double pStress = principalStresses[indexPrincipal].Item2[0];
            // History is keyed by the result point index value, with one value appended per call.
            if (!principalStressHistory.TryGetValue(resultPointIndex, out List<double>? valuePrincipal))
            {
                valuePrincipal = new List<double>();
                principalStressHistory.Add(resultPointIndex, valuePrincipal);
            }
            valuePrincipal.Add(pStress);

            if (SetComputePrincipalStressHistory)
            {
                // GetAxisAdm returns a 1-based axis. Values below 1 are rejected because
                // AddToPrincipalStressHistory uses axis - 1 as an array offset.
                int axis = _principalStressSelector.GetAxisAdm(IsWeldNormalLineAssigned, WeldNormalLine, resultPointIndex, Result, _transformedDirectionCosines, _rdpointsTransformationMatrix, _principalStressDirectionVectors, numberOfPrincipalStresses, _principalStresses);
                if (axis < 1) throw new ApplicationException("FatigueCheckPointElement.ComputePrincipalStress - illegal axis definition: " + axis.ToString(System.Globalization.CultureInfo.InvariantCulture));
                
                // Create layout specific container
                lPStress.Value.Add(AddToPrincipalStressHistory(timeStep, axis, resultPointIndex, _transformedDirectionCosines, _principalStresses, _principalStressDirectionVectors, numberOfPrincipalStresses));
            } 
        }
        if (SetComputePrincipalStressHistory)
        {
            // When the flag is on, one list per call is appended to _pStress even if every point
            // was skipped, so _pStress gets one entry per time step processed.
            _pStress.Value.Add(lPStress.Value);
        }
    }

    /// <summary>
    /// Reads the stress of the given result case from the model and stores the transformed result.
    /// </summary>
    /// <param name="resultCaseId"></param>
    /// <param name="finiteElementModel"></param>
    public override void SetResultData(int resultCaseId, IFiniteElementModel finiteElementModel)
    {
        // The check point entry and result case id are mapped to the ids the model lookup needs.
        // Unlike the other overload, this one only stores the transformed result and writes no
        // history.
        IResultCaseIndex resultCaseIndex = ResultCaseIndexFactory.Create(FatigueCheckPointEntry, resultCaseId);
        IFiniteElementStressTransformer stressTransformer = _stressTransformerFactory.Create(
                FiniteElementStressAdapter,
                _stressTypeKFactor,
                finiteElementModel.GetFiniteElementStress(resultCaseIndex.CheckPointId, resultCaseIndex.ResultCaseId),
                _sesamCoreContext);
        Result = stressTransformer.Result;
    }

    /// <inheritdoc />
    public override void SetResultData(IFiniteElementResultCase finiteElementResultCase, IFiniteElementResult finiteElementResult)
    {
        IFiniteElementStressTransformer stressTransformer = _stressTransformerFactory.Create(
                FiniteElementStressAdapter,
                _stressTypeKFactor,
                finiteElementResult, _sesamCoreContext);
        // Result must be assigned first because ComputePrincipalStress reads it. The history goes
        // to the inherited _stressHistory, keyed by result point index.
        Result = stressTransformer.Result;

        ComputePrincipalStress(finiteElementResultCase.Ires, finiteElementResultCase.TimeInstant, _stressHistory.Value);
    }

    /// <summary>
    /// Computes the hot spot results of the given element result.
    /// </summary>
    /// <param name="finiteElementResultCase"></param>
    /// <param name="finiteElementResult"></param>
    /// <returns></returns>
    public override List<HotSpotResult> GetResultDataForHotSpot(IFiniteElementResultCase finiteElementResultCase, IFiniteElementResult finiteElementResult, EngineeringAdaptions engineeringAdaptions = EngineeringAdaptions.None)
    {
        // Builds one HotSpotResult per result point from the transformed stresses, with no
        // principal-stress selection by the strategy.
        IFiniteElementStressTransformer stressTransformer = _stressTransformerFactory.Create(
            FiniteElementStressAdapter,
            _stressTypeKFactor,
            finiteElementResult, _sesamCoreContext);
        return ComputeTheHotSpotResult(FiniteElementStressAdapter, stressTransformer.Result, _principalStressComputer, _principalStresses, _principalStressDirectionVectors);
    }

    /// <inheritdoc />
    public override IElementStressResultSpecification FiniteElementResultSpecification()
    {
        // Note that this adapter holds SesamCore result point sets as well ..
        if (IsResultAdapterAssigned)
        {
            // Returns whichever specification the last SetResultAdapter overload stored.
            return _finiteElementResultSpecification;
        }
        else
        {
            throw new ApplicationException("FatigueCheckPointElement.FiniteElementResultSpecification - No result defined for element = " + FatigueCheckPointEntry.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Assigns the result adapter from the SesamCore element stress computer.
    /// </summary>
    /// <param name="sesamCoreElementStressComputer"></param>
    /// <exception cref="ApplicationException"></exception>
    /// <summary>Element types whose stresses the SesamCore element check handles: the membrane, shell and solid types legal for stress concentration factors.</summary>
    private static bool IsLegalSesamCoreElement(SesamFiniteElementType elementType) =>
        IsLegalElementForSCF(elementType) != ElementTypeForSCF.NotLegal;

    /// <summary>
    /// Used only under SesamCore; any other context throws. The order below matters. ResultPoints
    /// is computed from the adapter's original layers before those layers are replaced by the
    /// single adapted layer. The specification is then built from ResultPoints, and the orthogonal
    /// scan runs last because it needs both the specification and the adapter.
    /// </summary>
    public override void SetResultAdapter(ISesamCoreElementStressComputer sesamCoreElementStressComputer, (List<IResultPointLayer>, List<IResultPointLayer>) standardResultPoints)
    {
        if (_sesamCoreContext == SesamCoreContext.SesamCore)
        {
            if(IsLegalSesamCoreElement(sesamCoreElementStressComputer.ElementType))
            {
                FiniteElementStressAdapter = FiniteElementStressAdapterFactory.Create(sesamCoreElementStressComputer.ElementType, SesamFatigueElementCheck, SesamFatigueCheckPointSide, standardResultPoints, _sesamCoreContext);

                IsResultAdapterAssigned = true;

                // SesamCore finite element result specification
                switch (SesamFatigueElementCheck)
                {
                    case SesamFatigueElementCheck.CleavageFatigueMaxStressIntensityMethod:
                    case SesamFatigueElementCheck.CleavageFatigueMinStressIntensityMethod:
                    case SesamFatigueElementCheck.AtticeFatigueMaxStressRangeMethod:
                    case SesamFatigueElementCheck.AtticeFatigueMinStressRangeMethod:
                    case SesamFatigueElementCheck.TankScantlingsMethod:
                    case SesamFatigueElementCheck.WarpingMethod:
                    case SesamFatigueElementCheck.ClassUsageMethod:
                    case SesamFatigueElementCheck.ReservedForFutureMethodEc5:
                    case SesamFatigueElementCheck.ReservedForFutureMethodEc1:
                    case SesamFatigueElementCheck.EurocodeMethod:
                    case SesamFatigueElementCheck.GermanischerLloydMethod:
                    case SesamFatigueElementCheck.OffshoreMaxPrincipalStressMethod:
                    case SesamFatigueElementCheck.Din108356Method:
                    case SesamFatigueElementCheck.NordicTimberCodesMethod:
                        // Example: for a one-layer check, ResultPointsAdapted holds the one-layer
                        // selection while ResultPoints holds the two-layer one. For a two-layer
                        // check, both lists come from the same selection of the same layers.
                        ResultPointsAdapted = ComputeActiveResultPointsSesamCore(FiniteElementStressAdapter.ResultPoints);
                        ResultPoints = ComputeActiveResultPointsSesamCoreTwoLayer(FiniteElementStressAdapter.ResultPoints);
                        FiniteElementStressAdapter.ResultPoints = new List<IResultPointLayer>() { ResultPointLayerFactory.Create(ResultPointsAdapted) };
                        // The result point description is rebuilt from the old one with
                        // ResultPointsAdapted.Count as its count. ResultPointIndex and
                        // ResultPointNumber read through this new object from here on.
                        IFiniteElementResultPoint finiteElementResultPoint = CreateFiniteElementResultPoint(FiniteElementStressAdapter.ResultPoint, ResultPointsAdapted.Count);
                        FiniteElementStressAdapter.ResultPoint = finiteElementResultPoint;
                        break;
                    default:
                        throw new ApplicationException("FatigueCheckPointElement.SetResultAdapter - Illegal Sesam Fatigue Element Check = " + SesamFatigueElementCheck.ToString());
                }

                // The specification is built from the two-layer ResultPoints, not from
                // ResultPointsAdapted.
                _finiteElementResultSpecification = sesamCoreElementStressComputer.ResultPointSpecificationSesamCore(ResultPoints);
                // Result points whose rdpoint cannot be projected onto the element plane are skipped.
                ComputeOrthogonalResultPoints();
                return;
            }
        }
        else
        {
            throw new ApplicationException("FatigueCheckPointElement.SetResultAdapter - Illegal context = " + _sesamCoreContext.ToString());
        }
    }

    /// <summary>
    /// Temporary placement of utility method ..
    /// </summary>
    /// <param name="finiteElementResultPoint"></param>
    /// <param name="numberOfElementsToExtract"></param>
    /// <returns></returns>
    private static IFiniteElementResultPoint CreateFiniteElementResultPoint(IFiniteElementResultPoint finiteElementResultPoint, int numberOfElementsToExtract)
    {
        return ResultPointAdapter.CreateFiniteElementResultPoint(finiteElementResultPoint, numberOfElementsToExtract);
    }

    /// <summary>
    /// Assigns the result adapter from a finite element result specification.
    /// </summary>
    /// <param name="finiteElementResultSpecification"></param>
    /// <exception cref="ApplicationException"></exception>
    [Obsolete]
    public override void SetResultAdapter(IElementStressResultSpecification finiteElementResultSpecification)
    {
        // The adapter comes from the specification, and ResultPoints merges mandatory and
        // non-mandatory points. ResultPointsAdapted, the adapter's layers and the orthogonal set
        // are left untouched.
        _finiteElementResultSpecification = finiteElementResultSpecification;
        FiniteElementStressAdapter = FiniteElementStressAdapterFactory.Create(finiteElementResultSpecification, SesamFatigueElementCheck, SesamFatigueCheckPointSide, _sesamCoreContext);

        IsResultAdapterAssigned = true;
        ResultPoints = ComputeResultPoints(FiniteElementStressAdapter.MandatoryResultPoints, FiniteElementStressAdapter.NonMandatoryResultPoints);
    }

    /// <summary>
    /// Builds a fresh strategy for the given method on every call, with no selector and no monitor.
    /// </summary>
    public static SortedDictionary<int,Dictionary<int,List<double>>> GetHotSpotPrincipalStressResult(SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults, SesamFatigueCheckPointElementMethod sesamFatigueCheckPointElementMethod)
    {
        // Delegates to the strategy overload.
        var strategy = ElementMethodStrategyFactory.Create(sesamFatigueCheckPointElementMethod, principalStressSelector: null, axisSelectionMonitor: null);
        return GetHotSpotPrincipalStressResult(hotSpotFinalResults, strategy);
    }

    /// <summary>
    /// Strategy overload — extracts the principal-stress arrays per time step through the given element method strategy.
    /// </summary>
    public static SortedDictionary<int, Dictionary<int, List<double>>> GetHotSpotPrincipalStressResult(SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults, IElementMethodStrategy strategy)
    {
        // One inner dictionary per result point key; the strategy fills it across all of that
        // point's time steps.
        var hotSpotPrincipalStressResults = new SortedDictionary<int, Dictionary<int, List<double>>>();
        foreach (KeyValuePair<int, List<HotSpotFinalResult>> kvp in hotSpotFinalResults)
        {
            if (!hotSpotPrincipalStressResults.TryGetValue(kvp.Key, out Dictionary<int, List<double>>? principalStressDoubleList))
            {
                principalStressDoubleList = new Dictionary<int, List<double>>();
                hotSpotPrincipalStressResults.Add(kvp.Key, principalStressDoubleList);
            }
            foreach (HotSpotFinalResult hotSpotPrincipalStressResult in kvp.Value)
            {
                PairList<double> stressComponents = hotSpotPrincipalStressResult.StressComponents;
                List<FiniteElementResultDescription> stressComponentTypes = hotSpotPrincipalStressResult.StressComponentTypes;
                SortedDictionary<int, int> stressComponentIndex = hotSpotPrincipalStressResult.StressComponentIndex;
                double dummyCurrentTime = 0; // Passed by reference to the strategy and handed back to FinaliseTimeStep.
                // stressComponentTypes must have at least as many entries as ListA, and
                // StressComponentIndex must contain each listed component number, or the indexers
                // throw.
                for (int i = 0; i < stressComponents.ListA.Length; i++)
                {
                    strategy.ExtractComponentStress(stressComponents.ListA, stressComponentTypes[i].ComponentNumber, stressComponentIndex[stressComponentTypes[i].ComponentNumber], principalStressDoubleList, ref dummyCurrentTime);
                }
                // Called once per HotSpotFinalResult, that is once per time step, after all its
                // components. The time value starts at 0 each time and is whatever the strategy
                // set through ref.
                strategy.FinaliseTimeStep(principalStressDoubleList, dummyCurrentTime);
            }
        }
        return hotSpotPrincipalStressResults;
    }

    private static void ComputeResultPointsLoop(SortedDictionary<int, MELVENIX.Sesam.SifApi.Core.Point> sortedList, List<IResultPointLayer> resultPoints)
    {
        ResultPointAdapter.ComputeResultPointsLoop(sortedList, resultPoints);
    }

    /// <summary>
    /// Groups by result point id, creating a list for each first-seen id and adding one entry per
    /// time step. Always returns true.
    /// </summary>
    private static bool AddPrincipalStresses(List<(int, List<double>, double[])> principalStresses, IDictionary<int, List<HotSpotPrincipalStressResult>> sortedList, IFiniteElementResultCase timeStep)
    {
        foreach ((int resultPointId, List<double> stresses, double[] directionVectors) in principalStresses)
        {
            if (!sortedList.TryGetValue(resultPointId, out List<HotSpotPrincipalStressResult>? hotSpotPrincipalStressResults))
            {
                hotSpotPrincipalStressResults = new List<HotSpotPrincipalStressResult>();
                sortedList.Add(resultPointId, hotSpotPrincipalStressResults);
            }
            hotSpotPrincipalStressResults.Add(new HotSpotPrincipalStressResult(resultPointId, timeStep.TimeInstant, stresses, directionVectors));
        }
        return true;
    }

    /// <summary>
    /// Direction vectors are discarded; the strategy sees only the id and the selected stresses.
    /// </summary>
    internal static void AddPrincipalStressesViaStrategy(IElementMethodStrategy strategy, List<(int, List<double>, double[])> principalStresses, SortedDictionary<int, Dictionary<int, List<double>>> sortedList)
    {
        foreach ((int resultPointId, List<double> stresses, _) in principalStresses)
        {
            strategy.AddPrincipalStresses(resultPointId, stresses, sortedList);
        }
    }

    /// <summary>
    /// Legacy keys by result point index and reads Results at that index. SesamCore walks every row
    /// of Results in order and keys by ResultPointNumber at the same position, so ResultPointNumber
    /// needs at least Results.Count entries. Any other context throws.
    /// </summary>
    private List<(int, List<double>, List<FiniteElementResultDescription>)> GetComponentStress(IFiniteElementStressAdapter finiteElementStressAdapter, IFiniteElementResultBase finiteElementResult)
    {
        List<(int, List<double>, List<FiniteElementResultDescription>)> componentStresses = new List<(int, List<double>, List<FiniteElementResultDescription>)>();
        if (_sesamCoreContext == SesamCoreContext.Legacy)
        {
            foreach (int resultPointIndex in finiteElementStressAdapter.ResultPoint.ResultPointIndex)
            {
                // ToList copies each row, so the returned lists do not alias the result arrays;
                // the Components list is shared by all tuples.
                componentStresses.Add((resultPointIndex, finiteElementResult.Results[resultPointIndex].ListA.ToList(), finiteElementResult.Components));
            }
        }
        else if (_sesamCoreContext == SesamCoreContext.SesamCore)
        {
            for (int i = 0; i < finiteElementResult.Results.Count; i++)
            {
                int resultPointNumber = finiteElementStressAdapter.ResultPoint.ResultPointNumber[i];
                componentStresses.Add((resultPointNumber, finiteElementResult.Results[i].ListA.ToList(), finiteElementResult.Components));
            }
        }
        else
        {
            throw new ApplicationException("FatigueCheckPointElement.ComputePrincipalStress - Unknown SesamCoreContext = " + _sesamCoreContext.ToString());
        }
        return componentStresses;
    }

    /// <summary>
    /// For each kept result point it optionally reduces thick-shell stresses to plane stress and
    /// computes principal stresses into the shared buffers. It then lets the strategy append its
    /// selection to selectedStresses.
    /// </summary>
    private List<(int, List<double>, double[])> ComputePrincipalStress(IFiniteElementStressAdapter finiteElementStressAdapter, IFiniteElementResultBase finiteElementResult, IPrincipalStressComputer principalStressComputer, double[] transformedDirectionCosines, double[] rdpointsTransformationMatrix, double[] principalStresses, double[] principalStressDirectionVectors)
    {
        List<(int, List<double>, double[])> selectedStresses = new List<(int, List<double>, double[])>();
        List<FiniteElementResultDescription> components = finiteElementResult.Components;
        // The reduction is decided once per call from element type and components, then applied to
        // the component list and to each point's stress array so both are reduced together.
        // Preconditions are checked against the reduced component count.
        bool reduceToPlaneStress = ThickShellPlaneStressReducer.RequiresReduction(finiteElementStressAdapter.ElementType, components);
        if (reduceToPlaneStress)
        {
            components = ThickShellPlaneStressReducer.ReduceComponents(components);
        }
        ValidatePreconditions(components.Count, finiteElementStressAdapter.ElementType);

        if (_sesamCoreContext == SesamCoreContext.Legacy)
        {
            int index = 0;
            foreach (int resultPointIndex in finiteElementStressAdapter.ResultPoint.ResultPointIndex)
            {
                // The skip test uses the position counter, not resultPointIndex.
                if (_orthogonalResultPointIndices is not null && _orthogonalResultPointIndices.Contains(index)) { index++; continue; }
                index++;

                double[] stresses = finiteElementResult.Results[resultPointIndex].ListA;
                if (reduceToPlaneStress)
                {
                    stresses = ThickShellPlaneStressReducer.ReduceStressArray(stresses);
                }
                principalStressComputer.ComputePrincipalStressesAndDirectionVectors(stresses, components, principalStresses, principalStressDirectionVectors, SesamFatigueCheckPointElementMethod);
                int numberOfPrincipalStresses = principalStressComputer.NumberOfPrincipalStresses;
                // In Legacy the result point index serves both as the row in Results and as the id
                // stored with the selection.
                _elementMethodStrategy.SelectComponents(new WnlContext(IsWeldNormalLineAssigned, WeldNormalLine, resultPointIndex, finiteElementResult, transformedDirectionCosines, rdpointsTransformationMatrix), resultPointIndex, selectedStresses, principalStresses, principalStressDirectionVectors, numberOfPrincipalStresses);
            }
        }
        else if (_sesamCoreContext == SesamCoreContext.SesamCore)
        {
            for (int i = 0; i < finiteElementResult.Results.Count; i++)
            {
                // Here the row position i serves as skip key, WnlContext row and ResultPointNumber
                // position, and the stored id is the result point number.
                if (_orthogonalResultPointIndices is not null && _orthogonalResultPointIndices.Contains(i)) continue;

                double[] stresses = finiteElementResult.Results[i].ListA;
                if (reduceToPlaneStress)
                {
                    stresses = ThickShellPlaneStressReducer.ReduceStressArray(stresses);
                }
                principalStressComputer.ComputePrincipalStressesAndDirectionVectors(stresses, components, principalStresses, principalStressDirectionVectors, SesamFatigueCheckPointElementMethod);
                int numberOfPrincipalStresses = principalStressComputer.NumberOfPrincipalStresses;
                _elementMethodStrategy.SelectComponents(new WnlContext(IsWeldNormalLineAssigned, WeldNormalLine, i, finiteElementResult, transformedDirectionCosines, rdpointsTransformationMatrix), finiteElementStressAdapter.ResultPoint.ResultPointNumber[i], selectedStresses, principalStresses, principalStressDirectionVectors, numberOfPrincipalStresses);
            }
        }
        else
        {
            throw new ApplicationException("FatigueCheckPointElement.ComputePrincipalStress - Unknown SesamCoreContext = " + _sesamCoreContext.ToString());
        }
        return selectedStresses;
    }

    /// <summary>
    /// Legacy pairs ResultPointNumber at position index with the row at resultPointIndex; SesamCore
    /// pairs both by position i. The same scratch buffers are handed to every HotSpotResult.
    /// </summary>
    private List<HotSpotResult> ComputeTheHotSpotResult(IFiniteElementStressAdapter finiteElementStressAdapter, IFiniteElementResult finiteElementResult, IPrincipalStressComputer principalStressComputer, double[] principalStresses, double[] principalStressDirectionVectors)
    {
        List<HotSpotResult> hotSpotResults = new List<HotSpotResult>();
        if (_sesamCoreContext == SesamCoreContext.Legacy)
        {
            int index = 0;
            foreach (int resultPointIndex in finiteElementStressAdapter.ResultPoint.ResultPointIndex)
            {
                hotSpotResults.Add(new HotSpotResult(finiteElementStressAdapter.ResultPoint.ResultPointNumber[index++], finiteElementResult.Results[resultPointIndex], finiteElementResult.Components, principalStressComputer, principalStresses, principalStressDirectionVectors, false));
            }
        }
        else if (_sesamCoreContext == SesamCoreContext.SesamCore)
        {
            for (int i = 0; i < finiteElementResult.Results.Count; i++)
            {
                hotSpotResults.Add(new HotSpotResult(finiteElementStressAdapter.ResultPoint.ResultPointNumber[i], finiteElementResult.Results[i], finiteElementResult.Components, principalStressComputer, principalStresses, principalStressDirectionVectors, false));
            }
        }
        else
        {
            throw new ApplicationException("FatigueCheckPointElement.ComputeTheHotSpotResult - Unknown SesamCoreContext = " + _sesamCoreContext.ToString());
        }
        return hotSpotResults;
    }

    /// <summary>
    /// Mandatory layers are added first, then non-mandatory ones. The SortedDictionary orders the
    /// final list by ascending key.
    /// </summary>
    private List<MELVENIX.Sesam.SifApi.Core.Point> ComputeResultPoints(List<IResultPointLayer> mandatoryResultPoints, List<IResultPointLayer> nonMandatoryResultPoints)
    {
        var sortedList = new SortedDictionary<int, Point>();

        ComputeResultPointsLoop(sortedList, mandatoryResultPoints);
        ComputeResultPointsLoop(sortedList, nonMandatoryResultPoints);

        return sortedList.Select(kvp => kvp.Value).ToList();
    }

    /// <summary>
    /// Selects the active result points from one or two layers, depending on the element check.
    /// </summary>
    /// <param name="resultPoints"></param>
    /// <returns></returns>
    /// <exception cref="ApplicationException"></exception>
    private List<MELVENIX.Sesam.SifApi.Core.Point> ComputeActiveResultPointsSesamCore(List<IResultPointLayer> resultPoints)
    {
        // Six checks use one layer and eight use two; any other value throws. SetResultAdapter
        // accepts the same fourteen checks.
        switch (SesamFatigueElementCheck)
        {
            case SesamFatigueElementCheck.CleavageFatigueMaxStressIntensityMethod:
            case SesamFatigueElementCheck.CleavageFatigueMinStressIntensityMethod:
            case SesamFatigueElementCheck.AtticeFatigueMaxStressRangeMethod:
            case SesamFatigueElementCheck.AtticeFatigueMinStressRangeMethod:
            case SesamFatigueElementCheck.TankScantlingsMethod:
            case SesamFatigueElementCheck.WarpingMethod:
                return ComputeActiveResultPointsSesamCoreOneLayer(resultPoints);
            case SesamFatigueElementCheck.ClassUsageMethod:
            case SesamFatigueElementCheck.ReservedForFutureMethodEc5:
            case SesamFatigueElementCheck.ReservedForFutureMethodEc1:
            case SesamFatigueElementCheck.EurocodeMethod:
            case SesamFatigueElementCheck.GermanischerLloydMethod:
            case SesamFatigueElementCheck.OffshoreMaxPrincipalStressMethod:
            case SesamFatigueElementCheck.Din108356Method:
            case SesamFatigueElementCheck.NordicTimberCodesMethod:
                return ComputeActiveResultPointsSesamCoreTwoLayer(resultPoints);
            default:
                throw new ApplicationException("FatigueCheckPointElement.ComputeActiveResultPointsSesamCore - Illegal Sesam Fatigue Element Check = " + SesamFatigueElementCheck.ToString());
        }
    }

    private static List<MELVENIX.Sesam.SifApi.Core.Point> ComputeActiveResultPointsSesamCoreOneLayer(List<IResultPointLayer> resultPoints)
    {
        return ResultPointAdapter.ComputeActiveResultPointsSesamCoreOneLayer(resultPoints);
    }

    private static List<MELVENIX.Sesam.SifApi.Core.Point> ComputeActiveResultPointsSesamCoreTwoLayer(List<IResultPointLayer> resultPoints)
    {
        return ResultPointAdapter.ComputeActiveResultPointsSesamCoreTwoLayer(resultPoints);
    }

    /// <summary>
    /// Builds one history row. The direction cosines of the chosen axis start at (axis - 1) *
    /// numberOfPrincipalStresses in directionVectors; that many values are taken and padded with
    /// zeros to three. Example: 3 stresses and axis 2 give offset 3 and slots 3, 4, 5. With 2
    /// stresses and axis 2 the offset is 2, giving slots 2, 3 and a trailing 0.
    /// </summary>
    private (int, PrincipalStressHistoryEntry) AddToPrincipalStressHistory(double timeStep, int axis, int resultPointId, double[] transformedDirectionCosines, double[] principalStresses, double[] directionVectors, int numberOfPrincipalStresses)
    {
        int index = (axis-1) * numberOfPrincipalStresses;

        double[] transformedDirectionCos = new double[3];
        transformedDirectionCos[0] = directionVectors[index];

        if (numberOfPrincipalStresses > 1)
        {
            transformedDirectionCos[1] = directionVectors[index + 1];
        }
        if (numberOfPrincipalStresses > 2)
        {
            transformedDirectionCos[2] = directionVectors[index + 2];
        }

        double[] dirCosOfPrincipalStresses = new double[3];
        if (numberOfPrincipalStresses == 3)
        {
            dirCosOfPrincipalStresses[0] = transformedDirectionCos[0];
            dirCosOfPrincipalStresses[1] = transformedDirectionCos[1];
            dirCosOfPrincipalStresses[2] = transformedDirectionCos[2];
        }
        else if(numberOfPrincipalStresses == 2)
        {
            dirCosOfPrincipalStresses[0] = transformedDirectionCos[0];
            dirCosOfPrincipalStresses[1] = transformedDirectionCos[1];
            dirCosOfPrincipalStresses[2] = 0.0d;
        }
        else if(numberOfPrincipalStresses == 1)
        {
            dirCosOfPrincipalStresses[0] = transformedDirectionCos[0];
            dirCosOfPrincipalStresses[1] = 0.0d;
            dirCosOfPrincipalStresses[2] = 0.0d;
        }
        else
        {
            dirCosOfPrincipalStresses[0] = 0.0d; // Zero case
            dirCosOfPrincipalStresses[1] = 0.0d; // Zero case
            dirCosOfPrincipalStresses[2] = 0.0d; // Zero case
        }

        PrincipalStressHistoryEntry principalStressHistoryEntry;

        // With a weld normal line, the last three columns carry the transformed direction cosines
        // buffer as it stands after the selector calls for this point; without one they are zeros.
        if (IsWeldNormalLineAssigned)
        {
            // Column[4 - 6] : Line up with tangent or weld normal
            principalStressHistoryEntry = new PrincipalStressHistoryEntry(timeStep,
                                                            principalStresses[axis - 1], // THE MAX PRINCIPAL STRESS OR OTHER DEPENDENT ON METHOD
                                                            dirCosOfPrincipalStresses[0],
                                                            dirCosOfPrincipalStresses[1],
                                                            dirCosOfPrincipalStresses[2],
                                                            transformedDirectionCosines[0],
                                                            transformedDirectionCosines[1],
                                                            transformedDirectionCosines[2]);
            return new (resultPointId, principalStressHistoryEntry);
        }

        principalStressHistoryEntry = new PrincipalStressHistoryEntry(timeStep,
                                                            principalStresses[axis - 1], // THE MAX PRINCIPAL STRESS OR OTHER DEPENDENT ON METHOD
                                                            dirCosOfPrincipalStresses[0],
                                                            dirCosOfPrincipalStresses[1],
                                                            dirCosOfPrincipalStresses[2],
                                                            0.0d,
                                                            0.0d,
                                                            0.0d);
        return new (resultPointId, principalStressHistoryEntry);
    }

    /// <summary>
    /// Pre-computes the orthogonal rp index set (WNL path only): indices of result points whose rdpoint transformation cannot take the weld normal line direction into the element plane. These result points get no stress history and no damage.
    /// </summary>
    private void ComputeOrthogonalResultPoints()
    {
        // Without a weld normal line there is nothing to detect.
        if (!IsWeldNormalLineAssigned || SesamFatigueCheckPointElementMethod is not SesamFatigueCheckPointElementMethod.MaxPrincipalStress)
            return;

        // Runs only after SetResultAdapter has set the specification and adapter. positionIndex
        // follows the position convention of _orthogonalResultPointIndices, and the rdpoint
        // transformation is taken at that same position.
        IElementResultPointDefinition rdPoints = _finiteElementResultSpecification!.Rdpoints;
        var resultPointIndices = FiniteElementStressAdapter!.ResultPoint.ResultPointIndex;
        for (int positionIndex = 0; positionIndex < resultPointIndices.Count; positionIndex++)
        {
            double[] transformation = rdPoints.GetTransformation(positionIndex);
            // A point is skipped when projecting the weld normal direction onto its element plane
            // fails under _projectionLengthTolerance; the projected vector itself is not kept.
            if (!ReferenceVectorProjector.TryProjectToElementPlane(WeldNormalLine!.Direction, transformation, out _, _projectionLengthTolerance))
            {
                // The set is created on the first failure only, so a scan with no failures leaves
                // it null.
                _orthogonalResultPointIndices ??= new HashSet<int>();
                _orthogonalResultPointIndices.Add(positionIndex);
                _diagnostics?.Warning(
                    $"MaxPrincipalStress: WNL '{WeldNormalLine!.Name}' is orthogonal to element plane " +
                    $"at result point index {positionIndex} (element {ElementNumber}). " +
                    $"Result point skipped — no stress history, no damage computed.");
            }
        }
    }

    /// <summary>
    /// Checks each precondition of the fixed strategy against the component count, element type,
    /// method and check. IsDefaultOrEmpty also covers a default ImmutableArray, which would throw
    /// if enumerated.
    /// </summary>
    private void ValidatePreconditions(int numberOfStressComponents, SesamFiniteElementType elementType)
    {
        ImmutableArray<IStrategyPrecondition> preconditions = _elementMethodStrategy.Preconditions;
        if (preconditions.IsDefaultOrEmpty)
        {
            return;
        }
        StrategyValidationContext validationContext = new StrategyValidationContext(numberOfStressComponents, elementType, SesamFatigueCheckPointElementMethod, SesamFatigueElementCheck);
        foreach (IStrategyPrecondition precondition in preconditions)
        {
            // Runs once per call to ComputePrincipalStress, before any point is processed, so an
            // exception raised here stops the time step with no selections made.
            precondition.Validate(validationContext);
        }
    }
}
