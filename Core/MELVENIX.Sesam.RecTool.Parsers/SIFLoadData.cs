/*
 * Carries one load record read from a loads interface file in a common shape: the force values,
 * the loaded element or node number, the load case, L1 and L2 for beam loads, and two flags that
 * say how to apply it.
 */
using MELVENIX.Sesam.SifApi.DataTypes;
using System.Collections.Immutable;

namespace MELVENIX.Sesam.RecTool.Parsers
{
    public struct SIFLoadData
    {
        public double[] force;
        public int entityno;
        public int lc;
        public double L1;
        public double L2;
        public bool isBeamLoad;
        public bool isMomentLoad;

        public SIFLoadData(double[] force, int entityno, int lc, double L1, double L2, bool isBeamLoad,
            bool isMomentLoad)
        {
            this.force = force;
            this.entityno = entityno;
            this.lc = lc;
            this.L1 = L1;
            this.L2 = L2;
            this.isBeamLoad = isBeamLoad;
            this.isMomentLoad = isMomentLoad;
        }
    }
}
