/*
 * Base for generators that check folder arguments and run a composed command. ExecuteCommandRunner
 * takes a license ticket, runs the command through a CommandRunner and turns a job failure into an
 * ApplicationException. IsValidInput checks the folders and reports a problem through the log
 * instead of throwing.
 */
using System.Threading;
using System.Threading.Tasks;
using MELVENIX.One.Workflow.CommandExecution;
using OBBEBEX.One.TaskExecution;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Logging;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    public abstract class CommandsGenerator
    {

        protected static async Task ExecuteCommandRunner(IExecutableCommand compositeCommand, ILogger logger)
        {
            TaskExecutionEvent? failedExecutionEvent;
            CancellationTokenSource cts;
            using var licenseChecker = new global::MELVENIX.Sesam.RecTool.Commons.Licensing.LicenseChecker();
            // The ticket is requested before any command runs. The checker is disposed when the
            // method returns, after the runner.
            licenseChecker.GetLicenceTicket(logger, "SCORE_PRECOMPUTE");
            using (var runner = new CommandRunner(1, new UnitResponseGeneratorLogger(logger)))
            {
                cts = new();
                var token = cts.Token;
                failedExecutionEvent = null;
                // Only faulted events of failed jobs count. The handler keeps the event for its
                // message, cancels the token to stop further work and logs the messages.
                runner.ExecutionEvent += e =>
                {
                    if (e.EventType != TaskExecutionEventType.TaskFaulted) return;
                    if (!e.JobHasFailed) return;
                    failedExecutionEvent = e;
                    cts.Cancel();
                    logger.LogError(e.Message);
                    if (e.ErrorInfo?.Exception != null) logger.LogError(e.ErrorInfo.Exception.Message);
                };

                await runner.ExecuteAsync("id", compositeCommand, null, token);
                // Only the handler cancels, so a cancelled token means a failure. The message of
                // the last recorded failed event is used, and it may be null.
                if (cts.Token.IsCancellationRequested)
                {
                    throw new ApplicationException(failedExecutionEvent?.Message);
                }
            }
        }

        /// <summary>
        /// Logs the first problem's message at error level and returns false instead of letting the
        /// exception escape.
        /// </summary>
        protected static bool IsValidInput(ILogger logger, params string[] folders)
        {
            try
            {
                ValidateInput(folders);
                return true;
            }
            catch (Exception e)
            {
                logger.Log(LogLevel.Error, "{message}", e.Message);
                return false;
            }
        }

        private static void ValidateInput(params string[] folders)
        {
            foreach (var folder in folders)
            {
                if (!Directory.Exists(folder))
                {
                    throw new ApplicationException("Directory: " + folder + " doesn't exist");
                }
            }

            // Distinct compares strings exactly, so "C:\a" and "C:\a\" count as different folders,
            // while two identical strings fail.
            if (folders.Distinct().Count() != folders.Length)
            {
                throw new System.ApplicationException("Directories must be distinct, not pointing to the same folder.");
            }
        }
    }
}
