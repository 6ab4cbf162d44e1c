/*
 * Reports a task processor's id, state and a free-text state description as a serializable data
 * contract.
 */
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace OBBEBEX.One.TaskExecution
{
    [DataContract]
    public class TaskProcessorInfo
    {
        [DataMember]
        public string ProcessorId;

        [DataMember]
        public TaskProcessorState State;

        [DataMember]
        public string StateInfo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskProcessorInfo()
        {
        }
    }
}
