/*
 * Holds the file paths for a fatigue analysis, added to the model file path it inherits. Each path
 * is nullable and starts as null.
 */
namespace MELVENIX.Sesam.Core.Messages;

public class FatigueAnalysisSpecification : AnalysisSpecification
{
    public string? SestraInputFile { get; set; }
    public string? LoadFile { get; set; }
    public string? ScreeningCommandFile { get; set; }
    public string? HotSpotCommandFile { get; set; }
    public string? ScreeningModelFile { get; set; }
    public string? HotSpotModelFile { get; set; }
    public string? ResultsInterfaceFile { get; set; }
}
