/*
 * Executable task that, when run, writes the load case rows given at construction to the CSV path.
 * It ignores both scope and context.
 */
using OBBEBEX.One.TaskExecution.ExecutionModel;
using MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results.Dto;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results;

public class FillCsvTemplateTask : IExecutableTask
{
    private readonly string _csvFilePath;
    private readonly IList<CsvAccumulationLoadCasesRow> _loadCases;

    public FillCsvTemplateTask(
        string csvFilePath,
        IList<CsvAccumulationLoadCasesRow> loadCases)
    {
        _csvFilePath = csvFilePath;
        _loadCases = loadCases;
    }

    public void Execute(IScope scope, object? context)
    {
        // Write template
        var templateWriter = new AccumulationTemplateWriter();

        // The rows were already built by the creating command, so this step only writes them.
        templateWriter.WriteLoadCases(_csvFilePath, _loadCases);
    }
}
