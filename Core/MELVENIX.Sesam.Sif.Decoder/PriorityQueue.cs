using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// A simple priority queue.
    /// A node that is enqueued is placed last in the queue.
    /// ENsures that nodes that is not used for a while, will be the first to be dequeued.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PriorityQueue<T>
    {
        private readonly LinkedList<T> _list = new LinkedList<T>();

        public void Enqueue(T t)
        {
            _list.AddLast(t);
        }

        public void UpdateAndEnqueue(T t)
        {
            // Removes only the first equal node; duplicates added through Enqueue stay in the
            // queue.
            Remove(t);
            _list.AddLast(t);
        }

        /// <summary>
        /// Dequeue and Peek throw NullReferenceException when the queue is empty, because First is
        /// null.
        /// </summary>
        public T Dequeue()
        {
            T reval = _list.First.Value;
            _list.RemoveFirst();
            return reval;
        }

        public T Peek()
        {
            return _list.First.Value;
        }

        public bool Remove(T t)
        {
            return _list.Remove(t);
        }

        public int Count
        {
            get { return _list.Count; }
        }
    }
}
