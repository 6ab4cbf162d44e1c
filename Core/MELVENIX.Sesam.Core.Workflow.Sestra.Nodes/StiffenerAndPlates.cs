/*
 * Pairs a stiffener with its plates. new() starts with an empty plate list, but default leaves
 * Plates null.
 */
using MELVENIX.Sesam.Sif.Json;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    public struct StiffenerAndPlates
    {
        public EntStiffener Stiffener;
        public List<EntPlate> Plates;

        public StiffenerAndPlates()
        {
            Stiffener = null;
            Plates = [];
        }
    }
}
