/*
 * Runs a displacement reconstruction and feeds the results to a post-processing pipeline.
 * Displacements come either from a RecTool1 solver built from input files or from a
 * DisplacementReader that reads them from file. RunConstructor builds the source, starts the
 * listener, streams every card of the model into it, and only then calls Construct. Construct
 * sends ULS input to the capacity-model and per-element paths, and FLS input to the hotspot and
 * screening paths. Per-element work moves through a bounded channel. The calling thread fetches
 * node time series in batches, and a consumer task completes the elements of each batch in
 * parallel.
 */
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.Core.Jnl.Parser;
using MELVENIX.Sesam.Core.Sestra.API;
using MELVENIX.Sesam.Core.Sestra.Utilities;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Logging;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.Utilities;
using MELVENIX.Sesam.RecTool.RecTool1;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;
using System.Runtime.ExceptionServices;
using System.Threading.Channels;


namespace MELVENIX.Sesam.Core.Sestra.API;

public class DisplacementConstructor : IDisplacementConstructor, IDisposable
{
	/// <summary>
	/// Shared by every path. It holds the streamed model used for element and node lookups,
	/// supplies the length conversion factor, and is passed on as model info.
	/// </summary>
	private SestraStreamingDisplacementListener listener;
	/// <summary>
	/// Set only when displacements are not read from file. ConstructFromRecTool depends on it, and
	/// it is the only field Dispose resets to null.
	/// </summary>
	private RecTool1 myRec;
	private RecToolInput myRecToolInput;
	/// <summary>
	/// Set only when displacements are read from file. ConstructFromFile depends on it.
	/// </summary>
	private DisplacementReader displacementReader;

	public IPostProcessingPipeline Pipeline { get; }

	public DisplacementConstructor(SestraStreamingDisplacementListener listener, IPostProcessingPipeline pipeline)
	{
		this.listener = listener;
		this.Pipeline = pipeline;
	}
	#region IDisposable implementation
	/// <summary>
	/// Disposes whichever displacement source RunConstructor created. Either may be null when
	/// RunConstructor was never called.
	/// </summary>
	public void Dispose()
	{
		myRec?.Dispose();
		displacementReader?.Dispose();
		myRec = null;
	}
	#endregion

	public void RunConstructor(ReconstructionInput input)
	{
		// These variables apply to the whole process and are set before RecTool1 is created. Each
		// native thread pool is limited to one thread, so all parallelism in this class comes from
		// the Parallel.ForEach calls.
		Environment.SetEnvironmentVariable("MKL_DYNAMIC", "FALSE");
		Environment.SetEnvironmentVariable("MKL_NUM_THREADS", "1");
		Environment.SetEnvironmentVariable("OMP_NUM_THREADS", "1");
		Environment.SetEnvironmentVariable("KMP_BLOCKTIME", "0");


		// Used for the reader's temporary folder and by DisplacementReader. It falls back to the
		// process's current directory when the input leaves it unset.
		string workingDirectory = input.WorkingDirectory ?? Environment.CurrentDirectory;

		if (!input.ReadDisplacementsFromFile)
		{
			// A missing RecToolInput is replaced by defaults. When one is given, the same instance
			// is kept and its CsvSeparator is overwritten below.
			myRecToolInput = input.RecToolInput ?? new();

			// Configures RecTool1 for time-series reconstruction only, with model loading on a
			// single thread.
			RecToolWorkflowInput workflowInput = new()
			{
				ModelFileName = input.ModelFile,
				InitializeForTimeSeries = true,
				InitializeForTimeStepping = false,
				MultithreadedLoading = false
			};
			myRecToolInput.CsvSeparator = CsvWriterOptions.CsvSeparator;
			myRec = new(myRecToolInput, workflowInput, new LoggerWrapper(new LoggingConfiguration()));
			RecToolInputFiles recToolInput = PrepareInputForRecTool(input);
			myRec.InitializeFromInputFiles(recToolInput);
		}
		else
		{
			// The reader takes the listener's displacement transformer, so values read from file
			// go through the same transformation as the streamed model.
			displacementReader = new(input, workingDirectory, listener.GetDisplacementTransformer());
		}

		// run stress reconstruction pipeline in a separate thread and collect result data
		listener.Start();

		// Order matters here. The listener is started first, and the whole model is streamed into
		// it before Construct, because every node and element lookup in the construct paths
		// queries the listener.
		ReadAndStreamModelData(workingDirectory, input);


		Construct(workingDirectory, input);
	}
	/// <summary>
	/// Lazily yields every card of one data type together with its index array, reading 100 cards
	/// per ReadAll call until the reader reports the last chunk. SetFirstTimeReadAll has to come
	/// before the first ReadAll. Reading happens only as the caller enumerates.
	/// </summary>
	private IEnumerable<(ISifData, int[])> ReadModelData(ISifDataReader reader, string dataType)
	{

		reader.SetFirstTimeReadAll(dataType);
		bool isLastData;
		do
		{
			List<ISifData> dataElements = reader.ReadAll(dataType, 100, out isLastData);
			foreach (var item in dataElements)
			{
				int[] indexArray = [];
				// Which index helper runs depends on whether CoreDefinitions classes the card's
				// ident as length-first.
				if (CoreDefinitions.IsLengthFirstDataType(item.Ident))
					CoreDefinitions.GetIndexInfo(item.Ident, item.Data, out indexArray);
				else
					CoreDefinitions.GetIndexInfoAlwaysLengthFirstData(item.Ident, item.Data, out indexArray);
				yield return (item, indexArray);
			}
		} while (!isLastData);

	}

	/// <summary>
	/// Opens the model in a fresh GUID-named folder under the working directory, so concurrent runs
	/// do not share files. It walks the reader's table of contents and stores every card of every
	/// data type in the listener. After that, it signals model completion.
	/// </summary>
	private void ReadAndStreamModelData(string workingDirectory, ReconstructionInput input)
	{
		var folder = Path.Combine(workingDirectory, Guid.NewGuid().ToString());
		Directory.CreateDirectory(folder);
		using (ISifDataReader reader = SesamDataFactory.CreateReader(folder, input.ModelFile))
		{
			reader.CreateModel();
			foreach (var dataType in reader.GetToc())
			{
				foreach ((var item, var indexArray) in ReadModelData(reader, dataType.Key))
				{
					listener.StoreSifCard(item.Ident, indexArray, item.Data);

				}
			}
		}
		// Runs after the using block has disposed the reader, so the reader no longer holds the
		// folder's files.
		folder.DeleteFolder();
		((IStreamingListener)listener)?.GetElementCompletion().CompleteModel();
	}

	/// <summary>
	/// Copies the input's file paths and Morison load time settings one to one. Unset values pass
	/// through unchanged.
	/// </summary>
	private static RecToolInputFiles PrepareInputForRecTool(ReconstructionInput input)
	{
		return new()
		{
			BladedRunPath = input.BladedRunPath,
			NodalUnitResponsesPath = input.NodalUnitResponsesPath,
			SimaForcePath = input.SimaForcePath,
			MorisonLoadPath = input.MorisonLoadPath,
			MorisonLoadTimeInitial  = input.MorisonLoadTimeInitial,
			MorisonLoadTimeDelta    = input.MorisonLoadTimeDelta,
			MorisonLoadNumberOfSteps= input.MorisonLoadNumberOfSteps,
			SimaMotionsPath = input.SimaMotionsPath,
			SimaDriftMotionsPath = input.SimaDriftMotionsPath,
			RadiationTxUnitResponsesPath = input.RadiationTxUnitResponsesPath,
			RadiationTyUnitResponsesPath = input.RadiationTyUnitResponsesPath,
			RadiationTzUnitResponsesPath = input.RadiationTzUnitResponsesPath,
			RadiationRxUnitResponsesPath = input.RadiationRxUnitResponsesPath,
			RadiationRyUnitResponsesPath = input.RadiationRyUnitResponsesPath,
			RadiationRzUnitResponsesPath = input.RadiationRzUnitResponsesPath,
			SimaWavePath = input.SimaWavePath,
			SimaWaveComponentsPath = input.SimaWaveComponentsPath,
			StaticResponsePath = input.StaticResponsePath,
			DiffractionUnitResponsesPath = input.DiffractionUnitResponsesPath,
			UnitResponseFolderPath = input.UnitResponseFolderPath,
		};
	}

	/// <summary>
	/// Accepts only ULS and FLS inputs. The branch uses the same ReadDisplacementsFromFile flag as
	/// RunConstructor, so each path finds the field it needs already set.
	/// </summary>
	protected virtual void Construct(string workingDirectory, ReconstructionInput input)
	{
		if (input is not UlsReconstructionInput && input is not FlsReconstructionInput)
		{
			throw new ArgumentException("Unsupported reconstruction input type");
		}

		if (input.ReadDisplacementsFromFile)
		{
			ConstructFromFile(input);
		}
		else
		{
			ConstructFromRecTool(input);
		}
	}

	/// <summary>
	/// Gathers the internal nodes of all selected elements, sorted with duplicates removed.
	/// Elements with nodes {3,5} and {5,7} give [3,5,7]. An unknown external element id throws.
	/// </summary>
	private int[] GetRelevantNodesFromCapacityModels(UlsReconstructionInput ulsInput)
	{
		var externalElementIds = ulsInput.GetSelectedElementsExternal();
		SortedSet<int> uniqueNodes = new();
		foreach (var extElementId in externalElementIds)
		{
			if (!((IStreamingListener)listener).GetNodesInternalOnElementExternal(extElementId, out List<int> relevantNodesInternal))
				throw new Exception($"Element with external id {extElementId} not found.");
			foreach (var internalNodeId in relevantNodesInternal)
			{
				uniqueNodes.Add(internalNodeId);
			}
		}
		return [.. uniqueNodes];
	}

	/// <summary>
	/// Pushes a configured result-case lookup built from the reader's maps before any displacement
	/// data is sent.
	/// </summary>
	private void ConstructFromFile(ReconstructionInput input)
	{
		ResultCaseLookupMessage resultCaseLookupMessage = new()
		{
			ResultCaseIdInternalByResultCaseName = displacementReader.ResultCaseIdInternalByResultCaseName,
			ResultCaseIdInternalByLoadCaseIdExternal = displacementReader.ResultCaseIdInternalByLoadCaseIdExternal,
			IsConfigured = true
		};
		Pipeline.Push(resultCaseLookupMessage);

		if (input is UlsReconstructionInput ulsInput)
		{
			// ULS reads only the nodes the capacity models touch, once per result case.
			int[] relevantNodesInternalOnCapacityModels = GetRelevantNodesFromCapacityModels(ulsInput);
			displacementReader.ReadPerResultCaseFromFile(listener, input, relevantNodesInternalOnCapacityModels);
			// Here the listener is stopped only after a ULS read. FLS does not stop it in this
			// method.
			listener.Stop();
		}
		else
		{
			RunFls(input, new DisplacementReaderAdapter(displacementReader));
		}
	}


	private void ConstructFromRecTool(ReconstructionInput input)
	{
		// In the RecTool path, the lookup message is pushed with default values, and this happens
		// before the null check below.
		Pipeline.Push(new ResultCaseLookupMessage());
		if (myRec is null)
		{
			throw new Exception("RecTool1 instance not initialized. ");
		}

		if (input is UlsReconstructionInput ulsInput)
		{
			// ULS first completes each capacity model and then runs the per-element yield pass, so
			// RecTool1 serves both passes.
			ReconstructPerUlsCapacityModel(ulsInput);
			ReconstructPerElement(ulsInput, new RecToolAdapter(myRec), true);
		}
		else
		{
			RunFls(input, new RecToolAdapter(myRec));
		}

		if (myRecToolInput.CreateSesamResultsInterfaceFile && myRecToolInput.IncludeFullModelInSesamResultsInterfaceFile)
		{
			// write the whole model to file, even if we computed stresses only on a subset
			myRec.ReconstructTimeSeries(myRec.GetRemainingNodes(), input.NumberOfReconstructionThreads);
		}
		// Runs after all reconstruction passes, including the optional full-model write.
		myRec.Complete();
	}

	/// <summary>
	/// Hotspot checks and screening are independent flags. Both, one or neither may run, with
	/// hotspots first.
	/// </summary>
	private void RunFls(ReconstructionInput input, IDisplacementAdapter displacementAdapter)
	{
		if (input is not FlsReconstructionInput flsInput)
		{
			throw new ArgumentException("Unsupported reconstruction input type");
		}

		if (flsInput.CheckHotSpots)
		{
			ReconstructPerHotspot(flsInput, displacementAdapter);
		}

		if (flsInput.Screen)
		{
			ReconstructPerElement(flsInput, displacementAdapter, false);
		}

	}

	/// <summary>
	/// Serves displacement histories per element for hotspot checks. Result case n stands for the
	/// n-th output time, counted from 1. Only the history, time-step count and result-case members
	/// are supported, and the rest throw.
	/// </summary>
	private class HotspotDisplacementResultSource : IDisplacementResultSource
	{
		private readonly SestraStreamingDisplacementListener listener;
		private readonly IDisplacementAdapter displacementAdapter;
		private readonly Dictionary<int, Rdresref> resultCaseToRdresref = [];

		public HotspotDisplacementResultSource(IDisplacementAdapter displacementAdapter,
			SestraStreamingDisplacementListener listener)
		{
			this.displacementAdapter = displacementAdapter;
			this.listener = listener;
			// Builds the Rdresref for every output time once, up front, so each history request
			// reuses it.
			IReadOnlyList<double> times = this.displacementAdapter.GetOutputTimes();
			for (int resultCase = 1; resultCase <= times.Count; resultCase++)
			{
				resultCaseToRdresref.Add(resultCase, this.displacementAdapter.GetRdresrefForResultCase(resultCase));
			}
		}

		(Rdresref, IEnumerable<(int, List<INodeDisplacement>)>) IDisplacementResultSource.GetElementDisplacements(int resultCase, IEnumerable<int> elementsInternal)
		{
			throw new NotSupportedException();
		}

		int IDisplacementResultSource.GetNumberOfTimeSteps()
		{
			return displacementAdapter.GetNumberOfTimesteps();
		}

		/// <summary>
		/// Assumes output times ascend. It skips times before the start and stops at the first time
		/// after the end. With times 0.5, 1.0, 1.5 and the range [0.8, 1.5], it yields 2 and 3.
		/// </summary>
		IEnumerable<int> IDisplacementResultSource.GetResultCases(double timeStart, double timeEnd)
		{
			IReadOnlyList<double> times = displacementAdapter.GetOutputTimes();
			for (int rcid = 1; rcid <= times.Count(); rcid++)
			{
				if (times.ElementAt(rcid - 1) < timeStart)
					continue;
				if (times.ElementAt(rcid - 1) > timeEnd)
					break;
				yield return rcid;
			}
		}

		IEnumerable<(Rdresref, List<INodeDisplacement>)> IDisplacementResultSource.GetElementDisplacementHistory(
			int internalElementId,
			double timeStart,
			double timeEnd)
		{

			IReadOnlyList<double> times = displacementAdapter.GetOutputTimes();
			// Node membership comes from the streamed model, and an unknown internal element
			// throws.
			if (!((IStreamingListener)listener).GetNodesInternalOnElementInternal(internalElementId, out List<int> elementNodes))
			{
				throw new ArgumentException($"Nodes for (internal) element {internalElementId} could not be found", nameof(internalElementId));
			}

			double lengthConversionFactor = listener.LengthConversionFactor;

			//Lazy fetch of time series data for each node - but we should have all node histories before creating output.
			Dictionary<int, List<double[]>> nodeDisplacementHistories = [];
			// Each node's full series is fetched and scaled by the listener's length conversion
			// factor before the first step is yielded.
			foreach (var nodeId in elementNodes)
			{
				NodeDisplacementTimeSeries timeSeries = new(displacementAdapter.GetOutputTimes().Count());
				displacementAdapter.TryGetTimeSeries(nodeId, timeSeries.TimeSeries, lengthConversionFactor);
				nodeDisplacementHistories.Add(nodeId, timeSeries.TimeSeries);
			}

			// Uses the same time window as GetResultCases, so both report the same result cases.
			for (int resultCase = 1; resultCase <= times.Count(); resultCase++)
			{
				double itime = times.ElementAt(resultCase - 1);
				if (itime > timeEnd)
					break;
				if (itime < timeStart)
					continue;

				Rdresref createdRdresref = resultCaseToRdresref[resultCase];
				List<INodeDisplacement> displacementsForTimestep = [];
				foreach (var node in elementNodes)
				{
					// The series list counts from 0, so result case n reads entry n-1.
					INodeDisplacement displacement = NodeResultFactory.CreateDisplacement(
						SifIndexFactory.Create(node),
						nodeDisplacementHistories[node][resultCase - 1] //resultCase starts at 1
					);
					displacementsForTimestep.Add(displacement);
				}
				yield return (createdRdresref, displacementsForTimestep);
			}
		}


		long IDisplacementResultSource.GetTemporaryFileSizeBytes()
		{
			throw new NotSupportedException();
		}

		void IDisplacementResultSource.CleanUpFiles()
		{
			throw new NotSupportedException();
		}
	}

	private void ReconstructPerHotspot(FlsReconstructionInput flsInput, IDisplacementAdapter displacementAdapter)
	{
		var model = listener;
		// The result source is passed as a factory, so it is built and its Rdresrefs filled only
		// when the pipeline calls the factory. The listener goes along as model info.
		Pipeline.Push(new MELVENIX.Sesam.Core.Sestra.Messages.ElementDisplacementCompletedMessage(() => new HotspotDisplacementResultSource(displacementAdapter, listener))
		{
			NumberOfTimeSteps = displacementAdapter.GetNumberOfTimesteps(),
			ModelInfo = model
		});
	}
	/// <summary>
	/// For each capacity model, collects the series of the distinct nodes on its elements and
	/// completes that model. It then reports the number of models. The element completion has to
	/// implement IModelTimeSeriesCompletion.
	/// </summary>
	private void ReconstructPerUlsCapacityModel(UlsReconstructionInput input)
	{
		IStreamingListener streamingListener = listener;
		var elementCompletion = streamingListener.GetElementCompletion();
		IModelTimeSeriesCompletion timeSeriesCompletion = elementCompletion as IModelTimeSeriesCompletion
			?? throw new Exception("The configured element completion instance does not support time series reconstruction per element");
		var times = myRec.GetOutputTimes().ToList();
		var numberOfTimeSteps = times.Count();

		void CompleteCapacityModel(EntSGCMn capacityModel)
		{
			Dictionary<int, NodeDisplacementTimeSeries> nodeDisplacementTimeSeries = [];
			var relevantElements = capacityModel.GetExternalElements();
			foreach (var element in relevantElements)
			{
				// The lookup's return value is not checked. An element that is not found is
				// detected only through a null node list.
				streamingListener.GetNodesInternalOnElementExternal(element, out List<int> relevantNodesInternal);
				if (relevantNodesInternal == null)
					throw new Exception($"Element with external id {element} not found.");

				foreach (var nodeId in relevantNodesInternal)
				{
					// Nodes shared by elements of one model are fetched once. Each model has its
					// own dictionary, so a node shared across models is fetched again.
					if (!nodeDisplacementTimeSeries.ContainsKey(nodeId))
					{
						var nodeTimeSeries = nodeDisplacementTimeSeries[nodeId] = new(numberOfTimeSteps);
						myRec.TryGetTimeSeries(nodeId, nodeTimeSeries.TimeSeries);
					}
				}
			}
			timeSeriesCompletion.CompleteModelTimeSeries(capacityModel.Id, nodeDisplacementTimeSeries, times);
		}
		foreach (var model in input.CapacityModels)
		{
			CompleteCapacityModel(model);
		}
		timeSeriesCompletion.CompleteTimeSeries(input.CapacityModels.Length);
	}
	private void ReconstructPerElement(ReconstructionInput input, IDisplacementAdapter displacementAdapter, bool isYieldRun)
	{
		IStreamingListener streamingListener = listener;
		var elementCompletion = streamingListener.GetElementCompletion();
		IModelTimeSeriesCompletion timeSeriesCompletion = elementCompletion as IModelTimeSeriesCompletion
			?? throw new Exception("The configured element completion instance does not support time series reconstruction per element");

		var times = displacementAdapter.GetOutputTimes();
		var numberOfTimeSteps = displacementAdapter.GetNumberOfTimesteps();
		double lengthConversionFactor = listener.LengthConversionFactor;

		// giving margin  to other default stuff
		int GetBoundedCapacity()
		{
			// Sizes the channel so the queued batches fit in 2 GiB. With 1000 steps, 1000*48*400 =
			// 19,200,000 bytes, and 2147483648/19,200,000 gives 111 batches. Zero steps, or few
			// enough that the estimate reaches 2 GiB, give 4.
			long bytesPerElement = numberOfTimeSteps * 48L * 400L;
			if (bytesPerElement <= 0)
				return 4;
			return Math.Max((int)(2147483648L / bytesPerElement), 4);
		}

		// Wait mode blocks the writer while the channel is full. The single-reader and
		// single-writer settings match one producer loop and one consumer task.
		var elementBatchesToProcess = Channel.CreateBounded<(List<int>, Dictionary<int, NodeDisplacementTimeSeries>)>(
			new BoundedChannelOptions(GetBoundedCapacity())
			{
				FullMode = BoundedChannelFullMode.Wait,
				SingleReader = true,
				SingleWriter = true,
			});

		const int ElementBatchSize = 100;
		int processedElements = 0;
		Exception producerFailure = null;

		var elements = input.GetSelectedElementsExternal();


		// The consumer is started before the first write, so a full channel can drain. Despite the
		// variable's name, this task reads batches rather than producing them.
		var producerTask = Task.Run(() => ConsumeBatchesAsync(isYieldRun));

		try
		{
			// Splits the elements into batches of up to 100. For 250 elements, the batches hold
			// 100, 100 and 50. Nodes shared within a batch are fetched once, and again in a later
			// batch that also uses them.
			while (processedElements < elements.Length)
			{
				Dictionary<int, NodeDisplacementTimeSeries> batchNodeDisplacements = [];
				List<int> elementsInBatch = [];
				for (int element = 0; element < ElementBatchSize; ++element)
				{
					if (processedElements >= elements.Length)
						break;
					int extElementId = elements[processedElements];
					streamingListener.GetNodesInternalOnElementExternal(extElementId, out List<int> relevantNodesInternal);
					if (relevantNodesInternal == null)
						throw new Exception($"Element with external id {extElementId} not found.");
					foreach (var nodeId in relevantNodesInternal)
					{
						if (!batchNodeDisplacements.ContainsKey(nodeId))
							batchNodeDisplacements[nodeId] = new(numberOfTimeSteps);
					}
					elementsInBatch.Add(extElementId);

					processedElements += 1;
				}

				// Keep parallelism only for stateless RecTool reconstruction.
				int degreeOfParallelism = displacementAdapter is RecToolAdapter
						? Math.Max(input.NumberOfReconstructionThreads, 1)
						: 1;

				// Every node entry is created before this loop, and each iteration fills only its
				// own entry, so the dictionary is never changed while it runs in parallel. Only
				// the RecTool adapter gets more than one thread.
				Parallel.ForEach(
					batchNodeDisplacements,
					new ParallelOptions { MaxDegreeOfParallelism = degreeOfParallelism },
					nodeDisplacementTimeSeries =>
					{
						int id = nodeDisplacementTimeSeries.Key;
						var result = nodeDisplacementTimeSeries.Value;

						displacementAdapter.TryGetTimeSeries(id, result.TimeSeries, lengthConversionFactor);
					});

				// Stage it, so yield/normalize the current batch on the consumer thread
				elementBatchesToProcess.Writer.WriteAsync((elementsInBatch, batchNodeDisplacements)).AsTask().GetAwaiter().GetResult();
			}
		}
		catch (ChannelClosedException)
		{
			// Expected if consumer completes
		}
		catch (Exception ex)
		{
			// The failure is stored rather than rethrown, so the finally block closes the channel
			// and the consumer can finish. It is rethrown with its original stack once the
			// consumer task ends.
			producerFailure = ex;
		}
		finally
		{
			// Completing the writer ends the consumer's ReadAllAsync loop.
			elementBatchesToProcess.Writer.TryComplete();
		}

		// A consumer exception surfaces here, before a stored producer failure is rethrown.
		producerTask.GetAwaiter().GetResult();
		if (producerFailure != null)
			ExceptionDispatchInfo.Capture(producerFailure).Throw();

		// Completes the elements of each batch in parallel, using up to NumberOfProcessingThreads
		// threads. On failure it closes the channel, so the producer's next write throws the
		// ChannelClosedException caught above.
		async Task ConsumeBatchesAsync(bool isYieldRun)
		{
			try
			{
				await foreach ((List<int> elementBatch, Dictionary<int, NodeDisplacementTimeSeries> nodeDisplacementTimeSeries) in elementBatchesToProcess.Reader.ReadAllAsync())
				{
					Parallel.ForEach(
						elementBatch,
						new ParallelOptions { MaxDegreeOfParallelism = input.NumberOfProcessingThreads },
						e => CompleteElement(e, nodeDisplacementTimeSeries, isYieldRun));
				}
			}
			catch
			{
				// Synchronize shutdown
				elementBatchesToProcess.Writer.TryComplete();
				throw;
			}

			// When the producer failed, the final completion call is skipped, so partial results
			// are never reported as finished.
			if (producerFailure != null)
				return;

			// Reports the total number of selected elements, not a count kept by the consumer.
			var elementProcessedCount = input.GetSelectedElementsExternal().Length;
			Logger.WriteLine($"{elementProcessedCount} element stress time series completed.", true);
			timeSeriesCompletion.CompleteTimeSeries(elementProcessedCount);
		}

		// A yield run pushes one message per element holding every time step. Other runs hand the
		// batch's node series to the completion, keyed by internal element id.
		void CompleteElement(int element, Dictionary<int, NodeDisplacementTimeSeries> nodeDisplacementTimeSeries, bool isYieldRun)
		{
			MELVENIX.Sesam.Core.Workflow.Sestra.Messages.ElementDisplacementTimeSeries displacementsMessage = null;
			if (isYieldRun)
			{
				streamingListener.GetNodesInternalOnElementExternal(element, out List<int> relevantNodesInternal);
				if (relevantNodesInternal == null)
					throw new Exception($"Element with external id {element} not found.");
				displacementsMessage = CreateElementsDisplacementsTimeSeriesMessage(element, relevantNodesInternal, nodeDisplacementTimeSeries);
				Pipeline.Push(displacementsMessage);
			}
			else
			{
				// The lookup's return value is not checked here either.
				streamingListener.GetElementInternalForElementExternal(element, out int elementInternal);
				timeSeriesCompletion.CompleteModelTimeSeries(elementInternal, nodeDisplacementTimeSeries, times);
			}
		}

		// Builds one step per time index, with result case ids counted from 1. Each step reads
		// values from the batch dictionary, which the producer filled for every node of the
		// element.
		MELVENIX.Sesam.Core.Workflow.Sestra.Messages.ElementDisplacementTimeSeries CreateElementsDisplacementsTimeSeriesMessage(int elementExternalId, List<int> elementNodesInternal,
			Dictionary<int, NodeDisplacementTimeSeries> nodeDisplacementTimeSeries)
		{
			List<DisplacementTimeStep> displacementTimeSteps = [];
			for (int step = 0; step < numberOfTimeSteps; ++step)
			{
				Dictionary<int, double[]> nodeValues = [];
				foreach (var node in elementNodesInternal)
				{
					nodeValues[node] = nodeDisplacementTimeSeries[node].TimeSeries[step];
				}

				var timestep = new DisplacementTimeStep()
				{
					Time = times[step],
					ResultCaseId = step + 1,
					NodeDisplacements = nodeValues
				};
				displacementTimeSteps.Add(timestep);
			}

			return new MELVENIX.Sesam.Core.Workflow.Sestra.Messages.ElementDisplacementTimeSeries()
			{
				ElementIdExternal = elementExternalId,
				DisplacementTimeSteps = displacementTimeSteps.ToArray()
			};
		}
	}
}
