/*
 * Read-only contract for one screening element: checkpoint id, element number, node list and weld
 * normal line.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Json
{
    public interface ISifScreeningElementJson
    {
        public int CheckPointId { get; }
        public int Element {  get; }    
        public List<int> Nodes { get; }
        public WeldNormalLineJson WeldNormalLine { get; }
    }
}
