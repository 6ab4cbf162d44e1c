/*
 * Holds one node's boundary condition data: its node number, a degrees-of-freedom count and a list
 * of codes, which only this assembly can set.
 */
using System.Collections.Generic;

namespace GALDALOR.Belvara.Commons.ElementModel
{
    public class NodeBoundaryCondition
    {
        private int nodeNumber;
        private int degreesOfFreedom;
        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        private List<int> nodeBoundaryConditionCodes;

        public int NodeNumber { get => nodeNumber; internal set => nodeNumber = value; }
        public int DegreesOfFreedom { get => degreesOfFreedom; internal set => degreesOfFreedom = value; }
        public List<int> NodeBoundaryConditonCodes { get => nodeBoundaryConditionCodes; internal set => nodeBoundaryConditionCodes = value; }
    }
}
