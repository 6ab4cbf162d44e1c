using System.Xml.Serialization;
using MELVENIX.Sesam.Commons.SesamCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.HydroD.Analysis;
using GALDALOR.Sesam.Commons.Hydro.ExecutionModel.Contexts;

namespace MELVENIX.SesamX.SesamWorkflows.Commands.CreateWadamFileCommand;
/// <summary>
/// Command that creates the wadam file from the WadamAnalysis context.
/// </summary>
public class CreateWadamFileCommand : ExecutableCommandBase, MELVENIX.One.Workflow.CommandModel.ExecutableCommands.IExecutableCommand {

    // Path to the Wadam file to be created
    public string FilePath { get; set; }

    // Wadam Analysis data
    public WadamAnalysis WadamAnalysisData { get; set; }

    // Wadam Analysis context that holds the content written to the Wadam file
    public WadamAnalysisContext WadamAnalysisContext { get; set; }
    /// <summary>
    /// Returns the task from the CreateWadamFile namespace, which is different from this command's
    /// namespace.
    /// </summary>
    public override IExecutableTask GetExecutableTask()
    {
        return new MELVENIX.SesamX.SesamWorkflows.Commands.CreateWadamFile.CreateWadamFileTask();
    }

    public override object GetTaskInput(object parentInput = null)
    {
        // The task needs FilePath and a non-null WadamAnalysisContext, whose Wadam1FemContentAll
        // is written as the file content.
        return new CreateWadamFile.CreateWadamFileContext()
        {
            FilePath = FilePath,
            WadamAnalysisData = WadamAnalysisData,
            WadamAnalysisContext = WadamAnalysisContext
        };
    }

    /// <summary>
    /// No result is produced; the created file is the only output.
    /// </summary>
    public override object GetTaskResult(object executionContext = null)
    {
        return null;
    }
}
