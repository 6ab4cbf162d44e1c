/*
 * Load-case table row whose positional parameters are copied into public mutable fields with
 * capitalized names, so a row is built in one call and can be edited afterwards.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results.Dto;

public record CsvAccumulationLoadCasesRow(
    bool isSelected,
    string name,
    double startTime,
    double endTime,
    int simulationLength,
    double numberOfOccurrences,
    string resultsFilePath)
{
    public bool IsSelected = isSelected;
    public string Name = name;
    public double StartTime = startTime;
    public double EndTime = endTime;
    public int SimulationLength = simulationLength;
    public double NumberOfOccurrences = numberOfOccurrences;
    public string ResultsFilePath = resultsFilePath;
}
