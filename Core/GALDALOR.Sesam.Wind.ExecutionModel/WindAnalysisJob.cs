using MELVENIX.One.Compute.Core.Scheduling;

namespace GALDALOR.Sesam.Wind.ExecutionModel
{
    /// <summary>
    /// One load case's run in the cloud as the program shows it: its state, progress and message,
    /// and the project folder its results are downloaded to.
    /// </summary>
    public class WindAnalysisJob
    {
        public SesamWindLoadcase Loadcase { get; set; }

        public SesamWindLoadcase ExecutableContext => Loadcase;

        public string ProjectFolderPath { get; set; }

        public JobStatus JobState { get; set; }

        public double Progress { get; set; }

        public string StatusMessage { get; set; }
    }
}
