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
    /// Always reports a cloud run in this form of the context.
    /// </summary>
    public bool IsCloudRun()
    {
      return true;
    }

    /// <summary>
    /// No shared folder is given here, so callers must handle a null result.
    /// </summary>
    public string? SharedFolderDirectory()
    {
      return null;
    }

    /// <summary>
    /// A parameterless constructor lets the context be created without arguments, for example by
    /// serializers or generic factories.
    /// </summary>
    public SesamExecutableContext()
    {
    }
  }
