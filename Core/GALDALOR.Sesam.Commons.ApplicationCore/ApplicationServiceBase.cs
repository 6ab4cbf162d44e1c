/*
 * Coordinates application shutdown. CanExit publishes a cancellable exiting message so that
 * subscribers can veto the exit. Exit sets a one-way flag, flushes the undo journal, runs the
 * subclass's ExitCore and then announces the exit code. RequestExit chains the two steps, and
 * Restart launches a new process for the entry assembly's executable before exiting with code 0.
 * Once the flag is set, CanExit returns true and further Exit calls do nothing.
 */
using System.Reflection;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    public class ApplicationExitedMessage
    {
        /// <summary>
        ///     The exit code.
        /// </summary>
        public int ExitCode { get; set; }
    }

    public class ApplicationExitingMessage
    {
        /// <summary>
        ///     <c>true</c> if the exit procedure was cancelled; otherwise <c>false</c>.
        /// </summary>
        public bool Cancel { get; set; }
    }

    public abstract class ApplicationServiceBase : IApplicationService
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IProcessService processService;
        private readonly IUndoRedoService undoRedoService;
        /// <summary>
        /// Set by Exit and never cleared, so any later Exit call returns at once.
        /// </summary>
        private bool isExiting;

        protected ApplicationServiceBase(IEventAggregator eventAggregator, IProcessService processService, IUndoRedoService undoRedoService)
        {
            this.eventAggregator = eventAggregator;
            this.processService = processService;
            this.undoRedoService = undoRedoService;
        }

        public bool IsExiting()
        {
            return isExiting;
        }

        public bool CanExit()
        {
            if (isExiting)
            {
                return true;
            }

            ApplicationExitingMessage exitingMessage = new ApplicationExitingMessage();
            eventAggregator.Publish(exitingMessage);
            // A subscriber that sets Cancel while the message is being published vetoes the exit.
            if (exitingMessage.Cancel)
            {
                return false;
            }

            return true;
        }

        public void Exit(int exitCode)
        {
            if (isExiting)
            {
                return;
            }

            // Set before ExitCore runs, so CanExit and Exit called during shutdown see the exit as
            // already under way.
            isExiting = true;

            undoRedoService?.AppendJournalInUndoTransactionScope();

            ExitCore(exitCode);
            eventAggregator.Publish(new ApplicationExitedMessage { ExitCode = exitCode });
        }

        public bool RequestExit(int exitCode)
        {
            bool canExit = CanExit();
            if (canExit)
            {
                Exit(exitCode);
            }

            return canExit;
        }

        public void Restart(string args)
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetAssembly(GetType());
            string exePath = assembly.Location;

            // Replaces the last four characters with .exe, so Tool.dll becomes Tool.exe.
            exePath = exePath.Substring(0, exePath.Length - ".dll".Length) + ".exe";

            var processStartInfo = new System.Diagnostics.ProcessStartInfo(exePath, args);
            processService.Start(processStartInfo);

            // The new process is started before this instance runs its own exit sequence.
            Exit(0);
        }

        protected abstract void ExitCore(int exitCode);
    }
}
