using System;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    /// <summary>
    /// Records whether or not a given item has been garbage collected.
    /// </summary>
    /// <typeparam name="T">Typeof object to be monitored.</typeparam>
    public class LeakMonitor<T>
    {
        /// <summary>
        /// Weak, so the monitor itself never keeps the item alive.
        /// </summary>
        readonly WeakReference reference;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="itemToWatch">Item that should be monitored.</param>
        public LeakMonitor(T itemToWatch)
        {
            reference = new WeakReference(itemToWatch);
        }

        /// <summary>
        /// Returns the object being monitored or null
        /// if not alive.
        /// </summary>
        public T Item
        {
            // For reference types this is null once the item is collected. For a value type T the
            // monitor holds a boxed copy, and casting a null target throws.
            get { return (T)reference.Target; }
        }

        /// <summary>
        /// Returns whether or not the item has been garbage collected.
        /// </summary>
        /// <returns>true if object is still alive or false</returns>
        public bool ItemIsAlive()
        {
            // Forces a full collection first, so true means something still references the item. A
            // variable holding the value from Item counts as such a reference.
            GC.Collect();
            GC.WaitForFullGCComplete();
            return reference.IsAlive;
        }
    }
}
