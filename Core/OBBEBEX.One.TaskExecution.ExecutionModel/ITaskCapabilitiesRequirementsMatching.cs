using System.Collections.Generic;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies how to match requirement to capabilities
    /// </summary>
    public interface ITaskCapabilitiesRequirementsMatching
    {
        /// <summary>
        /// Matches capabilities to requirements
        /// </summary>
        /// <param name="capabilities">List of capabilities</param>
        /// <returns>true if capabilities meet and match requirements, false otherwise</returns>
        bool MatchCapabilitiesWithRequirements(IEnumerable<ITaskProcessingCapability> capabilities);
    }
}
