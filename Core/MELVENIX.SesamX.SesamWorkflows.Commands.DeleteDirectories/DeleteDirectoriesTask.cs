using System;
using System.IO;
using System.Linq;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Commands.DeleteDirectories;

/// <summary>
/// Task implementation for DeleteDirectoriesCommand.
/// Contains the executable logic that removes the specified directories.
/// </summary>
public class DeleteDirectoriesTask : ExecutableTaskBase<DeleteDirectoriesContext>
{
    protected override void ExecuteTask(IScope scope, DeleteDirectoriesContext data)
    {
        var paths = data.DirectoryPaths;
        // A null or empty list is not an error; the task does nothing.
        if (paths == null || !paths.Any())
        {
            return;
        }

        // Blank entries are skipped, and a path that does not exist is ignored.
        foreach (var path in paths.Where(p => !string.IsNullOrWhiteSpace(p)))
        {
            try
            {
                if (Directory.Exists(path))
                {
                    // The delete is recursive, so the whole tree goes. Any failure is swallowed
                    // and the loop moves on to the next path.
                    Directory.Delete(path, recursive: true);
                }
            }
            catch (Exception)
            {
                // Deletion failures are ignored
            }
        }
    }
}
