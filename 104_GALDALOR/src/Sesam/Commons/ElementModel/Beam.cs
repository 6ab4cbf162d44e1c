using System.Linq;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// A beam element (BEAS, BTSS): a line through its nodes.
    /// </summary>
    public class Beam : Element
    {
        /// <summary>Node index pairs of the beam's segments, end to end.</summary>
        public override int[] GetLines(int llc = 0) =>
            Enumerable.Range(0, System.Math.Max(0, NodeIndices.Length - 1)).SelectMany(i => new[] { i, i + 1 }).ToArray();
    }
}
