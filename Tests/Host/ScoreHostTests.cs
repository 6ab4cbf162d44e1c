/*
 * Runs the score app twice in a fresh temp folder: once with --help, expecting usage text that
 * lists a composed verb, and once with an unknown verb, expecting exit code -100 and the error in
 * the SCORE.MLG log written there.
 */
namespace Tests.Host;

public class ScoreHostTests
{
    [Fact]
    public void HelpListsTheComposedVerbsAndAnUnknownVerbEndsWithMinus100AndItsLog()
    {
        var folder = Directory.CreateTempSubdirectory("score-").FullName;
        var none = new Dictionary<string, string>();

        var (helpCode, help) = AppRunner.Run("score", "score.dll", folder, none, "--help");
        Assert.Equal(0, helpCode);
        Assert.Contains("Usage: score", help);
        Assert.Contains("accumulation", help); // 026's verb, composed from MELVENIX.Sesam.Core

        var (exitCode, _) = AppRunner.Run("score", "score.dll", folder, none, "no-such-verb");
        // Unix reports exit codes as 0 to 255, so -100 arrives as 156; casting to sbyte maps 156
        // back to -100 and leaves a Windows -100 unchanged.
        Assert.Equal(-100, (sbyte)exitCode);
        var log = File.ReadAllText(Path.Combine(folder, "SCORE.MLG"));
        Assert.Contains("Unrecognized command or argument 'no-such-verb'", log);
        Assert.Contains("Sesam Core execution ended with exit code -100", log);
    }
}
