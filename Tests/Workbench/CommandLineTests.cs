/*
 * These tests cover the shell's CommandLine reader and CommandLineResult's batch-mode rule. Each
 * test builds a reader from an argument array, then reads a value by key, either through the
 * indexer or through a typed GetValue that takes a default. A switch can carry its value after '='
 * or ':', or in the next argument, and a switch with no value reads as true.
 */
using GALDALOR.Sesam.Commons.Workbench.UI.Shell;
using OBBEBEX.Sigma.IO;

namespace Tests.Workbench
{
    // The workbench start reads its switches through 030's CommandLine (the shell's CommandLineExtensions hands it
    // every argument that starts with '/' or '-').
    public class CommandLineTests
    {
        [Fact]
        public void StartSwitchesAndValuesAreRead()
        {
            // The template value contains a colon of its own, but only the first separator splits
            // key from value, and the surrounding quotes are dropped.
            var reader = new CommandLine(new[] { "/workspace=Pipe", "/new", "/template:\"C:\\My templates\\a.tpl\"", "/exit", "-dontlock" });

            Assert.Equal("Pipe", reader.GetValue("workspace", (string)null));
            Assert.True(reader.GetValue("new", false));
            // A key that was never given returns the supplied default rather than failing.
            Assert.False(reader.GetValue("old", false));
            Assert.Equal("C:\\My templates\\a.tpl", reader.GetValue("template", string.Empty));
            Assert.True(reader.GetValue("exit", false));
            Assert.True(reader.GetValue("dontlock", false));
        }

        [Fact]
        public void KeyFollowedByValueTakesItAndRepeatedKeyKeepsFirst()
        {
            // Here "first" is the value of "--out" because it follows the key, so the later
            // "/out=second" is ignored. "/b:c:d" splits at its first colon only, which gives
            // "c:d".
            var reader = new CommandLine(new[] { "--out", "first", "/out=second", "-n:3", "/b:c:d" });

            Assert.Equal("first", reader["out"]);
            Assert.Equal(3, reader.GetValue("n", 0));
            Assert.Equal("c:d", reader["b"]);
            Assert.Throws<KeyNotFoundException>(() => reader["missing"]);
        }

        [Fact]
        public void SeparateValueKeepsItsColonEqualsSignOrLeadingDash()
        {
            // A value in its own argument is taken whole, even with ':', '=' or a leading '-'.
            // That is why "-5" becomes the value of /x and not a switch, and why there are 4
            // parameters: template, url, x and exit.
            var reader = new CommandLine(new[] { "/template", "C:\\a.tpl", "/url", "http://host/a=b", "/x", "-5", "/exit" });

            Assert.Equal("C:\\a.tpl", reader["template"]);
            Assert.Equal("http://host/a=b", reader["url"]);
            Assert.Equal(-5, reader.GetValue("x", 0));
            Assert.True(reader.GetValue("exit", false));
            Assert.Equal(4, reader.Parameters.Count);
        }

        [Fact]
        public void TypedReadsRefuseTextTheyCannotRead()
        {
            // The typed reads behave differently on bad text. "yes" is not a bool, so it throws.
            // The enum parse ignores case. An enum name it cannot parse falls back to the default.
            // A decimal default is refused with ArgumentException.
            var reader = new CommandLine(new[] { "/exit=yes", "/mode=WEDNESDAY", "/day=never", "/x=1.5" });

            Assert.Throws<FormatException>(() => reader.GetValue("exit", false));
            Assert.Equal(DayOfWeek.Wednesday, reader.GetValue("mode", DayOfWeek.Monday));
            Assert.Equal(DayOfWeek.Monday, reader.GetValue("day", DayOfWeek.Monday));
            Assert.Equal(1.5, reader.GetValue("x", 0.0));
            Assert.Throws<ArgumentException>(() => reader.GetValue("x", 1m));
        }

        [Fact]
        public void BatchModeNeedsWorkOrHelpAndNotABlankInputFile()
        {
            // A whitespace-only input file counts as no file at all, so on its own it does not
            // select batch mode.
            Assert.False(new CommandLineResult { CommandInputFile = "  " }.RunsInBatchMode());
            Assert.True(new CommandLineResult { CommandInputFile = "run.js" }.RunsInBatchMode());
            Assert.True(new CommandLineResult { ShowHelp = true }.RunsInBatchMode());
            Assert.True(new CommandLineResult { IsOpenWorkspace = true }.RunsInBatchMode());
        }
    }
}
