using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Abstract base class for fatigue check points containing common functionality for stress history, principal stress computation, k-factor assignment, and SN curve access.
    /// </summary>
    public abstract class FatigueCheckPoint : IFatigueCheckPoint, IFatigueCheckResultAdapter, IFatigueCheckResult, IFatigueCheckStressTypeKFactor
    {
        #region Public Members
        /// <summary>
        /// Initializes a new instance with optional default k-factor; if omitted, <see cref="StressTypeKFactorFactory.Create"/> is used.
        /// </summary>
        /// <param name="elementNumber">The finite element number.</param>
        /// <param name="sesamFatigueCheckPointType">The fatigue check point type.</param>
        /// <param name="snCurveLibrary">The SN curve library.</param>
        /// <param name="unitAdapter">The unit adapter.</param>
        /// <param name="defaultStressTypeKFactor">Optional default k-factor; when null, the factory default is assigned.</param>
        public FatigueCheckPoint(
            int elementNumber,
            SesamFatigueCheckPointType sesamFatigueCheckPointType,
            ISnCurveLibrary snCurveLibrary,
            IUnitAdapter unitAdapter,
            IStressTypeKFactor? defaultStressTypeKFactor = null)
        {
            // The check point starts as not run and with no result adapter, but the stress type k
            // factor is always counted as assigned, because a default one is supplied when none is
            // given.
            HasBeenRun = false;
            FatigueCheckPointEntry = elementNumber;
            SesamFatigueCheckPointType = sesamFatigueCheckPointType;
            IsResultAdapterAssigned = false;
            SetComputePrincipalStressHistory = false;
            IsStressTypeKFactorAssigned = true;
            _stressTypeKFactor = defaultStressTypeKFactor ?? StressTypeKFactorFactory.Create();
            _snCurveLibrary = snCurveLibrary;
            _unitAdapter = unitAdapter;
        }

        /// <summary>
        /// Set/get state for fatigue evaluation run.
        /// </summary>
        public bool HasBeenRun { get; set; }

        /// <summary>
        /// The element number of the finite element.
        /// </summary>
        public int FatigueCheckPointEntry { get; }

        /// <summary>
        /// Set/get the fatigue check point type.
        /// </summary>
        public SesamFatigueCheckPointType SesamFatigueCheckPointType { get; }

        /// <summary>
        /// Set/get flag to compute the principal stress history.
        /// </summary>
        public bool SetComputePrincipalStressHistory { get; set; }

        /// <summary>
        /// The stress history stored as values per result point index and principal stress.
        /// </summary>
        public SortedDictionary<int, List<double>> StressHistory { get { return _stressHistory.Value; } }

        /// <summary>
        /// The principal stress history stored as values per result point index and principal stress.
        /// </summary>
        public List<List<(int TimeStepId, PrincipalStressHistoryEntry Entry)>> GetPrincipalStressHistory()
        {
            // This check keeps the lazy history from being created just by being read; before
            // anything fills it, callers get a new empty list.
            if (!_pStress.IsValueCreated)
                return new List<List<(int, PrincipalStressHistoryEntry)>>();
            return _pStress.Value;
        }

        #endregion
        #region protected members

        /// <summary>
        /// Set/get result point index of the result point with largest peak-to-peak stress amplitude.
        /// </summary>
        public abstract List<int> ResultPointIndex { get; }

        /// <summary>
        /// Set/get result point number of the result point with largest peak-to-peak stress amplitude.
        /// </summary>
        public abstract List<int> ResultPointNumber { get; }

        /// <summary>
        /// Computes principal stresses for each result point and load case.
        /// </summary>
        /// <param name="timeStepId">The index of the load case.</param>
        /// <param name="timeStep">The corresponding load factor.</param>
        public abstract void ComputePrincipalStress(int timeStepId, double timeStep, SortedDictionary<int, List<double>> principalStressHistory);
        /// <summary>
        /// Set resultdata
        /// </summary>
        /// <param name="resultCaseId">The result case id</param>
        /// <param name="finiteElementModel">The standard SIF finiteElementModel</param>
        public abstract void SetResultData(int resultCaseId, IFiniteElementModel finiteElementModel);
        /// <summary>
        /// Set resultdata
        /// </summary>
        /// <param name="finiteElementResultCase">An classes SIF.CoreExtensions.FiniteElementResultCase from the AnalysisModel in finiteElementModel.FiniteElementResultCases.</param>
        /// <param name="finiteElementResult">An classes SIF.CoreExtensions.FiniteElementResult from the DataModel in finiteElementModel.FiniteElementResults.</param>
        public abstract void SetResultData(IFiniteElementResultCase finiteElementResultCase, IFiniteElementResult finiteElementResult);
        /// <summary>
        /// Set/get full finite element result 
        /// </summary>
        public abstract IFiniteElementResult Result { get; set; }

        /// <summary>
        /// Extract result data from the finite element result for the hot spot results of the fatigue check point element.
        /// </summary>
        /// <param name="finiteElementResultCase">The finite element result case containing the load cases and results.</param>
        /// <param name="finiteElementResult">The finite element result containing the results for the load cases.</param>
        /// <returns>A list of hot spot results for the fatigue check point element.</returns>
        public abstract List<HotSpotResult> GetResultDataForHotSpot(IFiniteElementResultCase finiteElementResultCase, IFiniteElementResult finiteElementResult, EngineeringAdaptions engineeringAdaptions = EngineeringAdaptions.None);

        /// <summary>
        /// Defines the element stress components based on SIF result specification system.
        /// </summary>
        /// <returns>Objects that extends the SIF.CoreExtensions.IElementStressResultSpecification interface.</returns>
        public abstract IElementStressResultSpecification FiniteElementResultSpecification();

        /// <summary>
        /// Set default result adapter for stress components.
        /// </summary>
        /// <param name="finiteElementResultSpecification">Result specification that are returned from the FiniteElementResultSpecification method.</param>
        public abstract void SetResultAdapter(IElementStressResultSpecification finiteElementResultSpecification);

        /// <summary>
        /// Set result adapter for stress components to get the results from the SesamCore for elements with lame result points.
        /// </summary>
        /// <param name="sesamCoreElementStressComputer">The SIF.CoreExtensions library that computes the element stresses in the result points.</param>
        /// <param name="standardResultPoints">A list of the finite element result points for the models - the key to the lookup results in Sesam core</param>
        public abstract void SetResultAdapter(ISesamCoreElementStressComputer sesamCoreElementStressComputer, (List<IResultPointLayer> Closed, List<IResultPointLayer> Open) standardResultPoints);
        /// <summary>
        /// Set get flag if result adapter interface has been assigned.
        /// </summary>
        public bool IsResultAdapterAssigned { get; set; }

        /// <summary>
        /// Set k factor based on input k factor enum.
        /// </summary>
        /// <param name="stressTypeKFactor">The k factor.</param>
        public virtual void SetStressTypeKFactor(IStressTypeKFactor stressTypeKFactor)
        {
            // Once replaced here, the k factor stays in effect for all later computations of this
            // check point.
            _stressTypeKFactor = stressTypeKFactor;
            IsStressTypeKFactorAssigned = true;
        }

        /// <summary>
        /// Set/get flag if the stress type k factor interface has been assigned.
        /// </summary>
        public bool IsStressTypeKFactorAssigned { get; protected set; }
        /// <summary>
        /// Get access to the SN curve from the library for the give institution and SN curve name.
        /// </summary>
        /// <param name="institution">The institution providing the SN curve.</param>
        /// <param name="name">The SN curve name.</param>
        public ISnCurveSpecification GetSnCurveSpecification(string institution, string name)
        {
            return _snCurveLibrary.GetSnCurveSpecification(institution, name);
        }
        /// <summary>
        /// Read by <see cref="GetPrincipalStressHistory"/> once it has been created.
        /// </summary>
        protected readonly Lazy<List<List<(int TimeStepId, PrincipalStressHistoryEntry Entry)>>> _pStress = new();

        /// <summary>
        /// Stress history stored as values per result point index and load case
        /// Touched lazily by StressHistory
        /// </summary>
        protected readonly Lazy<SortedDictionary<int, List<double>>> _stressHistory = new();

        /// <summary>
        /// Internal access to the stress type k factor interface.
        /// </summary>
        protected IStressTypeKFactor _stressTypeKFactor;
        /// <summary>
        /// Internal access to the SN curve library interface.
        /// </summary>
        protected readonly ISnCurveLibrary _snCurveLibrary;
        /// <summary>
        /// Internal access to the unit adapter interface.
        /// </summary>
        protected readonly IUnitAdapter _unitAdapter; 

        /// <summary>
        /// Get first element result case id from the finite element result cases in the
        /// finiteElementModel with the smallest id (the key to the finite element results)
        /// </summary>
        /// <param name="finiteElementResultCaseIds">The list of key to finite element result cases</param>
        /// <returns>first case Id</returns>
        protected int GetFirstResultCaseId(IFiniteElementCollection finiteElementResultCaseIds)
        {
            // The first item from enumeration is taken, and -1 is returned for an empty
            // collection; the item must convert to an int.
            var firstIdx = -1;
            foreach (var item in finiteElementResultCaseIds)
            {
                firstIdx = Convert.ToInt32(item);
                break;
            }
            return firstIdx;
        }
        #endregion
    }
}
