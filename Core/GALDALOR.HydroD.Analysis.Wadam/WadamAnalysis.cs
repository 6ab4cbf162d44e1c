/*
 * Names the Wadam analysis concept's properties as string constants, names the single item type of
 * its tables, and declares option enums for several of those properties. There is no state or
 * logic: each constant is nameof its own identifier, so its value is its name, and the enums count
 * from zero in declaration order. Several enums share their name with a property constant, such as
 * SolverType, PrintType and WaveType; others, such as CombinationSumType, do not.
 */
namespace GALDALOR.HydroD.Analysis.Wadam;

// The Wadam analysis concept of the current workspace model, as far as 017's HydroD 4 script
// translator names it: the translator writes its property, type and option names into the
// translated script.

/// <summary>The Wadam analysis concept: the names of its properties and of the item types in its tables.</summary>
public static class WadamAnalysis
{
    /// <summary>
    /// Listed in ordinal order, so GlobalResponseFileType precedes GlobalResponseFiles and
    /// LoadTransferStructuralModelType precedes LoadingCondition. Because these are const, their
    /// values are copied into every compiled caller, so renaming one (which changes its value)
    /// needs those callers rebuilt.
    /// </summary>
    public static class Properties
    {
        public const string AnnulusSize = nameof(AnnulusSize);
        public const string BilgeKeelMethod = nameof(BilgeKeelMethod);
        /// <summary>
        /// The Bypass names here and the StopBefore names further down name the same three stages:
        /// FirstForce, Poten and SecondForce.
        /// </summary>
        public const string BypassFirstForce = nameof(BypassFirstForce);
        public const string BypassPoten = nameof(BypassPoten);
        public const string BypassSecondForce = nameof(BypassSecondForce);
        public const string CalculateDriftForces = nameof(CalculateDriftForces);
        public const string CalculateEigenvalues = nameof(CalculateEigenvalues);
        public const string CharacteristicLength = nameof(CharacteristicLength);
        /// <summary>
        /// Unlike SolverType or WaveType, these two names differ from the enums CombinationDiffType
        /// and CombinationSumType below, so matching by identical name does not pair them.
        /// </summary>
        public const string CombiDiffType = nameof(CombiDiffType);
        public const string CombiSumType = nameof(CombiSumType);
        public const string DataCheckOnly = nameof(DataCheckOnly);
        public const string DataPreparation = nameof(DataPreparation);
        public const string DifferenceFrequencies = nameof(DifferenceFrequencies);
        public const string Directory = nameof(Directory);
        /// <summary>
        /// DragVelocity is a property name here and also member 0 of the DragMethod enum, so the
        /// same text can stand for either, depending on where it is read.
        /// </summary>
        public const string DragMethod = nameof(DragMethod);
        public const string DragVelocity = nameof(DragVelocity);
        public const string EnvironmentCondition = nameof(EnvironmentCondition);
        public const string ExecuteAnalysis = nameof(ExecuteAnalysis);
        public const string FarFieldIntegration = nameof(FarFieldIntegration);
        public const string FlowType = nameof(FlowType);
        public const string GlobalResponseFileType = nameof(GlobalResponseFileType);
        public const string GlobalResponseFiles = nameof(GlobalResponseFiles);
        public const string Heading = nameof(Heading);
        public const string HydroModel = nameof(HydroModel);
        public const string HydroModelBoundaryType = nameof(HydroModelBoundaryType);
        public const string IncludeBiDirectionalWaves = nameof(IncludeBiDirectionalWaves);
        public const string IncludeDynamicsOfInternalFluid = nameof(IncludeDynamicsOfInternalFluid);
        public const string IncludeForwardSpeed = nameof(IncludeForwardSpeed);
        /// <summary>
        /// Nineteen names from here on share the LoadTransfer prefix; LoadTransfer itself is also
        /// member 4 of PrintType.
        /// </summary>
        public const string LoadTransfer = nameof(LoadTransfer);
        public const string LoadTransferDynamicShowDetailedOptions = nameof(LoadTransferDynamicShowDetailedOptions);
        public const string LoadTransferFileType = nameof(LoadTransferFileType);
        public const string LoadTransferFiles = nameof(LoadTransferFiles);
        public const string LoadTransferFirstLoadCase = nameof(LoadTransferFirstLoadCase);
        public const string LoadTransferIncludeFluctuatingGravity = nameof(LoadTransferIncludeFluctuatingGravity);
        public const string LoadTransferIncludeFluctuatingPressure = nameof(LoadTransferIncludeFluctuatingPressure);
        public const string LoadTransferIncludeInertia = nameof(LoadTransferIncludeInertia);
        public const string LoadTransferIncludeMooringLoad = nameof(LoadTransferIncludeMooringLoad);
        public const string LoadTransferIncludeStaticGravity = nameof(LoadTransferIncludeStaticGravity);
        public const string LoadTransferIncludeStaticLoad = nameof(LoadTransferIncludeStaticLoad);
        public const string LoadTransferIncludeWaveStretching = nameof(LoadTransferIncludeWaveStretching);
        public const string LoadTransferPressureReduction = nameof(LoadTransferPressureReduction);
        public const string LoadTransferPressureReductionXmax = nameof(LoadTransferPressureReductionXmax);
        public const string LoadTransferPressureReductionXmin = nameof(LoadTransferPressureReductionXmin);
        public const string LoadTransferPressureReductionZoneExtension = nameof(LoadTransferPressureReductionZoneExtension);
        public const string LoadTransferSpecifyFirstLoadCase = nameof(LoadTransferSpecifyFirstLoadCase);
        public const string LoadTransferStaticShowDetailedOptions = nameof(LoadTransferStaticShowDetailedOptions);
        public const string LoadTransferStructuralModelType = nameof(LoadTransferStructuralModelType);
        public const string LoadingCondition = nameof(LoadingCondition);
        public const string LogarithmSingularityType = nameof(LogarithmSingularityType);
        public const string MaxDirDiff = nameof(MaxDirDiff);
        public const string MaxDirSum = nameof(MaxDirSum);
        public const string MaxFreqDiff = nameof(MaxFreqDiff);
        public const string MaxLinearizationIterations = nameof(MaxLinearizationIterations);
        public const string MaxMatrixSize = nameof(MaxMatrixSize);
        public const string MaxRollAngle = nameof(MaxRollAngle);
        /// <summary>
        /// Its singular, MaximumRollAngleItem, is the only member of Types below.
        /// </summary>
        public const string MaximumRollAngleItems = nameof(MaximumRollAngleItems);
        public const string MinFreqSum = nameof(MinFreqSum);
        public const string MotionReferencePoint = nameof(MotionReferencePoint);
        public const string MotionReferencePointType = nameof(MotionReferencePointType);
        public const string NonlinearDragMethod = nameof(NonlinearDragMethod);
        public const string NumericalIntegrationType = nameof(NumericalIntegrationType);
        public const string OutputFileOperationType = nameof(OutputFileOperationType);
        public const string PanelDimensionType = nameof(PanelDimensionType);
        public const string PanelInWaterlineMethod = nameof(PanelInWaterlineMethod);
        public const string PanelPlateOutOfPlaneTolerance = nameof(PanelPlateOutOfPlaneTolerance);
        public const string PanelToPlateAngularDifference = nameof(PanelToPlateAngularDifference);
        public const string Prefix = nameof(Prefix);
        public const string PressureOrControlSurfaceIntegration = nameof(PressureOrControlSurfaceIntegration);
        public const string PressureReductionZone = nameof(PressureReductionZone);
        public const string PrintType = nameof(PrintType);
        public const string RemoveIrregularFrequencies = nameof(RemoveIrregularFrequencies);
        public const string RotationalConvergenceCriteria = nameof(RotationalConvergenceCriteria);
        /// <summary>
        /// SaveRestartFileName, SaveRestartType and UseSaveRestart are separate names; only
        /// SaveRestartType has a same-named enum.
        /// </summary>
        public const string SaveRestartFileName = nameof(SaveRestartFileName);
        public const string SaveRestartType = nameof(SaveRestartType);
        public const string SaveWamitFiles = nameof(SaveWamitFiles);
        public const string SeaState = nameof(SeaState);
        public const string SecondOrderPressureInFluid = nameof(SecondOrderPressureInFluid);
        public const string SecondOrderPressureOnBody = nameof(SecondOrderPressureOnBody);
        public const string SecondOrderQuadraticForce = nameof(SecondOrderQuadraticForce);
        public const string SecondOrderWaveElevation = nameof(SecondOrderWaveElevation);
        public const string SolverType = nameof(SolverType);
        public const string StopBeforeFirstForce = nameof(StopBeforeFirstForce);
        public const string StopBeforePoten = nameof(StopBeforePoten);
        public const string StopBeforeSecondForce = nameof(StopBeforeSecondForce);
        public const string StructureModel = nameof(StructureModel);
        public const string SumFrequencies = nameof(SumFrequencies);
        public const string ToleranceCOG = nameof(ToleranceCOG);
        public const string ToleranceWaterline = nameof(ToleranceWaterline);
        public const string TranslationalConvergenceCriteria = nameof(TranslationalConvergenceCriteria);
        public const string UseAnalysisNameAsPrefix = nameof(UseAnalysisNameAsPrefix);
        public const string UseFreeSurfaceIntegral = nameof(UseFreeSurfaceIntegral);
        public const string UseGlobalQuadraticCoefficients = nameof(UseGlobalQuadraticCoefficients);
        public const string UseMorisonModel = nameof(UseMorisonModel);
        public const string UseRollDamping = nameof(UseRollDamping);
        public const string UseRollGZCurve = nameof(UseRollGZCurve);
        public const string UseSaveRestart = nameof(UseSaveRestart);
        public const string UseStochasticLinearization = nameof(UseStochasticLinearization);
        public const string UseThreeLayerFreeSurface = nameof(UseThreeLayerFreeSurface);
        public const string UseWadamLite = nameof(UseWadamLite);
        public const string VelocityForRollDamping = nameof(VelocityForRollDamping);
        public const string Vx = nameof(Vx);
        public const string Vy = nameof(Vy);
        public const string WaveDriftDamping = nameof(WaveDriftDamping);
        /// <summary>
        /// WaveType is the last name in order and, like SolverType and PrintType, matches an enum
        /// declared below.
        /// </summary>
        public const string WaveType = nameof(WaveType);
    }

    /// <summary>
    /// Types has one member, with value 0, so default(Types) is MaximumRollAngleItem; its ToString
    /// gives the matching Properties constant without the trailing s.
    /// </summary>
    public enum Types
    {
        MaximumRollAngleItem,
    }
}

/// <summary>
/// None of these enums sets explicit values, so members count from 0 in declaration order and
/// default(T) is the first member: a default SolverType is DirectMatrixSolver, and reordering
/// members changes every member's underlying number.
/// </summary>
public enum SolverType { DirectMatrixSolver, IterativeMatrixSolver }

/// <summary>
/// MinPrint is 0 and MaxPrint is 5, so the order here is the numeric order of the levels.
/// </summary>
public enum PrintType { MinPrint, NormalPrint, ModelData, LoadDistribution, LoadTransfer, MaxPrint }

/// <summary>
/// NonLinearDrag (value 3) capitalises Linear differently from the NonlinearDragMethod enum and
/// property, so a case-sensitive name comparison treats them as different words.
/// </summary>
public enum DragMethod { DragVelocity, WaveHeight, Stochastic, NonLinearDrag }

public enum NonlinearDragMethod { ToStillWater, ToLinearizedSurface }

public enum LoadTransferStructuralModelType { Beam, Composite, Shell }

public enum LoadTransferFileType { Formatted, Unformatted }

public enum PanelInWaterlineMethod { NoPanelPressureAdjustment, PanelPressureAreaAdjustment }

public enum PanelDimensionType { Area, MaximumDiagonal }

/// <summary>
/// The digits in the names are not the values: OneNodeGauss is 0 and FourNodeGauss is 1.
/// </summary>
public enum NumericalIntegrationType { OneNodeGauss, FourNodeGauss }

public enum LogarithmSingularityType { Analytical, Numerical }

public enum GlobalResponseFileType { SIF, SIN, SIU }

public enum FlowType { Laminar, Turbulent }

/// <summary>
/// CombinationSumType and CombinationDiffType have the same members, All 0 and Selected 1, yet are
/// distinct types, so passing one where the other is expected needs a cast.
/// </summary>
public enum CombinationSumType { All, Selected }

public enum CombinationDiffType { All, Selected }

/// <summary>
/// RestartType and SaveRestartType list identical members in identical order, so a cast maps each
/// to its namesake: (SaveRestartType)RestartType.SaveSolution is SaveSolution, both being 2.
/// </summary>
public enum RestartType { Automatic, RestoreSolution, SaveSolution }

public enum SaveRestartType { Automatic, RestoreSolution, SaveSolution }

/// <summary>
/// DiffractedWave is 0 and therefore the default; IncidentWave is 1.
/// </summary>
public enum WaveType { DiffractedWave, IncidentWave }
