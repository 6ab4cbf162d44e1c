using System.IO;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Commands.CopyFile;

/// <summary>
/// Task to copy files
/// </summary>
public class CopyFilesTask : ExecutableTaskBase<CopyFilesContext>
{

    #region Methods

    /// <summary>
    /// Executes the task
    /// </summary>
    protected override void ExecuteTask(IScope scope, CopyFilesContext data)
    {
        // Iterate over the source-destination dictionary and copy the files
        foreach (var (source, destination) in data.SourceDestinationDictionary)
        {
            // Check if destination directory exists
            var directory = Path.GetDirectoryName(destination);
            // A destination that is a bare file name gives an empty directory, which does not
            // exist, and CreateDirectory then throws.
            if (!Directory.Exists(directory))
            {
                // Missing intermediate folders are created too, so the destination may be nested
                // at any depth.
                Directory.CreateDirectory(directory);
            }

            // Copy source file to destination file
            File.Copy(source, destination, overwrite: true); // If file exists - overwrite
        }
    }

    #endregion Methods
}
