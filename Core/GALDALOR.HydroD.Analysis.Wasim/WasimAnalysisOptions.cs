namespace GALDALOR.HydroD.Analysis.Wasim;

// The Wasim analysis concepts of the current workspace model, as far as 017's HydroD 4 script
// translator names them: the translator writes their property and option names into the translated
// script.

/// <summary>The options of a Wasim solve analysis.</summary>
public static class WasimAnalysisOptions
{
    public enum Properties { SimulationTypeForcedOscillations }

    public enum WasimSolveType { FreeMotion, CalmSea, RegularWaves, IrregularTime }

    public enum WaveModel { Airy, Stokes5, StreamFunction }

    public enum SimulationAnalysisType { FreeMotion, ExcitationForces, ForcedOscillations }

    public enum DepthType { Infinite, Finite }

    public enum IntegrationMethodType { FirstOrder, SecondOrder }

    public enum LinearizationMethod { Neumann, DoubleBody }

    public enum AlgorithmAnalysisType { Linear, NonLinear }

    public enum TimeDomainLoadTransferType { TimeDomain, FrequencyDomain }

    public enum LoadTransferWaterlinePressureType { WaterlinePressureAreaAdjusted, WaterlinePressureConstantPressureCentroid }

    public enum OutputLoadInterfaceFileType { Formatted, Unformatted }

    public enum ForcedOscillationMode
    {
        ForcedOscillationModeNone, ForcedOscillationModeSurge, ForcedOscillationModeSway, ForcedOscillationModeHeave,
        ForcedOscillationModeRoll, ForcedOscillationModePitch, ForcedOscillationModeYaw,
    }
}

/// <summary>The options of one Wasim run of a solve analysis.</summary>
public static class WasimRunOptions
{
    public enum Properties
    {
        EnableMotionControlSprings, EnableRudder, ForcedOscillationMode, FrequencyList, LengthOfTransient,
        MotionControlSprings, Rudder, UseLocalLengthOfTransient, UseLocalMotionControl,
    }
}

/// <summary>The options of a Wasim setup analysis.</summary>
public static class WasimSetupAnalysisOptions
{
    public enum Properties
    {
        CircumferentialElementNumber, CreateControlSurface, DepthType, DistanceFromHull, HydroModel, LoadingCondition,
        MinimumAspectRatio, PatchContinuity, VerticalElementNumber, VerticalGrowthFactor, WaterlineElementSpacingFactor,
        ZLengthFactor,
    }

    public enum Methods { ReadMeshSettingsFromSectionModel }
}

/// <summary>The Wasim setup analysis concept.</summary>
public static class WasimSetupAnalysis
{
}

/// <summary>What is done with the output files of an analysis.</summary>
public enum OutputFileOperationType { Copy, Move }
