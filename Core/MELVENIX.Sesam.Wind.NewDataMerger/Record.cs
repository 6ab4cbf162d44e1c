/*
 * Read-only list of doubles. The constructor copies the input, so later changes to the source do
 * not show here, and enumeration goes through Sequence's index-based enumerator. Null input
 * throws.
 */
using System.Collections;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Wind.NewDataMerger
{
    public class Record : Sequence<Record, double>, ICountAndIndexable<double>
    {
        private readonly IList<double> record;

        public Record(IEnumerable<double> record)
        {
            if (record == null)
            {
                throw new System.ArgumentNullException();
            }

            this.record = new List<double>(record);
        }

        public int Count => record.Count;

        public double this[int index] => record[index];

        public override IEnumerator<double> GetEnumerator() => new SequenceEnumerator(this);
    }
}
