using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// Provides the input contract for running ULS code checks within the SESTRA workflow.
    /// </summary>
    public interface IUlsRunCheckInput
    {
        /// <summary>
        /// Gets the unique identifier for the current run.
        /// </summary>
        string RunId { get; }

        /// <summary>
        /// Gets or sets the resulting output configuration.
        /// </summary>
        ResultOutputConfiguration ResultOutputConfiguration { get; set; }

        /// <summary>
        /// Enables providing a collection of external load case ids 
        /// or load case names (if defined for a load case).
        /// For each defined external load case id / load case name, 
        /// we need get a way to obtain a list of SESTRA load cases.
        /// </summary>
        IEnumerable<StringOrNumber> LoadCasesExternal { get; }

        /// <summary>
        /// Starting time of time period for running code check
        /// </summary>
        public double TimeStart { get; }

        /// <summary>
        /// End time of time period for running code check
        /// </summary>
        public double TimeEnd { get; }
    }
}
