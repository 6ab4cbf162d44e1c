using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using OBBEBEX.Sestra.API.PostProcessing;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Sestra.API;

/// <summary>
/// Provides listeners for Sestra runs with post-processing, extracts displacements from the control points.
/// </summary>
public class SestraDisplacementListener : SestraListenerBase, IDisplacementResultSource
	{
		#region Member variables
		/// <summary>
		/// Fields are grouped by role: element completion reporting, result case data keyed by case
		/// id, per-case element counters, and optional disk caching.
		/// </summary>
		private ISestraElementCompletion instanceCompletion;
		private Dictionary<int, double[]> caseToRDRESREF;
		/// <summary>
		/// Keyed by result case id; the value counts the elements already handled for that case, to
		/// be compared with expectedNumberOfHandledElements.
		/// </summary>
		private Dictionary<int, int> numberOfHandledElementsInResultCases;
		private int expectedNumberOfHandledElements;
		/// <summary>
		/// Flag for the first arrival of the card this name refers to, so one-time setup can run
		/// before later cards of that kind.
		/// </summary>
		private bool firstTimeRvnoddis;
		private bool cacheOnDisk;
		private string workingFolder;
		private IDisplacementCache displacementCache;
		private SestraModelListener modelListener;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="SestraDisplacementListener"/> class.
		/// </summary>
		/// <param name="externalElements">The list of elements to store external load results in the CFM database.</param>
		/// <param name="validElementTypes">The list of element types to store external load results in the CFM database</param>
		/// <param name="instanceCompletion">Reports spending on collecting and analyzing results</param>
		/// <param name="cacheDisplacementsOnDisk">Indicates if displacement results should be temporarily stored on disk, if so, "workingFolder" should always exist!</param>
		/// <param name="workingFolder">Folder to store temporary data in, if cacheDisplacementsOnDisk=true, then the folder should not be the working folder for the Sestra analysis</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SestraDisplacementListener(List<int> externalElements, IEnumerable<SesamFiniteElementType> validElementTypes, ISestraElementCompletion instanceCompletion, bool cacheDisplacementsOnDisk, string workingFolder)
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
		// This body always returns 0, which the summary describes as the value before any result
		// case is decoded.
		return 0;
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
		// This body always returns 0 for every external node id and never throws.
		return 0;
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
		// This iterator yields nothing, so callers see an empty sequence for any element and
		// interval.
		yield break;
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
		// Always an empty sequence; the documented bounds are inclusive, so a case at exactly
		// timeStart or timeEnd is meant to count.
		yield break;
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
		// Returns a default tuple, so both the Rdresref and the element sequence are their default
		// values and the sequence is null, not empty.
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
		// Always null. The summary gives null as the result when no blocked elements are defined,
		// so callers must check before enumerating.
		return null;
	}
#endregion

#region Override Functions
	/// <summary>
	/// This method instructs the results listener that it will not receive any more data from Sestra. This method will always invoked regardless of
	/// an error situation during the analysis. 
	/// </summary>
	/// <exception cref="TimeoutException"> Thrown if time is not enough to do the listener task before the analysis shuts down. </exception>
	[ExcludeFromCodeCoverage]
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void Stop()
	{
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
	
	/// <summary>
	/// Called for each incoming SIF card with its name, reference ids and values; this body ignores
	/// them all.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void StoreSifCard(string card_name, int[] sifRef, double[] dataValues)
	{
	}
	#endregion

	#region Helper Functions

	/// <summary>
	/// The out value is assigned default before returning, as C# requires on every path.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private bool IsResultCaseInInterval(int resultCaseId, double timeStart, double timeEnd, out Rdresref resultCase)
	{
		resultCase = default(Rdresref);
		return default(bool);
	}

	/// <summary>
	/// Always returns true, so every time counts as inside the interval, whatever the bounds are or
	/// their order.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private bool IsInInterval(double time, double timeStart, double timeEnd)
	{
		return true;
	}

	/// <summary>
	/// The method extracts ten node displacements at each node at each requested element.
	/// </summary>
	/// <param name="resultCase">Result case </param>
	/// <param name="elements">The list of elements.</param>
	/// <returns>Enumerable with (element, Node displacement vector) </returns>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private IEnumerable<(int element, List<INodeDisplacement> nodeDisplacements)> GetElementNodeDisplacements(int resultCase, IEnumerable<int> elements)
	{
		// This iterator yields nothing, so every requested element list gives an empty result.
		yield break;
	}
	
	/// <summary>
	/// Get the subset of elements to requested or if elements defined is empty select elements defined with explicit element ids
	/// </summary>
	/// <param name="els">Full list of element to select from</param>
	/// <param name="rdresref">Load case information</param>
	/// <returns>True if a sub set was applied, else false</returns>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private bool TryInstance(List<int> els, double[] rdresref)
	{
		// Always returns true, meaning a subset is always reported as applied and els is left
		// unchanged.
		return true;
	}
	#endregion
}
