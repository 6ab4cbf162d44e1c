using MELVENIX.Sesam.Wind.Entitlement;
using MELVENIX.Sesam.Wind.Helpers.CmdLine;
using MELVENIX.Sesam.Wind.Helpers.Model;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.Manager;

/// <summary>
/// The start of the wind manager: takes the switches of <see cref="Args"/> and a workspace setup file,
/// reads the workspace and checks the wind licence before any analysis step runs.
/// Exit codes: 0 done, 1 unknown switch, 2 no readable workspace, 3 licence refused, 4 load-case task chains
/// not in this build.
/// </summary>
internal static class Program
{
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(typeof(Program));

    private static int Main(string[] args)
    {
        if (args.Length == 0 || args.Any(a => a.Equals(Args.Help, StringComparison.OrdinalIgnoreCase) || a == Args.HelpShort))
        {
            Console.WriteLine("SesamWindManager [switches] <workspace setup file>");
            Console.WriteLine("Switches: " + string.Join(" ", Args.ListOfAllArguments));
            Console.WriteLine($"All fixed-structure steps: {Args.FixedWorkflowAllSteps} ({Args.FixedWorkflowAllStepsShort})");
            return 0;
        }

        var unknown = args.FirstOrDefault(a => IsSwitch(a) && !Args.ListOfAllArguments.Contains(a, StringComparer.OrdinalIgnoreCase));
        if (unknown != null)
        {
            Console.Error.WriteLine($"Unknown switch '{unknown}'; {Args.Help} lists the switches.");
            return 1;
        }

        // /LogOverrideDir takes the folder that follows it; the other argument is the workspace file.
        var logOverrideIndex = Array.FindIndex(args, a => a.Equals(Args.LogOverrideDir, StringComparison.OrdinalIgnoreCase));
        var workspaceFile = args.Where((a, i) => !IsSwitch(a) && (logOverrideIndex < 0 || i != logOverrideIndex + 1)).FirstOrDefault();
        var (setUp, readLog) = string.IsNullOrEmpty(workspaceFile) ? (null, "No workspace setup file given.") : ModelFile.DeserializeSetupFile(Path.GetFullPath(workspaceFile));
        if (setUp == null)
        {
            Console.Error.WriteLine(readLog);
            return 2;
        }

        LoggerFactory.SetLogOutputDirectory(logOverrideIndex >= 0 && logOverrideIndex + 1 < args.Length ? args[logOverrideIndex + 1] : Path.GetDirectoryName(Path.GetFullPath(workspaceFile)));
        Log.Info($"{string.Join(" ", args)}: {readLog}");

        bool licensed;
        string licenceMessage;
        try
        {
            (licensed, licenceMessage, _) = EntitlementCheck.CheckWindManagerLicenseAsync().GetAwaiter().GetResult();
        }
        catch (Exception exception)
        {
            // No licence configuration on this machine is a refused licence too.
            (licensed, licenceMessage) = (false, exception.Message);
        }

        if (!licensed)
        {
            Log.Error(licenceMessage);
            Console.Error.WriteLine(licenceMessage);
            return 3;
        }

        // Each selected load case's task chain comes from 145's TaskRepository on 123's tasks; 145 is not
        // in this build (its floating chains need 123's Wasim setup step, its Bladed chain the Bladed-to-SIN step).
        Console.Error.WriteLine("The load-case task chains (part 145) are not in this build.");
        return 4;
    }

    /// <summary>
    /// A switch starts with '/'; on systems whose paths start with '/' too, an existing file or folder
    /// is a path.
    /// </summary>
    private static bool IsSwitch(string argument) => argument.StartsWith('/') && !File.Exists(argument) && !Directory.Exists(argument);
}
