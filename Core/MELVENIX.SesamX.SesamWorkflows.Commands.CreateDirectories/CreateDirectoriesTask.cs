using System;
using System.IO;
using System.Linq;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Commands.CreateDirectories;

/// <summary>
/// Task that creates directories on the file system
/// </summary>
public class CreateDirectoriesTask : ExecutableTaskBase<CreateDirectoriesContext>
{

    #region Methods

    /// <summary>
    /// Executes the task
    /// </summary>
    protected override void ExecuteTask(IScope scope, CreateDirectoriesContext data)
    {
        // Create directory with path if a path is specified
        var directoryPaths = data.DirectoryPaths;
        // A null or empty list is a no-op, so the task succeeds without touching the file system.
        if (directoryPaths == null || !directoryPaths.Any())
        {
            return;
        }

        // Blank or whitespace-only entries are skipped rather than treated as the current
        // directory.
        foreach (var directoryPath in directoryPaths.Where(p => !string.IsNullOrWhiteSpace(p)))
        {
            try
            {
                // Check if directory already exists
                if (Directory.Exists(directoryPath))
                {
                    // With RemoveExisting the whole tree is deleted and recreated empty, so any
                    // files inside are lost.
                    if (data.RemoveExisting)
                    {
                        // Remove existing directory if RemoveExisting is true
                        Directory.Delete(directoryPath, recursive: true);
                    }
                    else
                    {
                        // Directory already exists and we don't need to do anything
                        continue;
                    }
                }

                // Check parent directory if CreateParentDirectories is false
                if (!data.CreateParentDirectories)
                {
                    // A root path or bare name gives no parent, so it is skipped when parents may
                    // not be created.
                    var parentDir = Path.GetDirectoryName(directoryPath);
                    if (string.IsNullOrEmpty(parentDir) || !Directory.Exists(parentDir))
                    {
                        // Parent directory doesn't exist and we don't want to create it - skip
                        continue;
                    }
                }

                // Create the directory
                Directory.CreateDirectory(directoryPath);
            }
            catch (Exception)
            {
                // Any failure stops the task and is passed on to the caller.
                throw;
            }
        }
    }

    #endregion
}
