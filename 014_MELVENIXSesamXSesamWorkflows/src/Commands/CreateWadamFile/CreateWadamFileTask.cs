using System;
using System.IO;
using System.Xml.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.HydroD.Analysis;
using GALDALOR.Sesam.Commons.Hydro.ExecutionModel.Contexts;

namespace MELVENIX.SesamX.SesamWorkflows.Commands.CreateWadamFile;

/// <summary>
/// Only FilePath and WadamAnalysisContext are read by the task; WadamAnalysisData is carried along
/// unused.
/// </summary>
public class CreateWadamFileContext
{
    // Path to the Wadam file to be created
    public string FilePath { get; set; }

    // Wadam Analysis data
    public WadamAnalysis WadamAnalysisData { get; set; }

    // Wadam Analysis context that holds the content written to the Wadam file
    public WadamAnalysisContext WadamAnalysisContext { get; set; }
}

/// <summary>
/// Task that creates a Wadam file from the WadamAnalysis context.
/// </summary>
public class CreateWadamFileTask : ExecutableTaskBase<CreateWadamFileContext>
{
    protected override void ExecuteTask(IScope scope, CreateWadamFileContext data)
    {
        try
        {

            // Make sure the output directory exists before we attempt to (re)write files.
            var targetDirectory = Path.GetDirectoryName(data.FilePath);
            // A bare file name has no directory part, so it is written into the current directory.
            if (!string.IsNullOrEmpty(targetDirectory) && !Directory.Exists(targetDirectory))
            {
                Directory.CreateDirectory(targetDirectory);
            }

            // CreateText overwrites any existing file. Only IO errors are logged before rethrow;
            // other exceptions pass through unlogged.
            using (StreamWriter streamWriter = File.CreateText(data.FilePath))
            {
                streamWriter.Write(data.WadamAnalysisContext.Wadam1FemContentAll);
            }
        }
        catch (IOException e)
        {
            Console.WriteLine("Error creating Wadam file " + data.FilePath + ": " + e.Message);
            throw;
        }
    }
}
