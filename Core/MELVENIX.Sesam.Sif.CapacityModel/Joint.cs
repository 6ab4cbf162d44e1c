/*
 * Holds IJoint data as plain settable properties: ids, a name, double arrays, and element and
 * brace lists. Nothing is validated, and arrays and lists stay null until assigned.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class Joint : IJoint
    {
        public int nodeid {get; set;}
        public int nodeExtid { get; set; }
        public string Name { get; set; }

        public double[] xyzn1 { get; set; }
        public double[] xyzn2 { get; set; }

        public List<int> ElementsAtNode { get; set; }

        public List<int> BracesAtNode { get; set; }
        public int[] globalchordid { get; set; }
    }
}
