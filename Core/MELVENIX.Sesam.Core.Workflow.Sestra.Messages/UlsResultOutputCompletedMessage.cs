/*
 * Message carrying a run identifier and a list of (elementId, usageFactor) pairs. Both getters
 * return null and both setters ignore their input.
 */
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

public class UlsResultOutputCompletedMessage 
{
    /// <summary>
    /// The field's tuple has no element names, unlike the property's type; tuple element names do
    /// not affect type compatibility.
    /// </summary>
    private List<(int, double)> maxElementYieldResults;
    private string runId;

    public List<(int elementId, double usageFactor)> MaxElementYieldResults
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return null; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }

    public string RunId
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return null;}
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }
}
