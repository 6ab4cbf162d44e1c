/*
 * Holds a segment number with a data count and its parameter list.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public class Segment
    {
        public int Iseg { get; set; }

        public int Nsegdat { get; set; }

        public List<IParams> SegmentData { get; set; }
    }
}
