using System.Runtime.Serialization;

namespace MELVENIX.Sesam.Commons.SesamCommands.GenericAnalysis;

/// <summary>
/// Container containing input and output the generic executable analysis
/// </summary>
[DataContract]
public class GenericAnalysisContext
{
    /// <summary>
    /// The executable to run
    /// </summary>
    [DataMember]
    public string Executable { get; set; }

    /// <summary>
    /// Arguments to be parsed to the executable
    /// </summary>
    [DataMember]
    public string Arguments { get; set; }

    /// <summary>
    /// Results of the execution
    /// </summary>
    [DataMember]
    public ExecutionResults Results { get; set; }

    /// <summary>
    /// Class to contain the details of the process execution output
    /// </summary>
    [DataContract]
    public class ExecutionResults
    {
        /// <summary>
        /// Execution output details
        /// </summary>
        [DataMember]
        public string Output { get; set; }


        /// <summary>
        /// Last exit value
        /// </summary>
        [DataMember]
        public int ExitCode { get; set; }
    }
}
