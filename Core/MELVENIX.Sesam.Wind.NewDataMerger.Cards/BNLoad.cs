/*
 * Holds one node load card at one time step and stores it as a flat list of doubles. The list has
 * a six-value header followed by the record's values, and ToArray returns a copy of it.
 */
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Cards
{
    public class BNLoad : ILoadCard, ICardWithTime, ICardWithNode
    {
        private readonly IList<double> values;

        public BNLoad(int nodeNumber, int loadType, TimeRecord record)
        {
            NodeNumber   = nodeNumber;
            LoadType     = loadType;
            TimeRecord   = record;
            // Header layout: [0] time, [1] load type, [2] zero, [3] zero, [4] node number, [5]
            // record count. The list is filled once here, so later changes to NodeNumber or Time
            // don't reach ToArray.
            values = new List<double>
            {
                 record.Time
                ,LoadType
                ,0
                ,0
                ,NodeNumber
                ,TimeRecord.Record.Count
            };
            foreach(var v in record.Record)
            {
                values.Add(v);
            }
            Time = record.Time;
        }

        public int NodeNumber { get; set; } = CommonBnDispl.UndefinedNodeNo;

        public int LoadType { get; init; } = 0;

        public TimeRecord TimeRecord { get; init; }

        public double Time { get; set; }

        public double[] ToArray()
        {
            return values.ToArray();
        }
    }
}
