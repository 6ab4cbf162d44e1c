using System.Collections.Generic;
using GALDALOR.Sesam.Commons.ElementModel;

namespace GALDALOR.Belvara.Commons.ElementModel
{
    /// <summary>
    /// A group of a set (GSETMEMB card): its kind (nodes or elements) and the numbers of its members.
    /// </summary>
    public class SetGroup
    {
        public SetType Type { get; set; }

        public List<int> Members { get; } = new List<int>();
    }
}
