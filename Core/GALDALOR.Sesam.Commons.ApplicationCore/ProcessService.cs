using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
	[SupportedOSPlatform("windows")]
	public class ProcessService : IProcessService
	{
		/// <summary>
		/// Keyed by OS process id. An id reused by the OS after an exit overwrites the entry.
		/// </summary>
		private readonly Dictionary<int, ManagedProcess> processes = new Dictionary<int, ManagedProcess>();
		private readonly object accessLock = new object();

		private class ManagedProcess
		{
			public System.Diagnostics.Process Process { get; set; }
			public ProcessConfig Config { get; set; }
		}

		public IProcess Start(ProcessStartInfo startInfo)
		{
			if (startInfo == null)
				throw new ArgumentNullException(nameof(startInfo));

			// Processes started here are never registered, so the running-count and termination
			// methods ignore them.
			return new Process(System.Diagnostics.Process.Start(startInfo));
		}

		/// <summary>
		/// Starts an external process with the specified configuration.
		/// </summary>
		/// <param name="config">Process configuration including executable path, arguments, and behavior</param>
		/// <returns>IProcess wrapper for managing and monitoring the started process</returns>
		/// <exception cref="ArgumentNullException">Thrown when config is null</exception>
		/// <exception cref="ArgumentException">Thrown when configuration is invalid</exception>
		/// <exception cref="InvalidOperationException">Thrown when process fails to start</exception>
		public IProcess StartProcess(ProcessConfig config)
		{
			if (config == null)
				throw new ArgumentNullException(nameof(config));

			if (!ValidateConfig(config))
				throw new ArgumentException("Invalid process configuration", nameof(config));

			var psi = CreateProcessStartInfo(config);
			return LaunchProcess(psi, config);
		}

		/// <summary>
		/// Gets the number of processes currently running under process service management.
		/// </summary>
		/// <returns>The count of active processes</returns>
		public int GetRunningProcessCount()
		{
			CleanupDeadProcesses();
			lock (accessLock)
			{
				return processes.Count;
			}
		}

		/// <summary>
		/// Checks if any processes are currently running.
		/// </summary>
		/// <returns>True if at least one process is running, false otherwise</returns>
		public bool HasRunningProcesses()
		{
			return GetRunningProcessCount() > 0;
		}

		/// <summary>
		/// Checks if any processes with the specified executable name are running.
		/// </summary>
		/// <param name="processName">The executable name to search for (e.g., "notepad", "chrome")</param>
		/// <returns>True if a process with the specified name is running, false otherwise</returns>
		public bool HasRunningProcesses(string processName)
		{
			if (string.IsNullOrWhiteSpace(processName))
				return false;

			CleanupDeadProcesses();
			lock (accessLock)
			{
				// Reading ProcessName of an exited process throws, so the HasExited check must run
				// first.
				return processes.Values.Any(mp => !mp.Process.HasExited && mp.Process.ProcessName.Equals(processName, StringComparison.OrdinalIgnoreCase));
			}
		}

		/// <summary>
		/// Checks if any processes that are configured asMandatory (has MustExitBeforeAppCloses set to true) are running.
		/// </summary>
		/// <returns>True if at least one mandatory process is running, false otherwise</returns>
		public bool HasMandatoryProcessesRunning()
		{
			CleanupDeadProcesses();
			lock (accessLock)
			{
				return processes.Values.Any(mp => !mp.Process.HasExited && mp.Config.MustExitBeforeAppCloses);
			}
		}

		/// <summary>
		/// Gets the executable names of all currently running processes.
		/// </summary>
		/// <param name="onlyMandatoryProcesses">If true, returns only executable names of processes configured asMandatory; otherwise all running processes</param>
		/// <returns>A collection of running process executable names (file name without extension, e.g., "notepad", "python")</returns>
		public IEnumerable<string> GetRunningExecutableNames(bool onlyMandatoryProcesses = false)
		{
			CleanupDeadProcesses();
			lock (accessLock)
			{
				// The list is built inside the lock so that callers never enumerate the dictionary
				// while another thread changes it.
				return [.. processes.Values
					.Where(mp => !mp.Process.HasExited && (!onlyMandatoryProcesses || mp.Config.MustExitBeforeAppCloses))
					.Select(mp => Path.GetFileNameWithoutExtension(mp.Config.ExecutablePath))
					.Distinct(StringComparer.OrdinalIgnoreCase)];
			}
		}

		/// <summary>
		/// Terminates a running process.
		/// </summary>
		/// <param name="processId">Process ID to terminate</param>
		/// <returns>True if termination successful, False if process not found or already exited</returns>
		public bool TerminateProcess(int processId)
		{
			lock (accessLock)
			{
				if (!processes.TryGetValue(processId, out var mp))
					return false;

				try
				{
					// An entry is removed whether or not Kill succeeds; true is returned only when
					// Kill was called on a live process.
					if (!mp.Process.HasExited)
					{
						mp.Process.Kill();
						return true;
					}
				}
				catch
				{
					// Process may have terminated between check and kill
				}
				finally
				{
					UnregisterProcess(processId);
				}

				return false;
			}
		}

		/// <summary>
		/// Terminates all running processes managed by this service.
		/// </summary>
		public void TerminateAllProcesses()
		{
			int[] processIds;

			lock (accessLock)
			{
				// The ids are copied so TerminateProcess can remove entries without changing the
				// collection while it is enumerated.
				processIds = [.. processes.Keys];
			}

			foreach (var processId in processIds)
			{
				TerminateProcess(processId);
			}
		}

		private bool ValidateConfig(ProcessConfig config)
		{
			if (string.IsNullOrWhiteSpace(config.ExecutablePath))
				return false;

			if (!File.Exists(config.ExecutablePath))
				return false;

			// A blank working directory is valid here, but only null falls back to the executable
			// directory below; whitespace is passed through unchanged.
			if (!string.IsNullOrWhiteSpace(config.WorkingDirectory) &&
				!Directory.Exists(config.WorkingDirectory))
				return false;

			return true;
		}

		private ProcessStartInfo CreateProcessStartInfo(ProcessConfig config)
		{
			var psi = new ProcessStartInfo
			{
				FileName = config.ExecutablePath,
				WorkingDirectory = config.WorkingDirectory
					?? Path.GetDirectoryName(config.ExecutablePath)
					?? Environment.CurrentDirectory,
				WindowStyle = config.WindowStyle,
				UseShellExecute = config.UseShellExecute,
				CreateNoWindow = config.CreateNoWindow
			};

			if (config.Arguments != null && config.Arguments.Length > 0)
			{
				// Each argument is added separately and quoted as needed, so an argument that
				// contains spaces stays whole.
				foreach (var argument in config.Arguments)
				{
					psi.ArgumentList.Add(argument);
				}
			}

			return psi;
		}

		private IProcess LaunchProcess(ProcessStartInfo psi, ProcessConfig config)
		{
			try
			{
				var process = System.Diagnostics.Process.Start(psi);
				if (process == null)
				{
					throw new InvalidOperationException("Failed to start process");
				}

				RegisterProcess(process, config);

				if (config.RunSynchronously)
				{
					process.WaitForExit();
					var wrapper = new Process(process);
					// The Exited handler may also fire; removal is idempotent, so the second
					// removal does nothing.
					UnregisterProcess(process.Id);
					return wrapper;
				}

				return new Process(process);
			}
			catch (Exception ex)
			{
				// Every failure, including a null result from Start, reaches the caller as
				// InvalidOperationException.
				throw new InvalidOperationException($"Failed to launch process: {ex.Message}", ex);
			}
		}

		private void RegisterProcess(System.Diagnostics.Process process, ProcessConfig config)
		{
			lock (accessLock)
			{
				var managedProcess = new ManagedProcess
				{
					Process = process,
					Config = config
				};

				processes[process.Id] = managedProcess;

				// Without EnableRaisingEvents the Exited event never fires and OnProcessExit is
				// never called.
				process.EnableRaisingEvents = true;
				// process.Id is read when the event fires; the process object is kept, so the id
				// is still available after exit.
				process.Exited += (_, _) => OnProcessExited(process, config);
			}
		}

		private void OnProcessExited(System.Diagnostics.Process process, ProcessConfig config)
		{
			lock (accessLock)
			{
				var args = new ProcessExitEventArgsImpl
				{
					ExitCode = process.HasExited ? process.ExitCode : -1
				};
				// The callback is invoked even when the entry was already removed. It runs while
				// accessLock is held, on the thread that raised the event, so calling back into
				// this service blocks other threads until it returns.
				config.OnProcessExit?.Invoke(args);

				UnregisterProcess(process.Id);
			}
		}

		private void UnregisterProcess(int processId)
		{
			lock (accessLock)
			{
				processes.Remove(processId);
			}
		}

		private void CleanupDeadProcesses()
		{
			lock (accessLock)
			{
				// Dead ids are collected first, because removing entries while enumerating the
				// dictionary throws.
				var deadProcessIds = (from kvp in processes
									  where kvp.Value.Process.HasExited
									  select kvp.Key).ToList();

				foreach (var id in deadProcessIds)
				{
					UnregisterProcess(id);
				}
			}
		}

		private class ProcessExitEventArgsImpl : IProcessExitEventArgs
		{
			public int ExitCode { get; set; }
		}
	}
}
