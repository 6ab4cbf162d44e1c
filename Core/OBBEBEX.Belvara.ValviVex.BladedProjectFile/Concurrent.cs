using System.Threading.Tasks;

namespace OBBEBEX.Belvara.ValviVex.BladedProjectFile
{
	/// <summary>
	/// Base of the workers that each collect one section of the project file: Start runs the worker's Run on
	/// the thread pool, so the sections are gathered side by side;
	/// each worker hands its lines on through its NotifyCompleteEvent.
	/// </summary>
	public abstract class Concurrent
	{
		protected abstract void Run();

		public Task Start() => Task.Run(Run);
	}
}
