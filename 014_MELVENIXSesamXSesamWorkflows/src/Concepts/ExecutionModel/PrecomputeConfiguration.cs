/*
 * Holds the workspace path, super-element number, output location and type, and a bin-file flag as
 * one immutable value.
 */
using MELVENIX.SesamX.SesamWorkflows.Enums;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

public record PrecomputeConfiguration(
    string WorkspacePath,
    int SuperElementNumber,
    string PrecomputeOutputPath,
    OutputType PrecomputeOutputType,
    string OutputStruFolder,
    bool UseBinFilesForReconstruction
);
