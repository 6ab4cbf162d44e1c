/*
 * Message with two counters: capacity models processed and time steps processed. Both getters
 * return 0 and both setters drop their input, so the private fields stay at their default of zero.
 */
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

public class UlsCapacityModelProcessingCompletedMessage 
{
    private int numberOfCapacityModelProcessed;
    private int numberOfProcessedTimeSteps;

    public int NumberOfCapacityModelProcessed
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return 0; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }

    public int NumberOfProcessedTimeSteps
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return 0; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }
}
