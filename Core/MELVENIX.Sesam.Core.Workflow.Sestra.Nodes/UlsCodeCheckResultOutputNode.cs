using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.SifApi.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// Node to collect uls code check results
    /// </summary>
    public class UlsCodeCheckResultOutputNode : AnalysisNetworkNode, IDisposable
    {
        /// <summary>
        /// Disposing
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Complete the output
        /// </summary>
        /// <param name="ulsProcessingCompleted"></param>
        private void CompleteOutput(ResultCasesProcessingCompletedMessageUls ulsProcessingCompleted)
        {
        }

        /// <summary>
        /// Complete output
        /// </summary>
        /// <param name="ulsProcessingCompleted"></param>
        private void CompleteOutput(UlsCapacityModelProcessingCompletedMessage ulsProcessingCompleted)
        {
        }

        /// <summary>
        /// Output the uls code check
        /// </summary>
        /// <param name="codeCheckResult"></param>
        private void OutputCodeCheckResults(UlsCodeCheckResult codeCheckResult)
        {
        }

    }
}
