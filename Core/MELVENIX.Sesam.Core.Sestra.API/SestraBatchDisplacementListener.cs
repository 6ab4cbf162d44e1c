/*
 * Collects displacements streamed from Sestra into the base class's displacement cache and serves
 * them by element, by result case and by time window through IDisplacementResultSource. Incoming
 * cases and stored displacements arrive through the base-class hooks HandleResultCase and
 * HandleStoredDisplacement. When the element completion also implements ISestraElementInstance,
 * these hooks pass it each affected element's node displacements. Stop calls
 * ThrowIfNoResultCasesReceived, completes the instances, flushes the cache and only then marks the
 * listener as stopped.
 */
using MELVENIX.Sesam.Core.Sestra.Utilities;
using MELVENIX.Sesam.Core.Workflow.Sestra.Utilities;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Sestra.API;

/// <summary>
/// Sestra API displacement result listener.
/// </summary>
public class SestraBatchDisplacementListener : SestraDisplacementListenerBase, IDisplacementResultSource
{
    private const double TimeComparisonEpsilon = 1e-11;
    /// <summary>
    /// Fixed at construction and passed to DisplacementCacheFactory to choose the kind of cache.
    /// </summary>
    private readonly bool cacheOnDisk;

    public SestraBatchDisplacementListener(List<int> externalElements, IEnumerable<CoreDefinitions.SesamFiniteElementType> validElementTypes, ISestraElementCompletion instanceCompletion, bool cacheDisplacementsOnDisk, string workingFolder)
        : base(externalElements, validElementTypes, instanceCompletion, workingFolder)
    {
        cacheOnDisk = cacheDisplacementsOnDisk;
    }

    #region from IDisplacementResultSource
    int IDisplacementResultSource.GetNumberOfTimeSteps() => CaseToRdresref.Count;

    /// <summary>
    /// Evaluated lazily. An element without a node map yields nothing, and cases without stored
    /// RDRESREF data are skipped. Values are converted with the model's length conversion factor.
    /// </summary>
    IEnumerable<(Rdresref, List<INodeDisplacement>)> IDisplacementResultSource.GetElementDisplacementHistory(int internalElementId, double timeStart, double timeEnd)
    {
        if (!ModelListener.GetGlobalNodesInternalOnElementInternal(internalElementId, out List<int> nodes))
            yield break;

        foreach (int caseId in DisplacementCache.GetResultCases())
        {
            if (IsResultCaseInInterval(caseId, timeStart, timeEnd, out Rdresref rdresref))
            {
                List<INodeDisplacement> displacements = [];

                foreach (int node in nodes)
                {
                    double[] displacement = DisplacementCache.GetDisplacement(node, caseId, ModelListener.GetLengthConversionFactor());
                    displacements.Add(NodeResultFactory.CreateDisplacement(SifIndexFactory.Create(node), displacement));
                }

                yield return (rdresref, displacements);
            }
        }
    }

    IEnumerable<int> IDisplacementResultSource.GetResultCases(double timeStart, double timeEnd)
    {
        foreach (int caseId in DisplacementCache.GetResultCases())
        {
            // Cases in the cache without RDRESREF data are left out, not reported.
            if (CaseToRdresref.TryGetValue(caseId, out double[] rdresref))
            {
                double time = new Rdresref(rdresref).TimeInstant;
                if (IsInInterval(time, timeStart, timeEnd))
                    yield return caseId;
            }
        }
    }

    (Rdresref, IEnumerable<(int, List<INodeDisplacement>)>) IDisplacementResultSource.GetElementDisplacements(int resultCase, IEnumerable<int> elementsInternal)
    {
        // An unknown case returns (null, null). The element sequence is lazy, so the
        // conversion-factor check inside it throws only when the sequence is enumerated.
        if (!CaseToRdresref.TryGetValue(resultCase, out double[] rdresref))
            return (null, null);
        return (new Rdresref(rdresref), GetElementNodeDisplacements(resultCase, elementsInternal));
    }

    long IDisplacementResultSource.GetTemporaryFileSizeBytes() => GetTemporaryFileSizeBytes();
    void IDisplacementResultSource.CleanUpFiles() => CleanUpFiles();
    #endregion

    public override void Stop()
    {
        ThrowIfNoResultCasesReceived();
        // Instantiate elements
        InstanceCompletion.Complete(this);
        // Flushing comes after instance completion, which still reads from the cache.
        DisplacementCache.Flush();

        Stopped = true;
    }

    protected override IDisplacementCache CreateDisplacementCache()
    {
        return DisplacementCacheFactory.Create(
            cacheOnDisk,
            ModelListener.GetNumberOfNodesInModel(),
            ModelListener.GetRegisteredNodesInternalSorted(),
            WorkingFolder,
            ModelListener.GetDisplacementTransformer()
        );
    }

    protected override void HandleResultCase(double[] rdresref)
    {
        // A new result case affects all registered elements.
        TryInstance(ModelListener.GetRegisteredElementsInternal().ToList(), rdresref);
    }

    protected override void HandleStoredDisplacement(int caseId, int nodeId, List<int> relatedElements, double[] rdresref)
    {
        // A stored displacement affects only the elements connected to that node.
        TryInstance(relatedElements, rdresref);
    }

    private bool IsResultCaseInInterval(int resultCaseId, double timeStart, double timeEnd, out Rdresref resultCase)
    {
        resultCase = null;
        if (!CaseToRdresref.TryGetValue(resultCaseId, out double[] value))
            return false;
        resultCase = new Rdresref(value);
        return IsInInterval(resultCase.TimeInstant, timeStart, timeEnd);
    }

    /// <summary>
    /// Each bound is widened by a tolerance relative to its own value. Example: timeStart = 10
    /// gives a lower bound of 10 − 1e-10. A bound of 0 stays exact, and for negative bounds the
    /// widening changes direction.
    /// </summary>
    private bool IsInInterval(double time, double timeStart, double timeEnd) => time >= timeStart - timeStart * TimeComparisonEpsilon && time <= timeEnd + timeEnd * TimeComparisonEpsilon;
    private IEnumerable<(int element, List<INodeDisplacement> displacements)> GetElementNodeDisplacements(int resultCase, IEnumerable<int> elementsInternal)
    {
        if (!ModelListener.ConversionFactorsSpecified())
            throw new Exception("Displacements cannot be retreived because the unit conversion factor is not specified.");

        foreach (int element in elementsInternal)
        {
            // Elements without a node map are skipped silently on this query path.
            if (ModelListener.GetGlobalNodesInternalOnElementInternal(element, out List<int> nodes))
            {
                List<INodeDisplacement> displacements = [];
                foreach (int node in nodes)
                {
                    double[] displacement = DisplacementCache.GetDisplacement(node, resultCase, ModelListener.GetLengthConversionFactor());
                    displacements.Add(NodeResultFactory.CreateDisplacement(SifIndexFactory.Create(node), displacement));
                }

                yield return (element, displacements);
            }
        }
    }

    private bool TryInstance(List<int> elements, double[] rdresref)
    {
        // Returns false and does nothing when the completion cannot create instances.
        if (InstanceCompletion is not ISestraElementInstance instance)
            return false;

        // Slot 1 of the RDRESREF data holds the result case id.
        int caseId = (int)rdresref[1];
        double conversionFactor = ModelListener.GetLengthConversionFactor();

        foreach (int element in elements)
        {
            InstanceElement(instance, element, caseId, rdresref, conversionFactor);
        }

        return true;
    }

    /// <summary>
    /// Node displacements are read with factor 1.0, so they stay in file units. The length
    /// conversion factor is handed to Instance separately. Unlike the query paths, a missing node
    /// map throws here.
    /// </summary>
    private void InstanceElement(ISestraElementInstance elementInstance, int element, int caseId, double[] rdresref, double conversionFactor)
    {
        if (!ModelListener.GetGlobalNodesInternalOnElementInternal(element, out List<int> nodes))
            throw new Exception("Element-to-node map not established.");

        List<double[]> globalNodeDisplacements = [];

        foreach (int node in nodes)
        {
            globalNodeDisplacements.Add(DisplacementCache.GetDisplacement(node, caseId, 1.0));
        }

        elementInstance.Instance(element, rdresref, globalNodeDisplacements, conversionFactor);
    }
}
