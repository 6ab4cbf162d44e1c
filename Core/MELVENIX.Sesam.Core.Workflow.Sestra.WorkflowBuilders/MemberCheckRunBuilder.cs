/*
 * Builds the single network node for one member check run. The node's gRPC input bundles the
 * selected code of practice, the defined beam split, the opened file and the data file path. The
 * service host and gRPC client are created once per builder and reused by every run it builds.
 * Unless they are injected, both target the same local endpoint, and the host uses a code check
 * tool found through an environment variable or beside the application. Disposing the builder
 * disposes both, including injected ones.
 */
using System.IO;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Utilities.CodeCheckGrpcAPI;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;

public class MemberCheckRunBuilder(string workingDirectory, string codeCheckDataFilePath = "", ICodeCheckServiceHost? serviceHost = null, IGrpcBeamCodeCheckClient? grpcClient = null) : RunTypeBuilderBase, IDisposable
{
    private readonly string workingDirectory = workingDirectory;
    private readonly string codeCheckDataFilePath = codeCheckDataFilePath ?? string.Empty;
    /// <summary>
    /// This initializer runs during construction, so a missing tool makes the constructor throw
    /// FileNotFoundException.
    /// </summary>
    private readonly ICodeCheckServiceHost sharedServiceHost =
        serviceHost ?? new CodeCheckServiceHost(ResolveCodeCheckToolPath(), "http://localhost:5000");
    private readonly IGrpcBeamCodeCheckClient sharedGrpcClient =
        (grpcClient ?? new GrpcBeamCodeCheckClient("http://localhost:5000"));
    private bool disposed;

    public BeamSplitDirective? BeamSplitDirective { get; set; }

    public MELVENIX.Sesam.Core.FatigueAnalysis.Directives.File.OpenFile? OpenFile { get; set; }

    public bool BeamSplitDirectiveIsDefined { get; set; }

    public CodeOfPracticeDirective? CodeOfPracticeDirective { get; set; }

    public bool CodeOfPracticeDirectiveIsSelected { get; set; }

    public MemberCheckRunDirective? MemberCheck { get; set; }

    protected override IEnumerable<IAnalysisNetworkNode> BuildCore()
    {
        // The number is read before it is incremented, so the first run gets 0, the second gets 1,
        // and so on.
        var memberCheckRunNumber = NumberOfRuns;
        IncrementRunCount();

        // A directive is passed only when its flag is set; otherwise the input receives null, even
        // if a directive object is stored.
        var currentCodeOfPracticeDirective = CodeOfPracticeDirectiveIsSelected
            ? CodeOfPracticeDirective
            : null;
        var currentBeamSplitDirective = BeamSplitDirectiveIsDefined
            ? BeamSplitDirective
            : null;

        var grpcMemberCheckInput = new MemberCheckGrpcInput(
            currentCodeOfPracticeDirective,
            currentBeamSplitDirective,
            OpenFile,
            codeCheckDataFilePath
        );

        yield return new MemberCheckGrpcNode(
            workingDirectory,
            MemberCheck!,
            grpcMemberCheckInput,
            sharedServiceHost,
            sharedGrpcClient,
            memberCheckRunNumber
        );
    }

    public void Dispose()
    {     
        if (disposed)
        {
            return;
        }
        disposed = true;
        sharedServiceHost?.Dispose();
        // The client is disposed only if its runtime type implements IDisposable.
        if (sharedGrpcClient is IDisposable disposableClient)
        {
            disposableClient.Dispose();
        }
        GC.SuppressFinalize(this);
    }

    private static string ResolveCodeCheckToolPath()
    {
        var environmentPath = TryResolveCodeCheckToolPathFromEnvironment();
        if (!string.IsNullOrEmpty(environmentPath))
        {
            return environmentPath;
        }

        return ResolveCodeCheckToolPathFromKnownLocations();
    }

    private static string? TryResolveCodeCheckToolPathFromEnvironment()
    {
        // An unset or whitespace-only variable falls back to the known locations. A variable that
        // is set but names a missing file throws instead of falling back.
        var environmentPath = Environment.GetEnvironmentVariable("SESAM_CODECHECKTOOL_PATH");
        if (string.IsNullOrWhiteSpace(environmentPath))
        {
            return null;
        }

        // A relative value is resolved against the current working directory.
        var toolPath = Path.GetFullPath(environmentPath);
        if (File.Exists(toolPath))
        {
            return toolPath;
        }

        throw new FileNotFoundException($"Environment variable SESAM_CODECHECKTOOL_PATH points to a missing file: {toolPath}");
    }

    private static string ResolveCodeCheckToolPathFromKnownLocations()
    {
        foreach (var candidatePath in GetCodeCheckToolPathCandidates())
        {
            if (File.Exists(candidatePath))
            {
                return candidatePath;
            }
        }

        throw new FileNotFoundException(
            "CodeCheckTool.exe was not found in deterministic runtime locations. Ensure the build copies the tool to output, or set SESAM_CODECHECKTOOL_PATH.");
    }

    /// <summary>
    /// Candidates are checked in this order, and the first existing file wins: the tools subfolder,
    /// then the CodeCheckTool folder, then the application base directory.
    /// </summary>
    private static IEnumerable<string> GetCodeCheckToolPathCandidates()
    {
        yield return Path.Combine(AppContext.BaseDirectory, "CodeCheckTool", "tools", "CodeCheckTool.exe");
        yield return Path.Combine(AppContext.BaseDirectory, "CodeCheckTool", "CodeCheckTool.exe");
        yield return Path.Combine(AppContext.BaseDirectory, "CodeCheckTool.exe");
    }
}
