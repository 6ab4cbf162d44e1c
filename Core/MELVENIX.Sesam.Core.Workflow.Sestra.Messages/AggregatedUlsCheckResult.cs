/*
 * Wraps an array of UlsCodeCheckResult. The Results getter returns null, and its setter ignores
 * the array it is given.
 */
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

public class AggregatedUlsCheckResult
{
    private UlsCodeCheckResult[] results;

    public UlsCodeCheckResult[] Results
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => null;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }
}
