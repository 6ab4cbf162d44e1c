using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Core;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// A network node that receive element displacement history requests and gives the requested time data
    /// </summary>
    public class SifFileElementDisplacementHandlingNode : AnalysisNetworkNode, IDisplacementResultSource
    {
        /// <summary>
        /// The field is static, so one lock object is shared by every instance of this node, not
        /// one per instance.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// Get all blocked elements from the Sif analysis data
        /// </summary>
        /// <returns></returns>
        public IEnumerable<int> GetBlockedElements()
        {
            yield return 0;
        }

        /// <summary>
        /// Get the time history of element displacements
        /// </summary>
        /// <param name="elementId"></param>
        /// <param name="timeStart"></param>
        /// <param name="timeEnd"></param>
        /// <returns></returns>
        public IEnumerable<(Rdresref, List<INodeDisplacement>)> GetElementDisplacementHistory(int elementId, double timeStart, double timeEnd)
        {
            yield return (null, null);
        }

        /// <summary>
        /// Neutral API: Get element displacements from a result case for the requested elements
        /// </summary>
        /// <param name="resultCase"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public (Rdresref, IEnumerable<(int, List<INodeDisplacement>)>) GetElementDisplacements(int resultCase, IEnumerable<int> elements)
        {
            return (null, null);
        }

        /// <summary>
        /// Get the internal node number from the external node number
        /// </summary>
        /// <param name="externalNodeId"></param>
        /// <returns></returns>
        public int GetInternalNodeId(int externalNodeId)
        {
            return 0;
        }

        /// <summary>
        /// Get the number of time steps that can be requested
        /// </summary>
        /// <returns></returns>
        public int GetNumberOfTimeSteps()
        {
            return 0;
        }

        /// <summary>
        /// Get the result cases within an interval
        /// </summary>
        /// <param name="timeStart"></param>
        /// <param name="timeEnd"></param>
        /// <returns></returns>
        public IEnumerable<int> GetResultCases(double timeStart, double timeEnd)
        {
            yield return 0;
        }

        /// <summary>
        /// Process the result file
        /// </summary>
        /// <param name="input">The result file uri, i.e. a local file uri which must exist prior to call</param>
        public void ProcessResultFile(SestraElementDisplacementPipelineInput input)
        {
        }

        /// <summary>
        /// Get file size of the temporary file size for this pipeline
        /// </summary>
        /// <returns></returns>
        public long GetTemporaryFileSizeBytes()
        {
            return 0L;
        }

        /// <summary>
        /// Clean up any temporary files that may have been generated
        /// </summary>
        public void CleanUpFiles()
        {
        }

        /// <summary>
        /// Append displacement from the RVNODDIS card
        /// </summary>
        /// <param name="nodeDisp"></param>
        /// <param name="ires"></param>
        /// <param name="node"></param>
        private void AppendDisplacementFromRVNODDISCard(List<INodeDisplacement> nodeDisp, int ires, int node)
        {
        }

        /// <summary>
        /// Get the element properties
        /// </summary>
        /// <param name="elementId"></param>
        /// <param name="elementType"></param>
        /// <param name="gelth"></param>
        /// <param name="misosel"></param>
        /// <param name="gcoords"></param>
        /// <param name="gelmnt1"></param>
        /// <returns></returns>
        private MELVENIX.Sesam.Core.Workflow.Sestra.Messages.SestraElementProperties GetSestraElementProperties(
                int elementId, int elementType, MELVENIX.Sesam.SifApi.DataTypes.Gelth gelth,
                MELVENIX.Sesam.SifApi.DataTypes.Misosel misosel, List<MELVENIX.Sesam.SifApi.DataTypes.Gcoord> gcoords, 
                MELVENIX.Sesam.SifApi.DataTypes.Gelmnt1 gelmnt1, double conversionFactorLength,
                double conversionFactorForce)
        {
            return null;
        }

        /// <summary>
        /// Read all model data
        /// </summary>
        /// <param name="input"></param>
        private void ReadAllModelData(SestraElementDisplacementPipelineInput input)
        {
        }

        /// <summary>
        /// Cache the time series data
        /// </summary>
        private void CacheTimeSeriesData()
        {
        }

        /// <summary>
        /// Read all SIF data from one Sif file
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private List<ISifData> ReadAll(string name)
        {
           return null;
        }
    }
}
