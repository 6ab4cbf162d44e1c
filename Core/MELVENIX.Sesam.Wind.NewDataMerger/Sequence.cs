/*
 * Base for collections that expose Count and an indexer. SequenceEnumerator walks the sequence by
 * index, starting at -1 so that the first MoveNext moves to 0. Count is read on every MoveNext,
 * and Current is valid only after MoveNext has returned true.
 */
using System.Collections;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Wind.NewDataMerger
{
    public abstract class Sequence<T,U> : IEnumerable<U> where T : ICountAndIndexable<U>
    {
        public abstract IEnumerator<U> GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        protected class SequenceEnumerator : IEnumerator<U>
        {
            private readonly T sequence;
            private int index;

            public SequenceEnumerator(T sequence)
            {
                this.sequence = sequence;
                index = -1;
            }

            public U Current => sequence[index];

            object IEnumerator.Current => Current;

            public void Reset() => index = -1;

            public bool MoveNext()
            {
                ++index;
                return index < sequence.Count;
            }

            public void Dispose()
            {}
        }
    }
}
