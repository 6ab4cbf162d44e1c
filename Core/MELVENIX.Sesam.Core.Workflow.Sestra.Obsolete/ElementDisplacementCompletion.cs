/*
 * Implements ISestraElementCompletion and ISestraElementInstance explicitly. Its Initialize,
 * Instance, Complete and CompleteModel members can therefore be called only through those
 * interfaces. The fields describe per-element state keyed by element id: properties, time-step
 * counts, elements, materials and element types. Every method body is empty, and
 * InitializeCalledForElement returns true for any id.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Obsolete;

[System.Obsolete("Not used in current score.exe workflows.")]
public class ElementDisplacementCompletion : ISestraElementCompletion, ISestraElementInstance
{
    /// <summary>
    /// A ConcurrentDictionary allows concurrent reads and writes; the Dictionary fields below give
    /// no such guarantee.
    /// </summary>
    private readonly ConcurrentDictionary<int, SestraElementProperties> elementPropertiesTable;
    private readonly IPostProcessingPipeline postProcessingPipeline;
    private Dictionary<int, int> numberOfElementTimeSteps;
    private Dictionary<int, ISesamCoreElement> elements;
    private Dictionary<int, ISesamCoreMaterial> materials;
    private Dictionary<int, SesamFiniteElementType> elementTypes;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ElementDisplacementCompletion(IPostProcessingPipeline postProcessingPipeline)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ISestraElementCompletion.Complete(IDisplacementResultSource displacementResultSource)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ISestraElementCompletion.Complete()
    {
    }

    /// <summary>
    /// This overload takes a single element id and a list of displacement arrays. The overload
    /// after it takes displacements keyed by element id.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void ISestraElementInstance.Instance(int elementId, double[] rdresref, 
                                         List<double[]> displacementss,
                                         double conversionFactorLength)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ISestraElementInstance.Instance(double[] rdresref, IDictionary<int, double[]> displacementss,
                                     double conversionFactorLength)
    {
    }

    /// <summary>
    /// Receives one element's type, geometry, material and beam data, along with length and force
    /// conversion factors.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void ISestraElementCompletion.Initialize(int elementId, int elementType, double[] gelth, double[] misosel,
                                             List<double[]> gcoords, double[] gelmnt1,
                                             IFiniteElementBeamProperties beamProperties, double conversionFactorLength,
                                             double conversionFactorForce)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ISestraElementCompletion.CompleteModel()
    {
    }

    /// <summary>
    /// Returns true for every element id, whether or not Initialize ran for it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool InitializeCalledForElement(int elementId)
        => true;
}
