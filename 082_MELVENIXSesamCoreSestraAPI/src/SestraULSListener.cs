using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using OBBEBEX.Sestra.API.PostProcessing;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Sestra.API;

	/// <summary>
	/// Also implements IStreamingListener, so the streaming side can ask it for element nodes and
	/// element completion.
	/// </summary>
	public class SestraULSListener : SestraListenerBase, IStreamingListener, IDisplacementResultSource
	{
		#region Member variables
		/// <summary>
		/// Lock object for state shared between the thread storing cards and the queue worker.
		/// </summary>
		private readonly object synchronizationPrimitive;
		private ISestraElementCompletion instanceCompletion;
		private Dictionary<int, double[]> caseToRDRESREF;
		private bool firstTimeRvnoddis;
		/// <summary>
		/// Set when the queue limit had to slow intake; reported at the end of a run.
		/// </summary>
		private bool performanceWasLimited;
		private string workingFolder;
		private IDisplacementCache displacementCache;
		private SestraModelListener modelListener;
		/// <summary>
		/// Concurrent queue because result cases are added while cards are stored and taken off by
		/// ProcessResultCases.
		/// </summary>
		private ConcurrentQueue<double[]> resultCasesToProcess;
		/// <summary>
		/// Cancels ProcessResultCases when the listener stops.
		/// </summary>
		private CancellationTokenSource cancellationTokenSource;
		#endregion

		/// <summary>
		/// The maximum number of elements the result case queue is allowed to have
		/// in total, to prevent that the results take up too much space.
		/// </summary>
		/// <remarks>This can potentially lead to performance issues, flagging this with a warning at the end of a run.</remarks>
		public int MaxResultCaseQueueSize { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		#region Constructor
		/// <summary>
		/// This constructor has no disk-cache flag, unlike the displacement listener.
		/// </summary>
		public SestraULSListener(List<int> externalElements, IEnumerable<SesamFiniteElementType> validElementTypes, ISestraElementCompletion instanceCompletion, string workingFolder)
		{
		}
		#endregion
		#region Override Functions
		/// <summary>
		/// This method instructs the results listener that it will not receive any more data from Sestra. This method will always invoked regardless of
		/// an error situation during the analysis. 
		/// </summary>
		[ExcludeFromCodeCoverage]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Stop()
		{
		}

		/// <summary>
		/// Called for each incoming SIF card; this body ignores all three arguments.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void StoreSifCard(string dataTypename, int[] sifRef, double[] dataValues)
		{
		}
		
		/// <summary>
		/// Always returns true, so callers always see a run marked as performance limited.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool PerformanceWasLimited()
		{
			// Independent of the performanceWasLimited field.
			return true;
		}

		/// <summary>
		/// Gets the summed temporary filesize for the listener
		/// </summary>
		/// <returns>Summed filesize in bytes</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public long GetTemporaryFileSizeBytes()
		{
			// Always reports 0 bytes.
			return 0L;
		}

		/// <summary>
		/// Delete all files used for storage
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CleanUpFiles()
		{
		}
		#endregion

		#region IStreamingListener interface functions
		/// <summary>
		/// Both lookups follow the TryGet pattern: false with a null list means the element is not
		/// found.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IStreamingListener.GetNodesInternalOnElementExternal(int externalElementId, out List<int> nodesInternal)
		{
			// Out parameters must be assigned on every return path.
			nodesInternal = default(List<int>);
			return default(bool);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IStreamingListener.GetNodesInternalOnElementInternal(int internalElementId, out List<int> nodesInternal)
		{
			nodesInternal = default(List<int>);
			return default(bool);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		ISestraElementCompletion IStreamingListener.GetElementCompletion()
		{
			// Returns null for this interface type.
			return default(ISestraElementCompletion);
		}
		#endregion IStreamingListener

		#region Helper Functions

		/// <summary>
		/// Takes only the RDRESREF values, unlike the helper of the same name in
		/// SestraDisplacementListener, and returns nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TryInstance(double[] rdresref)
		{
		}
		#endregion

		#region Load Case Queue
	/// <summary>
	/// Analyzes load cases found on the queue when a thread is done with SESTRA.
	/// </summary>
	/// <param name="cancellationToken">End the thread</param>
	/// <remarks>Each worker on SESTRA has its own instance of this class/// </remarks>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private async void ProcessResultCases(CancellationToken cancellationToken)
	{
	}
	#endregion

	#region IDisplacementResultSource Functions
	/// <summary>
	/// Gets the number of time steps available in the result cache. The number is used to validate time intervals.
	/// </summary>
	/// <value>Returns 0, until no result cases are decoded.</value>
	[MethodImpl(MethodImplOptions.NoInlining)]
	int IDisplacementResultSource.GetNumberOfTimeSteps()
	{
		// Always 0, matching the state before any result case is decoded.
		return 0;
	}

	/// <summary>
	/// Gets the result cases in a time interval.
	/// </summary>
	/// <param name="timeStart">The minimum time inclusive</param>
	/// <param name="timeEnd">The maximum time inclusive</param>
	/// <returns>Enumerable of result case ids (numerical identifiers)</returns>
	[MethodImpl(MethodImplOptions.NoInlining)]
	IEnumerable<int> IDisplacementResultSource.GetResultCases(double timeStart, double timeEnd)
	{
		// Returns null, not an empty sequence, so enumerating the result directly throws.
		return null;
	}

	/// <summary>
	/// The method enumerates results on nodes from a specific element. The result for each value is the ten displacements for a specific time step.
	/// </summary>
	/// <param name="elementId">External element id</param>
	/// <param name="timeStart">Start time of the time interval</param>
	/// <param name="timeEnd">End time of the time interval</param>
	/// <returns>Enumerable returning ten displacements for each time step.</returns>
	/// <exception cref="InvalidOperationException">If extracting RDRESREF data before RECTMODEL data.</exception>
	[MethodImpl(MethodImplOptions.NoInlining)]
	IEnumerable<(Rdresref ResultCase, List<INodeDisplacement> NodeDisplacements)> IDisplacementResultSource.GetElementDisplacementHistory(int elementId, double timeStart, double timeEnd)
	{
		// Returns null rather than yielding, so a foreach over the result throws
		// NullReferenceException.
		return null;
	}

	/// <summary>
	/// The method enumerates all element displacement results in a result case.
	/// </summary>
	/// <param name="resultCase">Result case id/// </param>
	/// <param name="elements">The list of elements to extract result from.</param>
	/// <returns>Enumerable with (Rdresref, element id, item1 in MODEL_17),  (node id, Node displacement vector) </returns>
	/// <remarks>Result cases are in the range 1..]. Loading is consistent with the supplied boundaries of the model.</remarks>
	/// <exception cref="ArgumentOutOfRangeException">If resultCase input is not as expected.</exception>
	/// <exception cref="InvalidOperationException">If extracting RDRESREF data before RECTMODEL data.</exception>
	[MethodImpl(MethodImplOptions.NoInlining)]
	(Rdresref ResultCase, IEnumerable<(int element, List<INodeDisplacement> nodeDisplacements)>) IDisplacementResultSource.GetElementDisplacements(int resultCase, IEnumerable<int> elements)
	{
		// The element sequence in the default tuple is null.
		return default(ValueTuple<Rdresref, IEnumerable<ValueTuple<int, List<INodeDisplacement>>>>);
	}

	/// <summary>
	/// Get the blocked external elements
	/// </summary>
	/// <returns>List of blocked external element if defined, else returns null</returns>
	/// <exception cref="InvalidOperationException">If extracting CONTROLON data before RECTMODEL data.</exception>
	[MethodImpl(MethodImplOptions.NoInlining)]
	IEnumerable<int> IDisplacementResultSource.GetBlockedElements()
	{
		// Always null; callers must check for null.
		return null;
	}

	/// <summary>
	/// Gets the internal ID of a global node, as known by the analysis engine.
	/// </summary>
	/// <param name="externalNodeId">External ID of a global node.</param>
	/// <returns>Internal id</returns>
	/// <exception cref="InvalidOperationException">If no node mapping is ready.</exception>
	[MethodImpl(MethodImplOptions.NoInlining)]
	int IDisplacementResultSource.GetInternalNodeId(int externalNodeId)
	{
		// Always 0 and never throws.
		return 0;
	}
	
	/// <summary>
	/// Gets the summed temporary filesize for the listener
	/// </summary>
	/// <returns>Summed filesize in bytes</returns>
	[MethodImpl(MethodImplOptions.NoInlining)]
	long IDisplacementResultSource.GetTemporaryFileSizeBytes()
	{
		// Implemented explicitly, so it is reached only through IDisplacementResultSource. The
		// public method of the same name is a separate member.
		return 0L;
	}

	/// <summary>
	/// Delete all files used for storage
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	void IDisplacementResultSource.CleanUpFiles()
	{
	}
#endregion
}
