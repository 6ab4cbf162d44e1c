using System;
using System.Diagnostics;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
	/// <summary>
	/// Configuration for starting external processes via ProcessService.
	/// </summary>
	public class ProcessConfig : IProcessConfig
	{
		/// <summary>
		/// Full path to the executable to start.
		/// Use ApplicationUtilities.GetBasePath() and Path.Combine() for .NET executables.
		/// </summary>
		/// <example>
		/// <code>
		/// var processBasePath = ApplicationUtilities.GetBasePath();
		/// config.ExecutablePath = Path.Combine(processBasePath, "MyTool.exe");
		/// </code>
		/// </example>
		public string ExecutablePath { get; set; }

		/// <summary>
		/// Working directory for the process. Optional.
		/// Defaults to the executable's directory if not specified.
		/// </summary>
		/// <example>
		/// <code>
		/// config.WorkingDirectory = @"C:\SESAM\Model";
		/// </code>
		/// </example>
		public string WorkingDirectory { get; set; }

		/// <summary>
		/// Command line arguments passed to the executable.
		/// </summary>
		/// <example>
		/// <code>
		/// config.Arguments = ["file1.txt", "file2.txt", "/verbose"];
		/// </code>
		/// </example>
		public string[] Arguments { get; set; }

		/// <summary>
		/// Whether to wait for the process to complete before returning.
		/// </summary>
		/// <remarks>
		/// <see langword="true"/> uses blocking behavior; <see langword="false"/> starts and returns immediately.
		/// Use when process execution is expected to take more than a few seconds and/or blocking may lead to a poor UX.
		/// </remarks>
		public bool RunSynchronously { get; set; }

		/// <summary>
		/// Window style for the process.
		/// Controls window visibility and state (hidden, minimized, maximized, normal).
		/// </summary>
		/// <example>
		/// <code>
		/// config.WindowStyle = ProcessWindowStyle.Hidden;
		/// // Or let user see the process:
		/// config.WindowStyle = ProcessWindowStyle.Normal;
		/// </code>
		/// </example>
		public ProcessWindowStyle WindowStyle { get; set; }

		/// <summary>
		/// Whether to use the operating system shell to start the process.
		/// </summary>
		/// <remarks>
		/// Use <see langword="true"/> to open files/URLs with associated applications (like double-clicking a file).
		/// Use <see langword="false"/> when starting a direct executable (CreateNoWindow not compatible with <see langword="true"/>).
		/// Default: <see langword="false"/>.
		/// </remarks>
		public bool UseShellExecute { get; set; }

		/// <summary>
		/// This should be set to <see langword="true"/> always with the process is invoked with no UI.
		/// </summary>
		/// <remarks>
		/// The provided <see cref="WindowStyle"/> is not applied when this is set to <see langword="true"/>.
		/// </remarks>
		public bool CreateNoWindow { get; set; }

		/// <summary>
		/// Mark process as critical for application shutdown.
		/// When <c>true</c>, process must exit before app can fully close.
		/// Must exit flag for a long-running process that should be closed before exiting Workbench.
		/// </summary>
		/// <remarks>
		/// Use <c>true</c> for essential background services (like scripting engines).
		/// Use <c>false</c> for optional helper processes that can be terminated at any time.
		/// </remarks>
		public bool MustExitBeforeAppCloses { get; set; }

		/// <summary>
		/// Optional: Action to invoke when the process exits.
		/// </summary>
		public Action<IProcessExitEventArgs> OnProcessExit { get; set; }
	}
}
