using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace OBBEBEX.One.TaskExecution
{
    /// <summary>
    /// Captures the job profile with regard to processing
    /// </summary>
    [DataContract]
    public class JobProcessingProfile
    {
        /// <summary>
        /// The back-reference to the owning job is internal and not a data member, so it is not
        /// carried through serialization and must be set again on the receiving side.
        /// </summary>
        private TaskExecutionJob _job;
        private ServiceBindingMethod _serviceBindingMethod;
        private string _serviceName;
        private List<ITaskProcessingCapabilityRequirement>
            _capabilityRequirements;

        /// <summary>
        /// Internal constructor: only this library creates profiles. The data contract serializer
        /// does not call constructors, so fields are not initialised by it.
        /// </summary>
        internal JobProcessingProfile()
        {
        }

        internal TaskExecutionJob Job
        {
            get => _job;
            set => _job = value;
        }

        [DataMember]
        public ServiceBindingMethod ServiceBindingMethod
        {
            get => _serviceBindingMethod;
            set => _serviceBindingMethod = value;
        }

        /// <summary>
        /// If the binding method is explicit it means that the task is bound to a specific
        /// service based on the service's name.
        /// </summary>
        [DataMember]
        public string ServiceName
        {
            get => _serviceName;
            set => _serviceName = value;
        }

        /// <summary>
        /// Capabilities required for executing the tasks of the job.
        /// </summary>
        public IEnumerable<ITaskProcessingCapabilityRequirement>
            ProcessingRequirements => _capabilityRequirements;

        /// <summary>
        /// Prepares this object before it is deserialized.
        /// </summary>
        /// <param name="streamingContext">The streaming context.</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext streamingContext)
        {
            // First, wipe existing state 
            _capabilityRequirements?.Clear();
        }

        /// <summary>
        /// Priorities a job can be queued with; the queue runs higher values first.
        /// </summary>
        public static bool IsSupported(int priority)
        {
            return priority >= TaskExecutionJob.LowPriority;
        }

        /// <summary>
        /// The profile of a job that is processed here and now: any service, with the capability
        /// its task requires.
        /// </summary>
        public static JobProcessingProfile CreateForNow(TaskExecutionJob job)
        {
            return Create(null, job);
        }

        /// <summary>
        /// A profile for the job, taking the binding of the given profile.
        /// </summary>
        public static JobProcessingProfile Create(JobProcessingProfile profile, TaskExecutionJob job)
        {
            var requirement = (job.ExecutableTask as ExecutableTaskBase)?.RequiredCapability;
            if (job.ExecutableTask != null && !new JobProcessingProfile().IsExecutableTask(job.ExecutableTask))
                throw new TaskExecutionException();
            return new JobProcessingProfile
            {
                Job = job,
                ServiceBindingMethod = profile?.ServiceBindingMethod ?? ServiceBindingMethod.Any,
                ServiceName = profile?.ServiceName,
                _capabilityRequirements = requirement == null
                    ? new List<ITaskProcessingCapabilityRequirement>()
                    : new List<ITaskProcessingCapabilityRequirement> { requirement },
            };
        }

        /// <summary>
        /// A task that does not implement IExecutableTaskCapability always counts as executable.
        /// One that does must declare at least one capability; an empty set makes it
        /// non-executable.
        /// </summary>
        private bool IsExecutableTask(IExecutableTask t)
        {
            if (t is IExecutableTaskCapability c)
                return c.Capabilities.Any();
            return true;
        }
    }
}
