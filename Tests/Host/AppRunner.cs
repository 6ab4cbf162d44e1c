/*
 * Locates an app's built assembly relative to the test output folder and runs it through the
 * dotnet host with given arguments, environment and working folder, returning the exit code and
 * stdout followed by stderr.
 */
namespace Tests.Host;

/// <summary>Runs one of the Apps/ programs, as built beside the tests, and captures its output.</summary>
internal static class AppRunner
{
    public static string AppPath(string project, string dll)
    {
        var testBin = new DirectoryInfo(AppContext.BaseDirectory); // Tests/bin/<Configuration>/<tfm>/
        // Four parents up from Tests/bin/<Configuration>/<tfm> is the repository root; the app
        // path then reuses the same configuration and tfm folder names.
        var root = testBin.Parent!.Parent!.Parent!.Parent!.FullName;
        return Path.Combine(root, "Apps", project, "bin", testBin.Parent.Name, testBin.Name, dll);
    }

    public static (int ExitCode, string Output) Run(string project, string dll, string workDir,
        IDictionary<string, string> environment, params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = workDir, RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(AppPath(project, dll));
        foreach (var arg in args) start.ArgumentList.Add(arg);
        foreach (var pair in environment) start.Environment[pair.Key] = pair.Value;
        using var process = Process.Start(start)!;
        // Both streams are read asynchronously before waiting, so a child that fills a pipe buffer
        // cannot block on write while the parent waits for its exit.
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEndAsync();
        if (!process.WaitForExit(60000)) { process.Kill(true); throw new TimeoutException(dll); }
        return (process.ExitCode, output.Result + error.Result);
    }
}
