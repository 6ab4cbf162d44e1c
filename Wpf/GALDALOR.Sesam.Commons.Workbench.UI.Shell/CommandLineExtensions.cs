/*
 * Parses the process command line into a CommandLineResult and keeps it in a static field for
 * ApplicationLifecycleExtensions to read. The raw text is split on unquoted spaces and quotes are
 * stripped. At most one argument without a '/' or '-' prefix is allowed, and it serves as the
 * workspace. Named switches are read through a CommandLine reader, while licence lists are
 * collected directly from the raw arguments. Workspace paths are split into folder and name,
 * command files are made absolute, and conflicting switches throw InvalidOperationException.
 * GetCommandLineArgumentUsage builds the help text shown for /help or /?.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.IO;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    internal static class CommandLineExtensions
    {
        /// <summary>
        /// Switch names are given without a prefix, so for example "new" matches /new; the reader
        /// decides how prefixes and values are matched.
        /// </summary>
        private const string NewWorkspaceArgument = "new";
        private const string OpenWorkspaceArgument = "old";
        private const string TemplateFilePathArgument = "template";
        private const string ShowHelpArgument = "help";
        private const string ShowHelpArgumentAlias = "?";
        private const string WorkspaceArgument = "workspace";
        private const string CommandInputFileArgument = "com";
        private const string ExitAfterRunningArgument = "exit";
        private const string DoNotLockArgument = "dontlock";
        /// <summary>
        /// Only the licence switches are matched here by raw string prefix, and only with '/', not
        /// '-'.
        /// </summary>
        private const string LicencesRunningArgument = "licenses";

        // British spelling alias for LicencesRunningArgument.
        private const string LicencesRunningArgumentAlias = "licences";

        private const string NewAndOldConflictErrorMessage = "/new and /old cannot be set together.";
        private const string TemplateWithOldWorkspaceErrorMessage = "/template is invalid when /old is set.";
        /// <summary>
        /// An argument whose first character is in this set is a named switch; anything else is
        /// standalone.
        /// </summary>
        private static readonly char[] Prefixes = new[] {'/', '-'};
        /// <summary>
        /// Written only by Parse and read by GetCommandLineResult; it stays null until a parse
        /// succeeds.
        /// </summary>
        private static CommandLineResult? commandLineResult;

        /// <summary>
        /// A parse failure is traced and swallowed, leaving any earlier result in place. On the
        /// first run this means startup sees a default result with no switches.
        /// </summary>
        internal static void ParseCommandLineArguments(this IContainerAdapter containerAdapter, ILocalizable localizableBootstrapper, string? commandLine = null)
        {
            try
            {
                // The working directory is captured now, so relative workspace and command file
                // arguments are resolved against the launch directory.
                Parse(Directory.GetCurrentDirectory(), commandLine ?? Environment.CommandLine);
            }
            catch (Exception exception)
            {
                localizableBootstrapper.TraceLocalizedLine(Bootstrapper.LocalizationKeys.StartupException,
                    exception.Message);
            }
        }

        internal static CommandLineResult GetCommandLineResult()
        {
            // Returns a fresh default result when nothing was parsed, so callers never receive
            // null.
            return commandLineResult ?? new();
        }

        internal static string GetCommandLineArgumentUsage()
        {
            var builder = new StringBuilder();
            var applicationName = ApplicationUtilities.GetApplicationName() + ".exe";

            builder.AppendLine("Usages:");
            // The usage text documents both licence spellings because IsLicenseArgument accepts
            // either.
            builder.AppendLine($"{applicationName} [[/workspace=]workspacename | workspacepath] [/template=templatefilepath] [/com=Jsfile] [/licences=licencestype or /licenses=licencestype] [switches]");
            builder.AppendLine();
            builder.AppendLine($"The first argument for {applicationName} is usually a workspace name or workspace path.");
            builder.AppendLine();
            builder.AppendLine("Command line builds:");
            builder.AppendLine($"{applicationName} [[/workspace=]workspacename | workspacepath] [/template=templatefilepath] [/com=Jsfile] [/licences=License1,License2 or /licenses=License1,License2] [/new|/old] [/exit] [/help]");
            builder.AppendLine();
            builder.AppendLine("Available command line switches:");
            builder.AppendFormat("{0, -40}{1}\n", "/exit", "Exit after running the command input file.");
            builder.AppendFormat("{0, -38}{1}\n", "/new", "Create new workspace.");
            builder.AppendFormat("{0, -40}{1}\n", "/old", "Open the existing workspace.");
            builder.AppendFormat("{0, -36}{1}\n", "/? or /help", "Shows the help dialog.");
            builder.AppendLine();
            builder.AppendLine("Observe that");
            builder.AppendLine($"  - command input files may include an absolute or relative path.");
            builder.AppendLine($"  - arguments may be entered in any order");
            builder.AppendLine($"  - if file paths include spaces, use \" \"");
            
            return builder.ToString();
        }

        internal static CommandLineResult Parse(string workingDirectory, string commandLine)
        {
            // Quoted spaces survive, so "C:\My Dir\ws" stays one argument.
            var splittedCommandLine = SplitCommandLine(commandLine);

            // Skip the first component which is the path to the application executable.
            var commandLineArguments = splittedCommandLine.Skip(1).ToArray();

            // Standalone means no '/' or '-' prefix, for example a bare workspace name or path.
            var standaloneArguments = commandLineArguments.Where(IsStandaloneArgument).ToArray();
            // Two bare values, for example "ws1 ws2", are ambiguous and throw with both listed.
            if (standaloneArguments.Length > 1)
            {
                throw new InvalidOperationException(
                    "More than one argument has no argument name. " + string.Join(",", standaloneArguments));
            }

            // Only prefixed arguments go to the reader; the standalone one is used only as a
            // workspace fallback.
            var reader = new CommandLine(commandLineArguments.Where(a => !IsStandaloneArgument(a)));

            // Help is evaluated first because it suppresses all other workspace parsing.
            var commandLineResult = new CommandLineResult()
            {
                ShowHelp = reader.GetValue(ShowHelpArgument, false) || reader.GetValue(ShowHelpArgumentAlias, false)
            };

            // Licences are parsed even when help is requested, so they are available in either
            // case.
            ParseLicenceArguments(commandLineArguments, commandLineResult);

            if (!commandLineResult.ShowHelp)
            {
                // An explicit /workspace= wins over a bare argument; both may be absent, giving a
                // null name.
                var workspaceArgument = reader.GetValue(WorkspaceArgument, (string?)null) ?? standaloneArguments.FirstOrDefault();
                var workspacePathAndName = GetWorkspaceFolderAndWorkspaceName(workingDirectory, workspaceArgument);
                commandLineResult.WorkspaceFolder = workspacePathAndName.Item1;
                commandLineResult.WorkspaceName = workspacePathAndName.Item2;
                commandLineResult.IsNewWorkspace = reader.GetValue(NewWorkspaceArgument, false);
                commandLineResult.IsOpenWorkspace = reader.GetValue(OpenWorkspaceArgument, false);
                // An empty default means "no command file", which GetAbsoluteCommandInputFile maps
                // to an empty string.
                commandLineResult.CommandInputFile =
                    GetAbsoluteCommandInputFile(workingDirectory,
                        reader.GetValue(CommandInputFileArgument, string.Empty));
                commandLineResult.ExitAfterRunning = reader.GetValue(ExitAfterRunningArgument, false);
                commandLineResult.DontLock = reader.GetValue(DoNotLockArgument, false);
                commandLineResult.TemplateName = reader.GetValue(TemplateFilePathArgument, string.Empty);
                // Runs last because it reads the workspace name, template and both flags together
                // and may change the flags.
                CheckArguments(commandLineResult);
            }

            // Stored only after validation, so a throwing parse never replaces an earlier result.
            CommandLineExtensions.commandLineResult = commandLineResult;
            return CommandLineExtensions.commandLineResult;
        }

        private static void ParseLicenceArguments(string[] arguments, CommandLineResult result)
        {
            // Several licence switches are merged; for example "/licences=A,B" and "/licenses=B"
            // give "A,B,B". The value is everything after the first '=', and blank values are
            // dropped.
            var licences = string.Join(",",
                arguments
                    .Where(IsLicenseArgument)
                    .Select(arg => arg.Substring(arg.IndexOf('=') + 1))
                    .Where(v => !string.IsNullOrWhiteSpace(v)));
            // Duplicates are removed with case-sensitive comparison, so the example yields A and
            // B.
            result.Licences = GetLicences(licences).Distinct().ToArray();
        }

        private static Tuple<string, string> GetWorkspaceFolderAndWorkspaceName(string workingDirectory,
            string? workspaceArgument)
        {
            string directory;
            string workspaceName;

            // Forward slashes are normalised first, so "C:/Work/Proj" is treated like
            // "C:\Work\Proj".
            var correctedWorkspaceArgument = workspaceArgument?.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            // Only an argument containing a separator is treated as a path; a plain name lives in
            // the working directory.
            if (!string.IsNullOrWhiteSpace(correctedWorkspaceArgument) && correctedWorkspaceArgument.Contains(Path.DirectorySeparatorChar))
            {
                // A trailing separator leaves no name to take, so "C:\Work\" throws.
                if (correctedWorkspaceArgument[correctedWorkspaceArgument.Length - 1] == Path.DirectorySeparatorChar)
                {
                    throw new InvalidOperationException("Path '" + workspaceArgument + "' is not supported.");
                }

                // Only rooted paths are accepted; "sub\Proj" throws instead of resolving against
                // the working directory.
                if (!Path.IsPathRooted(correctedWorkspaceArgument))
                {
                    throw new InvalidOperationException("Relative path '" + workspaceArgument + "' is not supported.");
                }

                // Splitting at the last separator turns "C:\Work\Proj" into folder "C:\Work" and
                // name "Proj".
                var index = correctedWorkspaceArgument.LastIndexOf(Path.DirectorySeparatorChar);
                directory = correctedWorkspaceArgument.Substring(0, index);
                workspaceName = correctedWorkspaceArgument.Substring(index + 1);
            }
            else
            {
                directory = workingDirectory;
                // The name is kept unchanged and may be null or blank when no workspace was given.
                workspaceName = workspaceArgument;
            }

            return new Tuple<string, string>(directory, workspaceName);
        }

        private static string[] GetLicences(string licences)
        {
            // A blank joined list yields an empty array rather than one empty entry; the split
            // also drops empty items such as the one in "A,,B".
            if (!string.IsNullOrWhiteSpace(licences))
            {
                return licences.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
            }

            return System.Array.Empty<string>();
        }

        private static string GetAbsoluteCommandInputFile(string workingDirectory, string commandInputFileArgument)
        {
            if (string.IsNullOrWhiteSpace(commandInputFileArgument))
            {
                return string.Empty;
            }

            if (Path.IsPathRooted(commandInputFileArgument))
            {
                // Rooted paths are still normalised, so "C:\jobs\..\run.js" becomes "C:\run.js".
                return Path.GetFullPath(commandInputFileArgument);
            }

            // A relative file is resolved against the launch directory, so "scripts\run.js" under
            // "D:\jobs" becomes "D:\jobs\scripts\run.js".
            return Path.GetFullPath(Path.Combine(workingDirectory, commandInputFileArgument));
        }

        private static void CheckArguments(CommandLineResult result)
        {
            // A workspace name given without /new or /old means open that existing workspace.
            if (!result.IsNewWorkspace && !result.IsOpenWorkspace && !string.IsNullOrWhiteSpace(result.WorkspaceName))
            {
                result.IsNewWorkspace = false;
                result.IsOpenWorkspace = true;
            }

            // Checked after the implicit /old above, so only an explicit /new together with /old
            // reaches this throw.
            if (result.IsNewWorkspace && result.IsOpenWorkspace)
            {
                throw new InvalidOperationException(NewAndOldConflictErrorMessage);
            }

            // A template only applies to new workspaces, so it is rejected for /old, whether /old
            // was given or implied by a bare name.
            if (result.IsOpenWorkspace && !string.IsNullOrEmpty(result.TemplateName))
            {
                throw new InvalidOperationException(TemplateWithOldWorkspaceErrorMessage);
            }
        }

        private static bool IsStandaloneArgument(string argument)
        {
            // An empty argument gives '\0', which counts as standalone, but the splitter never
            // produces empty entries.
            return !Prefixes.Contains(argument.FirstOrDefault());
        }

        private static bool IsLicenseArgument(string argument)
        {
            // Case-insensitive, so "/LICENCES=A" matches; a "-licences=" form does not.
            return argument.StartsWith("/" + LicencesRunningArgument + "=", StringComparison.OrdinalIgnoreCase) ||
                   argument.StartsWith("/" + LicencesRunningArgumentAlias + "=", StringComparison.OrdinalIgnoreCase);
        }

        private static string[] SplitCommandLine(string commandLine)
        {
            var commandLineBuilder = new StringBuilder(commandLine);
            bool isQuoteOpen = false;
            // Each quote toggles the state, so a doubled quote toggles twice and leaves it
            // unchanged.
            for (var index = 0; index < commandLineBuilder.Length; index++)
            {
                if (commandLineBuilder[index].Equals('"'))
                {
                    isQuoteOpen = !isQuoteOpen;
                }

                // Unquoted spaces become newlines to mark split points; quoted spaces stay in
                // place.
                if (commandLineBuilder[index].Equals(' ') && !isQuoteOpen)
                {
                    commandLineBuilder[index] = '\n';
                }
            }

            // Removing empty entries collapses runs of spaces, so "a   b" gives two arguments.
            var splittedCommandLine = commandLineBuilder.ToString().Split(new[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);
            for (var index = 0; index < splittedCommandLine.Length; index++)
            {
                // Quotes are stripped only after splitting, so they still protect spaces during
                // the split.
                splittedCommandLine[index] = ClearQuotes(splittedCommandLine[index]);
            }

            return splittedCommandLine;
        }

        private static string ClearQuotes(string stringWithQuotes)
        {
            // Strings without quotes are returned unchanged without copying into a builder.
            var indexOfQuote = stringWithQuotes.IndexOf('"');
            if (indexOfQuote == -1)
            {
                return stringWithQuotes;
            }

            var stringBuilder = new StringBuilder(stringWithQuotes);
            for (var index = indexOfQuote; index < stringBuilder.Length; index++)
            {
                if (stringBuilder[index].Equals('"'))
                {
                    // A doubled quote stands for one literal quote: for "a""b" the first quote is
                    // skipped and the second removed, giving a"b.
                    if (index != stringBuilder.Length - 1) // search for double quotes
                    {
                        if (stringBuilder[index + 1].Equals('"'))
                        {
                            index++; // skip double quote
                        }
                    }

                    // The post-decrement keeps index on the character that moved into the removed
                    // slot once the loop increments it.
                    stringBuilder.Remove(index--, 1);
                }
            }

            return stringBuilder.ToString();
        }
    }
}
