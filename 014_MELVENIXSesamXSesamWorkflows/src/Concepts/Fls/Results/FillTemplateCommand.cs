/*
 * Builds the accumulation load case rows at the moment the executable task is requested, then
 * hands them to FillCsvTemplateTask for writing. For each design load case, a selected case needs
 * a .SIN results file in a folder named after the FLS check under its working directory; a
 * selected case without one is dropped with a trace warning. Unselected cases are kept with a null
 * results path. The command takes no task input and returns its task result unchanged.
 */
using System.Diagnostics;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results.Dto;
using MELVENIX.SesamX.SesamWorkflows.Enums;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results;

/// <summary>
/// Fills the FLS accumulation template with information and results from the Fatigue Check.
/// This can be used to Accumulate results.
/// </summary>
public class FillTemplateCommand : WorkerCommand
{
    private readonly string _csvFilePath;
    private readonly List<RunTableRow> _dlcs;

    private readonly string _flsCheckName;
    private readonly FatigueRunType _typeOfResults;

    public FillTemplateCommand(
        string csvFilePath,
        List<RunTableRow> dlcs,
        string flsCheckName,
        FatigueRunType typeOfResults)
    {
        _csvFilePath = csvFilePath;
        _dlcs = dlcs;
        _flsCheckName = flsCheckName;
        _typeOfResults = typeOfResults;
    }

    public override IExecutableTask GetExecutableTask()
    {
        // The rows are computed here, not in the constructor, so the results files present when
        // the task is requested decide the content.
        var loadCases = GetAccumulationLoadCases(_flsCheckName, _dlcs, _typeOfResults);

        return new FillCsvTemplateTask(_csvFilePath, loadCases);
    }

    public override object? GetTaskInput(object parentInput)
    {
        return null;
    }

    public override object? GetTaskResult(object result)
    {
        return result;
    }

    /// <summary>
    /// directoryName receives the FLS check name and is used as the results subfolder name.
    /// </summary>
    private IList<CsvAccumulationLoadCasesRow> GetAccumulationLoadCases(
        string directoryName,
        List<RunTableRow> dlcs,
        FatigueRunType fatigueRunType)
    {
        var list = new List<CsvAccumulationLoadCasesRow>();

        foreach (var loadCase in dlcs)
        {
            string? resultsFilePath = null;

            if (loadCase.Selected)
            {
                resultsFilePath = FindResultsFileForLoadCase(loadCase, directoryName, fatigueRunType);

                if (string.IsNullOrEmpty(resultsFilePath))
                {
                    Trace.TraceWarning("DLC '" + loadCase.Name + "' has no fatigue results. Ignoring this load case.");
                    // Skipping here removes the selected case from the template entirely rather
                    // than writing it without a path.
                    continue;
                }
            }

            // The cast truncates toward zero. For example, start 0.0 and stop 600.7 give a
            // simulation length of 600.
            int simulationLength = (int)(loadCase.StopTime - loadCase.StartTime);

            var loadCaseItem = new CsvAccumulationLoadCasesRow(
                loadCase.Selected,
                loadCase.Name,
                loadCase.StartTime,
                loadCase.StopTime,
                simulationLength,
                loadCase.ProbabilityOccurrence,
                resultsFilePath);

            list.Add(loadCaseItem);
        }

        return list;
    }

    private static string? FindResultsFileForLoadCase(RunTableRow loadCase, string directoryName, FatigueRunType fatigueRunType)
    {
        // Results are expected in <working directory>/<check name>; if that folder is missing, the
        // case counts as having no results.
        string resultsFolderPath = Path.Combine(loadCase.WorkingDirectory, directoryName);
        if (!Directory.Exists(resultsFolderPath))
        {
            return null;
        }

        // The pattern is lowercased before use. For example, HotspotPlate searches for
        // "hotspotrun*.SIN", and an unmapped type becomes "*.SIN", which matches any .SIN file.
        // Only the top folder is searched.
        string sinFilePattern = GetSinResultsDifferentiatorPattern(fatigueRunType).ToLower();
        var sinFiles = Directory.GetFiles(resultsFolderPath, $"{sinFilePattern}*.SIN", SearchOption.TopDirectoryOnly);
        if (sinFiles.Length > 1)
        {
            Trace.TraceWarning($"Multiple .SIN files found for load case '{loadCase.Name}' in directory '{resultsFolderPath}'. Using the first one found.");
        }

        // Null is returned when no file matches, and the caller treats that as no results.
        return sinFiles.FirstOrDefault();
    }

    private static string GetSinResultsDifferentiatorPattern(FatigueRunType typeOfResults)
    {
        return typeOfResults switch
        {
            FatigueRunType.Screening => "screening",
            FatigueRunType.HotspotPlate => "hotspotrun",
            FatigueRunType.HotspotPlateMultidirectional => "hotspotMulti",
            _ => ""
        };
    }
}
