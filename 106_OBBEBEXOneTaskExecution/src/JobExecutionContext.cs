using System;
using System.Xml.Serialization;
using Allegro.TaskExecution;

namespace OBBEBEX.One.TaskExecution
{
    /// <summary>
    /// The JobExecutionContext class represents the context for executing a single job.
    /// It can be serialized and submitted to a remote server to execute job.
    /// </summary>
    [Serializable]
    [XmlType]
    public class JobExecutionContext : ParallelTaskExecutionContext, IJobExecutionContext
    {
        /// <summary>
        /// Creates new instance of JobExecutionContext class.
        /// </summary>
        public JobExecutionContext()
        {
        }

        /// <summary>
        /// Creates new instance of JobExecutionContext class sharing the same content with
        /// context provided as parameter. 
        /// </summary>
        /// <param name="nestedContext">Context that will provide content for this JobExecutionContext.</param>
        protected JobExecutionContext(IExecutionContext nestedContext)
            :
            base(nestedContext)
        {
        }

        /// <summary>
        /// NonSerialized and XmlIgnore keep the live monitoring connection out of both binary and
        /// XML serialization. A context sent to a remote server therefore arrives without a
        /// connection, and one has to be assigned on that side.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        private ITaskExecutionMonitorAndControl _connection;

        /// <summary>
        /// XmlIgnore leaves the job out of the XML form of the context. ContextMessage carries a
        /// Job next to the serialized context.
        /// </summary>
        [XmlIgnore]
        public TaskExecutionJob Job
        {
            get
            {
                return default(TaskExecutionJob);
            }
            set
            {
            }
        }

        /// <summary>
        /// There is no public setter, so only this class can assign the connection.
        /// </summary>
        [XmlIgnore]
        public ITaskExecutionMonitorAndControl Connection
        {
            get
            {
                return default(ITaskExecutionMonitorAndControl);
            }
        }

        /// <summary>
        /// Creates new JobExecutionContext sharing the same content with context
        /// provided as parameter. The content may be common for many instances of 
        /// JobExecutionContext therefore when new context is created, the current context need  
        /// point to it. Instance pointed to by current context provides stems function Evaluate. 
        /// This is how context variables are free from side effect. 
        /// </summary>
        protected override IExecutionContext New(object index, object self, IExecutionContext nestedContext)
        {
            return default(IExecutionContext);
        }

        /// <summary>
        /// Every context should provide way for stopping job execution. This function
        /// checks whether some request for job interruption or abortion is coming.
        /// In this case exception is being thrown. In the opposite case function returns
        /// immediately.  
        /// </summary>
        public override void CheckIfSuspendOrAbort()
        {
        }
    }
}
