/*
 * Starts a scripted-mode HydroD host, leases licenses and exposes workspace create, open and
 * lookup operations that delegate to the resolved workspace service. The constructor builds and
 * runs the bootstrapper container first, then installs tracing, then leases licenses, and only
 * after that resolves the workspace service. Dispose optionally saves, then calls Exit, which
 * releases the licenses and undoes the trace and console redirection. The trace listener and
 * console writers are static, so they are shared by every session in the process: the first
 * enabled session installs them, and the first later Exit that finds them installed removes them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using GALDALOR.Commons.ModelCore;
using OBBEBEX.Sigma.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.Core;
using GALDALOR.Sesam.Commons.Licensing;
using GALDALOR.Sesam.Commons.Workbench.UI.Shell;
using GALDALOR.Sesam.WorkspaceAdapters;

namespace HydroD.SessionHost
{
    /// <summary>
    /// Hosts a workspace session in scripted mode.
    /// </summary>
    public class WorkspaceSession : IDisposable
    {
        private readonly HydroDSessionHostBootstrapper bootstrapper;
        private readonly IContainerAdapter containerAdapter;
        private readonly IWorkspaceService workspaceService;
        private readonly bool saveOnExit;
        private readonly string workspaceFileExtension;
        private static PythonTraceListener pythonTraceListener;
        public static bool IsPythonTraceListenerEnabled { get; set; } = true;
        private static TextWriter consoleTraceWriter;
        private static TextWriter originalConsoleOut;
        private static TextWriter originalConsoleError;

        public WorkspaceSession(bool saveWorkspaceOnExit = false, string[] licenseKeys = null)
        {
            // Capture original console streams before any bootstrapping/license manager tweaks.
            var initialConsoleOut = Console.Out;
            var initialConsoleError = Console.Error;
            workspaceFileExtension = ".hydx";

            // Initialize license checker
            if (License.Checker == null)
            {
                License.Checker = new LicenseChecker();
            }

            // Assigned before AddServices because that lambda reads the field, so it must already
            // hold the caller's value.
            saveOnExit = saveWorkspaceOnExit;
            bootstrapper = new HydroDSessionHostBootstrapper();
            bootstrapper.AddServices(container => container.AddScriptedModeServices(saveOnExit));
            bootstrapper.ConfigureServices(container => container.RegisterWorkspaceServiceAdapters()
                    .ConfigureSerialization()
                    .RegisterConceptTypes(typeof(PlotsFolder).Assembly));
            containerAdapter = bootstrapper.Run();

            // Restore original console streams that may have been replaced during bootstrapping/license tweaks.
            Console.SetOut(initialConsoleOut);
            Console.SetError(initialConsoleError);

            // A second session finds the listener already set and reuses the first session's
            // listener and redirection instead of stacking another.
            if (IsPythonTraceListenerEnabled && pythonTraceListener == null)
            {
                pythonTraceListener = new PythonTraceListener();
                Trace.Listeners.Add(pythonTraceListener);

                // Redirect Console.WriteLine to Trace as well
                originalConsoleOut = Console.Out;
                originalConsoleError = Console.Error;
                consoleTraceWriter = new ConsoleTraceWriter(Encoding.UTF8);
                Console.SetOut(consoleTraceWriter);
                Console.SetError(consoleTraceWriter);
            }

            // Lease licenses after container is initialized and license checker is configured
            if (!this.bootstrapper.LeaseSelectedLicences(licenseKeys))
            {
                // A throwing constructor leaves the caller no instance to Dispose, so licenses and
                // redirection are released here before the exception.
                Exit();
                throw new InvalidOperationException("Failed to acquire required licenses. The workspace session cannot be initialized.");
            }

            //IOC services
            workspaceService = containerAdapter.Resolve<IWorkspaceService>();
            bootstrapper.TraceStartupInfo();
        }

        /// <summary>
        /// Yields null when no workspace is open or the current one is not a WorkspaceBase.
        /// </summary>
        public WorkspaceBase Workspace => workspaceService.GetCurrentWorkspace() as WorkspaceBase;

        public void Dispose()
        {
            // The save happens before Exit releases the licenses.
            if (saveOnExit)
            {
                workspaceService.Save();
            }
            Exit();
        }

        public Workspace CreateWorkspace(string directory, string workspaceName, string template = null)
        {
            // The session's fixed extension is applied, and the new workspace is read back from
            // the service; the result is null if it is not a Workspace.
            workspaceService.Create(typeof(Workspace), directory, workspaceName, workspaceName, template, workspaceExtension: workspaceFileExtension);
            return workspaceService.GetCurrentWorkspace() as Workspace;
        }

        public Workspace OpenWorkspace(string workspacePath)
        {
            workspaceService.Open(workspacePath);
            //Wait for all component model updated to avoid opening workspace multiple times
            containerAdapter.Resolve<IChangeNotificationService>().WaitOnUpdate();
            return workspaceService.GetCurrentWorkspace() as Workspace;
        }

        public T FindConcept<T>(string conceptPath) where T : Concept
        {
            // Unlike the Workspace property, this hard cast throws if the current workspace is not
            // a WorkspaceBase, and Find is called on null if none is open.
            return ((WorkspaceBase)workspaceService.GetCurrentWorkspace()).Find<T>(conceptPath);
        }

        /// <summary>
        /// Required to release the license.
        /// </summary>
        private void  Exit()
        {
            // Release all leased licenses
            bootstrapper.Exit();

            // Reads the current static flag, not whether this instance installed anything.
            if (!IsPythonTraceListenerEnabled)
            {
                // Skip trace writer cleanup when the trace listener was disabled.
                return;
            }

            if (pythonTraceListener == null)
            {
                return;
            }
            Trace.Listeners.Remove(pythonTraceListener);
            pythonTraceListener = null;

            // A null writer means the console was never redirected, so there is nothing to
            // restore.
            if (consoleTraceWriter == null)
            {
                return;
            }

            // The writer is disposed only after the console has been pointed back to the original
            // streams, so no later write goes to a disposed writer.
            if (originalConsoleOut != null)
            {
                Console.SetOut(originalConsoleOut);
                if (originalConsoleError != null)
                {
                    Console.SetError(originalConsoleError);
                }
                consoleTraceWriter.Dispose();
                consoleTraceWriter = null;
            }

            // Cleared so that the next session that installs tracing captures the console streams
            // that are current at that time.
            originalConsoleOut = null;
            originalConsoleError = null;
        }
    }
}
