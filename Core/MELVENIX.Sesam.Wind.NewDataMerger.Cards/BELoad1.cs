/*
 * Holds one element load card at one time step and keeps it as a flat list of doubles, built once
 * in the constructor. The list holds a fixed nine-value header followed by the values of the
 * TimeRecord. GetValues returns that live list, while ToArray returns a copy of it.
 */
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Cards
{
    public class BELoad1 : ICardWithTime
    {
        public BELoad1(int elementId, int loadType, int option, double position1, double position2, int station, TimeRecord record)
        {
            ElementId    = elementId;
            LoadType     = loadType;
            Option       = option;
            Position1    = position1;
            Position2    = position2;
            Station      = station;
            TimeRecord   = record;

            // Header layout: [0] time, [1] load type, [2] zero, [3] option, [4] element id, [5]
            // Position1, [6] Position2, [7] record count, [8] station. For example, a record with
            // three values gives twelve entries.
            values = new List<double>
            {
                 record.Time
                ,LoadType
                ,0
                ,Option
                ,ElementId
                ,Position1
                ,Position2
                ,TimeRecord.Record.Count
                ,Station
            };
            foreach(var v in record.Record)
            {
                values.Add(v);
            }

            Time = record.Time;
        }

        public int ElementId { get; private set; } = 0;

        public int LoadType { get; private set; } = 0;

        public int Option { get; private set; } = 0;

        public double Position1 { get; set; } = 0.0;
        /// <summary>
        /// This writes index 5 of the values list only; the Position1 property keeps its value.
        /// </summary>
        public void SetPosition1InValuesList(double position1)
        {
            values[5] = position1;
        }

        /// <summary>
        /// This writes index 6 of the values list only; the Position2 property keeps its value.
        /// </summary>
        public void SetPosition2InValuesList(double position2)
        {
            values[6] = position2;
        }

        public double Position2 { get; set; } = 0.0;

        public int Station { get; private set; } = 0;

        public TimeRecord TimeRecord { get; set; }

        public double Time { get; private set; }

        /// <summary>
        /// The list itself is returned, so a caller's edits show up in later ToArray results.
        /// </summary>
        public IList<double> GetValues()
        {
            return values;
        }

        public double[] ToArray()
        {
            return values.ToArray();
        }

        private readonly IList<double> values;
    }
}
