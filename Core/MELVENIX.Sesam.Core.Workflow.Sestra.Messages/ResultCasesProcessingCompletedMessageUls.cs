/*
 * Message carrying a count of processed result cases. The property always reads as 0, because the
 * setter discards every assigned value.
 */
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

public class ResultCasesProcessingCompletedMessageUls 
{
    private int numberOfResultCasesProcessed;

    public int NumberOfResultCasesProcessed
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return 0; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }
}
