/*
 * Shared string constants for the SesamX application id and worker executable name.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Constants;

public static class WorkerConstants
{
    public const string SesamXApplicationId = "SesamX";
    public const string SesamXWorkerExecutable = "SesamXWorkerHost.exe";
}
