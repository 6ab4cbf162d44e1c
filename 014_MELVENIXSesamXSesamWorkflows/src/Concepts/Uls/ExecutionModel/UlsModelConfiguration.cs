/*
 * Positional record bundling the model files, super-element number, precompute output, workspace
 * and output folders, coupling type and two analysis switches.
 */
using MELVENIX.SesamX.SesamWorkflows.Enums;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.ExecutionModel;

public record UlsModelConfiguration(
    string ModelFile,
    string UlsModelFile,
    int SuperElementNumber,
    string PrecomputeOutputPath,
    OutputType PrecomputeOutputType,    
    string WorkspacePath,
    string OutputStruFolder,
    CoupledAnalysisType CoupledAnalysisType,
    bool UseBinFilesForReconstruction,
    bool IncludeMorisonLoads);
