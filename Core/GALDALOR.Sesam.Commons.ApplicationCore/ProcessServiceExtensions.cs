using System;
using System.Diagnostics;
using System.IO;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
	/// <summary>
	/// Convenience extension methods for starting processes with IProcessService.
	/// </summary>
	public static class ProcessServiceExtensions
	{
		/// <summary>
		/// Start a process with simple parameters (convenience overload).
		/// </summary>
		public static void Start(
			this IProcessService processService,
			string fileName,
			string arguments = null,
			bool useShellExecute = false)
		{
			// A null service makes this a no-op instead of throwing.
			processService?.Start(new ProcessStartInfo(fileName, arguments)
			{
				UseShellExecute = useShellExecute
			});
		}

		/// <summary>
		/// Open URL in default browser.
		/// </summary>
		public static void OpenBrowser(this IProcessService processService, string url)
		{
			Start(processService, url, null, useShellExecute: true);
		}

		/// <summary>
		/// Open folder in Windows Explorer.
		/// </summary>
		public static void ExploreFolder(this IProcessService processService, string path)
		{
			Start(processService, path, null, useShellExecute: true);
		}

		/// <summary>
		/// Open folder and select a file in Windows Explorer.
		/// </summary>
		public static void ExploreFile(this IProcessService processService, string path)
		{
			string winPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

			if (string.IsNullOrEmpty(winPath))
				throw new InvalidOperationException("Unable to determine Windows folder path. Cannot launch explorer.exe");

			string explorerPath = Path.Combine(winPath, "explorer.exe");

			if (!File.Exists(explorerPath))
				throw new FileNotFoundException($"Explorer executable not found at expected location: {explorerPath}");

			// Quotes are removed from the path so that it cannot end the quoted /select argument
			// early.
			Start(processService, explorerPath, $"/e, /select,\"{path?.Replace("\"", string.Empty)}\"");
		}

		/// <summary>
		/// Open command prompt in specified directory.
		/// </summary>
		public static void OpenCommandShell(this IProcessService processService, string path)
		{
			// Unlike the other helpers, this throws NullReferenceException when the service is
			// null.
			processService.Start(new ProcessStartInfo("cmd.exe")
			{
				WorkingDirectory = path
			});
		}
	}
}
