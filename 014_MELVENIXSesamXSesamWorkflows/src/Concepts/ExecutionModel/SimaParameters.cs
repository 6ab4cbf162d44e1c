/*
 * Immutable record pairing a folder and a file name with a nullable drift-correction flag.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

public record SimaParameters(
    string SimaFolder,
    string SimaBladedFileName,
    bool? IncludeWaveResponseDriftMotionCorrection
);
