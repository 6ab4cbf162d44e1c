/*
 * Carries the inputs for one accumulation generate-input call; the capacity model path defaults to
 * null and the accumulation period to 20 years.
 */
using MELVENIX.SesamX.SesamWorkflows.Enums;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.ExecutionModel;

public record AccumulationGenerateInputOptions(
    FatigueRunType Type,
    ProbabilityMode ProbabilityMode,
    string LoadCasesFilePath,
    string OutputFilePath,
    bool UseSelectedOnly,
    string CapacityModelPath = null,
    int YearOfAccumulation = 20);
