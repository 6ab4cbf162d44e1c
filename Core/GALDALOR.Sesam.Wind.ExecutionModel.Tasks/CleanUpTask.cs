using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.Wind.ExecutionModel.Tasks
{
    /// <summary>
    /// Cleaning up files in the working directory
    /// </summary>
    public class CleanUpTask : ExecutableTaskBase<SesamWindLoadcase>
    {
        /// <summary>
        /// Constructor to set up necessary values for executing the clean up
        /// </summary>
        public CleanUpTask()
        {
            Name = "Run CleanUp";
            EstimatedDuration = 0;
        }

        /// <summary>
        /// Executes the task
        /// </summary>
        protected override void ExecuteTask(IScope scope, SesamWindLoadcase data)
        {
            // No specifications means nothing is deleted and the task succeeds.
            if (data.CleanUpData?.CleanUpSpecifications != null)
                DeleteFiles(data);
        }

        /// <summary>
        /// Each specification is applied even after an earlier one deleted files; the result is
        /// true if any deleted something.
        /// </summary>
        private static bool DeleteFiles(SesamWindLoadcase data)
        {
            var deleted = false;

            foreach (DeleteSpecification f in data.CleanUpData.CleanUpSpecifications)
            {
                if (ExecutionFileHelper.DeleteFilesAccordingToPatterns(data.ProjectDirectory, data.WorkingDirectory, f.DeletePatterns, f.ExcludePatterns, data.CleanUpData.FolderString))
                    deleted = true;
            }

            return deleted;
        }
    }
    
}
