/*
 * Wraps an ordinary Dictionary and raises CollectionChanged with a Reset action after each change
 * made through the wrapper, so listeners re-read the whole collection instead of applying
 * item-level edits. Reads, enumeration, Keys and Values pass straight to the inner dictionary and
 * raise nothing. A nested counter behind BlockReentrancy tracks nesting depth for derived classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace GALDALOR.Sesam.Commons.ApplicationCore.Collections {
    public class ObservableDictionary<TK, TV> : IDictionary<TK, TV>,
                                          INotifyCollectionChanged {
        private readonly IDictionary<TK, TV> innerDictionary;

        private readonly SimpleMonitor monitor = new SimpleMonitor ();

        public ObservableDictionary () {
            this.innerDictionary = new Dictionary<TK, TV> ();
        }

        public ObservableDictionary (int capacity) {
            this.innerDictionary = new Dictionary<TK, TV> (capacity);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public TV this [TK k] {
            get {
                return this.innerDictionary [k];
            }
            set {
                // Assigning either adds or replaces, and Reset is raised in both cases, even when
                // the stored value is unchanged.
                this.innerDictionary [k] = value;
                this.RaiseReset ();
            }
        }

        public int Count {
            get { return this.innerDictionary.Count; }
        }

        public bool IsReadOnly {
            get { return this.innerDictionary.IsReadOnly; }
        }

        public ICollection<TK> Keys {
            get { return this.innerDictionary.Keys; }
        }

        public ICollection<TV> Values {
            get { return this.innerDictionary.Values; }
        }

        public void Add (TK k, TV v) {
            // Dictionary.Add throws for a duplicate key before RaiseReset runs, so a failed add
            // raises no event.
            this.innerDictionary.Add (k, v);
            this.RaiseReset ();
        }

        public void Clear () {
            this.innerDictionary.Clear ();
            this.RaiseReset ();
        }

        public bool Contains (KeyValuePair<TK, TV> item) {
            return this.innerDictionary.Contains (item);
        }

        public bool ContainsKey (TK k) {
            return this.innerDictionary.ContainsKey (k);
        }

        public void CopyTo (KeyValuePair<TK, TV> [] array, int arrayIndex) {
            this.innerDictionary.CopyTo (array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<TK, TV>> GetEnumerator () {
            return this.innerDictionary.GetEnumerator ();
        }

        public bool Remove (KeyValuePair<TK, TV> item) {
            var removed = this.innerDictionary.Remove (item);
            // Only an actual removal notifies; a missing key or a pair whose value differs leaves
            // listeners untouched.
            if (removed) {
                this.RaiseReset ();
            }
            return removed;
        }

        public bool Remove (TK k) {
            var removed = this.innerDictionary.Remove (k);
            if (removed) {
                this.RaiseReset ();
            }
            return removed;
        }

        public bool TryGetValue (TK k, out TV v) {
            return this.innerDictionary.TryGetValue (k, out v);
        }

        void ICollection<KeyValuePair<TK, TV>>.Add (KeyValuePair<TK, TV> item) {
            this.innerDictionary.Add (item);
            this.RaiseReset ();
        }

        /// <summary>
        /// Every change notification is a Reset with no item details, so a handler cannot tell
        /// which key changed and must refresh fully.
        /// </summary>
        private void RaiseReset () {
            this.OnCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Reset));
        }

        IEnumerator IEnumerable.GetEnumerator () {
            return this.GetEnumerator ();
        }

        /// <summary>
        /// Increments the monitor and returns it, so a using block around this call marks the
        /// dictionary busy until Dispose decrements it; nested calls stack because it is a count,
        /// not a flag.
        /// </summary>
        protected IDisposable BlockReentrancy () {
            this.monitor.Enter ();
            return this.monitor;
        }

        protected virtual void OnCollectionChanged (NotifyCollectionChangedEventArgs e) {
            // Copies the delegate to a local before the null check so a handler removed between
            // the check and the call cannot cause a null invocation.
            var handler = this.CollectionChanged;
            if (handler != null) {
                handler (this, e);
            }
        }

        [Serializable]
        private class SimpleMonitor : IDisposable {
            private int busyCount;

            public bool Busy {
                get {
                    return this.busyCount > 0;
                }
            }

            public void Dispose () {
                this.busyCount--;
            }

            public void Enter () {
                this.busyCount++;
            }
        }
    }
}
