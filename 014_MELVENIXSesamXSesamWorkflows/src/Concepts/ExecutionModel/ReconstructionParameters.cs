/*
 * Immutable record of reconstruction switches, nullable load factors and an output directory;
 * StartTime and StopTime default to null when omitted.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

public record ReconstructionParameters(
    bool ResponseReconstruction,
    bool GenerateResultsInterfaceFile,
    bool? IncludeWaveResponseDriftMotionCorrection,
    double? LoadFactorStatic,
    double? LoadFactorDynamic,
    string OutputDirectory,
    double? StartTime = null,
    double? StopTime = null
);
