/*
 * Wraps a System.Diagnostics.Process and exposes its exit code, exit state and id, reading each
 * from it on every access.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore
{
	public class Process : IProcess
	{
		private readonly System.Diagnostics.Process process;

		public Process(System.Diagnostics.Process process)
		{
			this.process = process;
		}

		public int ExitCode => process.ExitCode;

		public bool HasExited => process.HasExited;

		public int ProcessId => process.Id;
	}
}
