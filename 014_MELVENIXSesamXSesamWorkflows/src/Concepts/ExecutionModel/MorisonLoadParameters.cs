/*
 * Optional run folder and Morison time schedule, all null by default.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

public record MorisonLoadParameters(
    string? RunWorkingDirectory = null,
    double? StartTime = null,
    double? TimeStep = null,
    int? Steps = null);
