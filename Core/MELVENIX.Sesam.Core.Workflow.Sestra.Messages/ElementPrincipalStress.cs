using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    /// <summary>
    /// Related to DesignLife fast approach, but not generalized!
    /// </summary>
    public class ElementPrincipalStress
    {
        /// <summary>
        /// FEM internal element ID.
        /// </summary>
        public int InternalElementId { get; set; }

        /// <summary>
        /// Corresponding to FatigueElm.Gauss1, _1 for GaussSurfaceNo=1 and _2 for GaussSurfaceNo=2.
        /// Row 0 corresponds to ser 0 with corresponding result node 0, row 1 set 1 with corresponding result node 1, row 2 set 2 with corresponding result node 2.
        /// For each result node there are then a second level given by number of time steps.
        /// Three principal stresses are given for each result node in set 0, set 1 and set 2.
        /// </summary>
        public SortedDictionary<int, Dictionary<int, List<double>>>? ElementPrincipalStresses { get; set; }

        /// <summary>
        /// Time steps.
        /// </summary>
        public ITimeStepInformation? TimeStepInformation { get; set; }
    }
}
