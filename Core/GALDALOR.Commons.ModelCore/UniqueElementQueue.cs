// Used by the notification workers.
namespace GALDALOR.Commons.ModelCore
{
    /// <summary>A thread-safe first-in first-out queue that holds each element at most once.</summary>
    public class UniqueElementQueue<T> : IEnumerable<T>
    {
        private readonly LinkedList<T> items = new();
        private readonly HashSet<T> members = new();

        /// <summary>Adds the element; false when it is already queued.</summary>
        public bool Enqueue(T item)
        {
            lock (items)
            {
                if (!members.Add(item))
                {
                    return false;
                }

                items.AddLast(item);
                return true;
            }
        }

        /// <summary>Takes the oldest element; default when the queue is empty.</summary>
        public T Dequeue()
        {
            lock (items)
            {
                if (items.Count == 0)
                {
                    return default;
                }

                var item = items.First.Value;
                items.RemoveFirst();
                members.Remove(item);
                return item;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (items)
            {
                return items.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A hash set whose operations lock.</summary>
    public class ThreadSafeHashSet<T> : IEnumerable<T>
    {
        private readonly HashSet<T> set = new();

        public bool Add(T item)
        {
            lock (set)
            {
                return set.Add(item);
            }
        }

        public bool Remove(T item)
        {
            lock (set)
            {
                return set.Remove(item);
            }
        }

        public bool Contains(T item)
        {
            lock (set)
            {
                return set.Contains(item);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (set)
            {
                return set.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
