/*
 * Runs a source-fed pipeline across several channels. The source pushes items through
 * IPipeline.Push into a concurrent queue, and worker tasks drain it, run each item through the
 * work built from the SequentialWork and hand each result to the sink. Build must run before
 * Execute, because it sets the executable work the workers call. The sink's Complete supplies the
 * final output once every worker has stopped.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MELVENIX.One.Compute.Core.FlowModel;
namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{
	/// <summary>
	/// Input interface for pipelines
	/// </summary>
	public interface IPipelineSource<in TIn>
	{
		void Execute(TIn input, IPipeline pipeline, IExecutionContext executionContext);
	}

	/// <summary>
	/// Pipeline service interface
	/// </summary>
	public interface IPipeline
	{
		void Push(object input);
	}

	/// <summary>
	/// Output interface for pipelines
	/// </summary>
	public interface IPipelineSink<out TOut>
	{
		void Push(object result);

		TOut Complete();
	}

	/// <summary>
	/// Pipeline specific executable work
	/// Expects a pipeline source, a sequential work, and a pipeline sink as its construction arguments
	/// </summary>
	public class Pipeline<TIn, TOut> : ExecutableWorkBase<TIn, TOut>, IPipeline, ICanBuildComputationalWork
	{
		private readonly ConcurrentQueue<object> inputQueue;
		private IComputationalWork pipelineExecutableWork;
		private bool sourceIsComplete;

		public Pipeline(IPipelineSource<TIn> source, SequentialWork work, IPipelineSink<TOut> sink)
		{
			inputQueue = new ConcurrentQueue<object>();

			PipelineSource = source;
			// The sequence is forced into StandardPipeline mode, so each item flows through the
			// steps in order, with each step's output feeding the next.
			work.DataFlowOptions = SequentialWork.ExecutableWorkDataFlowOptions.StandardPipeline;
			Work = work;
			Sink = sink;

			// This is the number of worker tasks started per Process call, so with the default of
			// 20 up to 20 items are processed at once.
			NumberOfChannels = 20;
		}

		public int NumberOfChannels { get; set; }

		public IPipelineSource<TIn> PipelineSource { get; }

		public SequentialWork Work { get; }

		public IPipelineSink<TOut> Sink { get; }

		void IPipeline.Push(object input)
		{
			inputQueue.Enqueue(input);
		}

		public override IEnumerable<WorkItem> GetDescendants()
		{
			yield return Work;
		}

		public IComputationalWork Build(IExecutableWorkBuilder workBuilder)
		{
			pipelineExecutableWork = workBuilder.BuildExecutableWork(Work);

			return this;
		}

		protected override TOut Process(TIn input, IExecutionContext executionContext)
		{
			IExecutionContext context = WorkExecutionContext.CreateRootContext(this);
			var loopTask = Task.Run(ProcessInputQueue);
			PipelineSource.Execute(input, this, context);
			// Workers keep polling until the queue is empty and this flag is set, so the flag is
			// set only after the source has returned from pushing its items.
			sourceIsComplete = true;

			loopTask.GetAwaiter().GetResult();

			return Complete();
		}

		private async Task ProcessInputQueue()
		{
			int numberOfChannels = NumberOfChannels;

			var tasks = new List<Task>();

			for (var i = 0; i < numberOfChannels; i++)
			{
				var t = Task.Run(DoWork);
				tasks.Add(t);
			}

			await Task.WhenAll(tasks.ToArray());
		}

		private void DoWork()
		{
			while (!inputQueue.IsEmpty || !sourceIsComplete)
			{
				if (inputQueue.TryDequeue(out var input))
				{
					var result = pipelineExecutableWork.Execute(input);

					Sink.Push(result);
				}
			}
		}

		private TOut Complete()
		{
			return Sink.Complete();
		}
	}
}
