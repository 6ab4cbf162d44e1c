/*
 * Plain data carrier holding the folder path, the load factors and the time window that
 * StructuralAnalysisTask receives as input.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

public class StructuralAnalysisContext
{
    public double DynamicLoadFactor { get; set; }

    public double EndTime { get; set; }

    public string? SimaForceFolderPath { get; set; }

    public double StartTime { get; set; }

    public double StaticLoadFactor { get; set; }
}
