using GALDALOR.Sesam.Wind.ExecutionModel;
using MELVENIX.Sesam.Wind.Logger;

namespace GALDALOR.Sesam.Commons.ExecutionModel;

/// <summary>
/// The helpers the wind analysis tasks (SesamExecutableTask of SesamWindLoadcase) share: failing a
/// step with a logged message, and the run records each step leaves in its load case folder.
/// </summary>
public partial class SesamExecutableTask<TContext>
{
    private static readonly ISWiMLog WindLog = LoggerFactory.CreateLogger("SesamExecutableTask");

    /// <summary>The name a step reports itself under; the application by default.</summary>
    protected virtual string GetDisplayApplicationName() => Application ?? Name;

    /// <summary>
    /// Logs the failure of a step (with the folder, the program and where it failed) and stops the
    /// chain with it.
    /// </summary>
    protected internal static void LogAndThrowException(string message, string workingDirectory = null, string applicationName = null, string taskInformation = null)
    {
        var text = $"{applicationName}{(taskInformation == null ? "" : $" ({taskInformation})")}: {message}";
        WindLog.Error($"{text} Folder: {workingDirectory}");
        throw new ApplicationException(text);
    }

    protected internal static void LogAndThrowException(Exception exception, string workingDirectory = null, string applicationName = null, string taskInformation = null)
    {
        WindLog.Error($"{applicationName} {taskInformation} in {workingDirectory}", exception);
        throw new ApplicationException($"{applicationName}{(taskInformation == null ? "" : $" ({taskInformation})")}: {exception.Message}", exception);
    }
}
