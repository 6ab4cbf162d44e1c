/*
 * Holds a processing service's name, task-execution endpoint, connection type and assembly
 * directory as a data contract. The connection type defaults to WebService; the other values come
 * from the constructor or from the setters.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Runtime.CompilerServices;

namespace OBBEBEX.One.TaskExecution
{
    [DataContract]
    public class ProcessingServiceConfiguration
    {
        private string _serviceName;
        private string _taskExecutionServiceEndpoint;
        /// <summary>
        /// The data-contract serializers create instances without running constructors or field
        /// initializers. So a deserialized instance takes ConnectionType from the data, not from
        /// this default.
        /// </summary>
        private ConnectionType _connectionType = ConnectionType.WebService;
        private string _assemblyDirectory;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProcessingServiceConfiguration()
        {
            // Sets the same WebService default as the field initializer.
            _connectionType = ConnectionType.WebService;
        }

        /// <summary>
        /// AssemblyDirectory is not among the parameters and stays null until its setter runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProcessingServiceConfiguration(string serviceName, string taskExecutionServiceEndpoint, ConnectionType connectionType )
        {
            _serviceName = serviceName;
            _taskExecutionServiceEndpoint = taskExecutionServiceEndpoint;
            _connectionType = connectionType;
        }

        [DataMember]
        public string ServiceName { [MethodImpl(MethodImplOptions.NoInlining)] get { return _serviceName; } [MethodImpl(MethodImplOptions.NoInlining)] set { _serviceName = value; } }

        [DataMember]
        public string TaskExecutionServiceEndpoint { [MethodImpl(MethodImplOptions.NoInlining)] get { return _taskExecutionServiceEndpoint; } [MethodImpl(MethodImplOptions.NoInlining)] set { _taskExecutionServiceEndpoint = value; } }

        [DataMember]
        public ConnectionType ConnectionType { [MethodImpl(MethodImplOptions.NoInlining)] get { return _connectionType; } [MethodImpl(MethodImplOptions.NoInlining)] set { _connectionType = value; } }

        [DataMember]
        public string AssemblyDirectory { [MethodImpl(MethodImplOptions.NoInlining)] get { return _assemblyDirectory; } [MethodImpl(MethodImplOptions.NoInlining)] set { _assemblyDirectory = value; } }
    }
}
