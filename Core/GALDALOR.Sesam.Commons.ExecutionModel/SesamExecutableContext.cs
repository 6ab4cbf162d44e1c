using OBBEBEX.One.TaskExecution.ExecutionModel.Core;

namespace GALDALOR.Sesam.Commons.ExecutionModel;

    /// <summary>
    /// ExecutableContext that contains Sesam applications specific variables
    /// </summary>
    public class SesamExecutableContext
    {
        /// <summary>
        /// Application finder that should be used by sesam applications
        /// </summary>
        public static IApplicationFinder CurrentApplicationFinder { get; set; }

        /// <summary>
        /// The arguments to be passed to the task application
        /// </summary>
        public string? Arguments { get; set; }

        /// <summary>
        /// The name of the executable task
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// The working directory that should be used when running the task
        /// </summary>
        public string? WorkingDirectory { get; set; }

        /// <summary>
        /// Will be true if there were errors discovered when validating the inputs on this context
        /// </summary>
        public bool InputErrorsDetected { get; set; }

        /// <summary>
        /// Any additional information about the detected input errors
        /// </summary>
        public string? InputErrorsInfo { get; set; }

        /// <summary>
        /// Contains a message that describes why the Sesam executable execution has been terminated
        /// </summary>
        public string? TerminationMessage { get; set; }

    /// <summary>
    /// True when a cloud provider's application packages are on this machine.
    /// </summary>
    public bool IsCloudRun()
    {
      return OBBEBEX.Sesam.Commons.ExecutionModel.ExecutionEnvironmentDetector.IsCloudExecution();
    }

    /// <summary>
    /// The shared folder of a cloud job (OC_SHARED_FOLDER); null when none is given, so callers must handle it.
    /// </summary>
    public string? SharedFolderDirectory()
    {
      return Environment.GetEnvironmentVariable("OC_SHARED_FOLDER");
    }

    /// <summary>
    /// A parameterless constructor lets the context be created without arguments, for example by
    /// serializers or generic factories.
    /// </summary>
    public SesamExecutableContext()
    {
    }
  }
