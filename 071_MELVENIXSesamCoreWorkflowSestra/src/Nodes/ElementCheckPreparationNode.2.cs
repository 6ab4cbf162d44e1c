/*
 * Analysis network node that takes element displacement completion messages and element
 * properties. Private steps build and update element checks, handle principal-stress time series
 * and complete the series. Every method body is empty or returns a constant. TimeHistoryDirective
 * returns null, ProcessElementProperties returns null instead of a Task, and both boolean checks
 * return true.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;
using MELVENIX.Sesam.Core.ProgressLogger;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.SifApi.AnalysisModel;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
public class ElementCheckPreparationNode : AnalysisNetworkNode
{
    public TimeHistoryFatigueTime TimeHistoryDirective
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ProcessCompletionMessage(ElementDisplacementCompletedMessage completionMessage)
    {
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetElementProperties(SestraElementProperties elementProperties)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BuildElementChecks()
    {
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateElementChecks(SestraElementProperties elementProperties)
    {
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CompleteTimeSeries()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ProcessStressTimeSeries(ElementPrincipalStress stresses)
    {
    }

    /// <summary>
    /// Returns true for any input, without reading the stress argument.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool ElementPropertiesReceived(ElementPrincipalStress elementPrincipalStress)
        => true;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private Task ProcessElementProperties() 
        => null;

    /// <summary>
    /// Always reports that processing may start; no condition is checked.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool CanStartProcess()
    {
        return true;
    }
}
