/*
 * Holds a service's name and a deduplicated list of named, versioned processing capabilities.
 * AddCapability is the only way to add entries, and Capabilities exposes the same list as
 * ITaskProcessingCapability values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace OBBEBEX.One.TaskExecution
{
    /// <summary>
    /// Captures the service's profile
    /// </summary>
    [DataContract]
    public class ServiceProfile
    {
        /// <summary>
        /// Only the capability list is a data member, so Name is not carried through data contract
        /// serialization.
        /// </summary>
        [DataMember]
        private List<ProcessingCapability> _capabilities;
        private string _name;

        internal ServiceProfile()
        {
            _capabilities = new List<ProcessingCapability>();
        }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public IEnumerable<ITaskProcessingCapability> Capabilities => _capabilities;

        /// <summary>
        /// DataContractSerializer does not run constructors, so after deserialization the list can
        /// be null; this check rebuilds it before use.
        /// </summary>
        public void AddCapability(string name, Version version)
        {
            if (_capabilities == null)
                _capabilities = new List<ProcessingCapability>();
            // Version's == compares values, so adding ("x", 1.0) twice keeps a single entry; the
            // same name with 2.0 adds a second.
            if (!_capabilities.Any(c => c.Name == name && c.SupportedVersion == version))
                _capabilities.Add(new ProcessingCapability(name, version));
        }

        public class ProcessingCapability : ITaskProcessingCapability
        {
            private string _name;
            private Version _version;

            public ProcessingCapability()
            {
            }

            public ProcessingCapability(string name, Version version)
            {
                _name = name;
                _version = version;
            }

            public string Name
            {
                get => _name;
                set => _name = value;
            }

            public Version SupportedVersion
            {
                get => _version;
                private set => _version = value;
            }

            public override bool Equals(object obj)
            {
                // Two capabilities with the same name and version compare equal here, which is
                // what Distinct and Contains rely on.
                return obj is ProcessingCapability c && c.Name == Name && Equals(c.SupportedVersion, SupportedVersion);
            }

            public override int GetHashCode()
            {
                // Equal name and version give equal hashes; a null part counts as 0 in the XOR.
                return (Name?.GetHashCode() ?? 0) ^ (SupportedVersion?.GetHashCode() ?? 0);
            }
        }
    }
}
