using System;
using System.Collections;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ApplicationCore.Collections {
    /// <summary>
    /// A `BoundedStack` is a homogeneous container (i.e. contains items of the same type)
    /// that mimics a Stack (i.e. `Last-In, First-Out`) and has a fixed capacity (i.e. size).
    /// If the stack is full and a new item is pushed, then the bottommost item is discarded.
    /// </summary>
    /// <typeparam name="T">The type held by the internal buffer array.</typeparam>
    public class BoundedStack<T> : IEnumerable<T> {
        /// <summary>
        /// Circular buffer. Its length is the fixed capacity and never changes after construction.
        /// </summary>
        private readonly T[] internalBuffer;
        /// <summary>
        /// Number of live items, from 0 up to the buffer length.
        /// </summary>
        private int count;
        /// <summary>
        /// Index of the top item, or -1 before the first push and after Clear.
        /// </summary>
        private int last;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoundedStack{T}" /> class.
        /// </summary>
        /// <param name="size">Number of elements the internal buffer array must be able to hold..</param>
        public BoundedStack (int size) {
            // A negative size throws when the array is created. A size of 0 gives a buffer that no
            // push can store into.
            this.internalBuffer = new T [size];
            this.last = -1;
            this.count = 0;
        }

        public bool IsEmpty {
            get {
                return this.count == 0;
            }
        }

        /// <summary>
        /// Removes all elements from the <see cref="BoundedStack{T}" />.
        /// </summary>
        public void Clear () {
            // Only the indices are reset. Old references stay in the buffer until later pushes
            // overwrite them.
            this.last = -1;
            this.count = 0;
        }

        /// <summary>
        /// Returns an enumerator for a `zero-item` <see cref="BoundedStack{T}" />.
        /// </summary>
        /// <returns>An enumerator for a `zero-item` <see cref="BoundedStack{T}" />.</returns>
        public IEnumerator<T> GetEmptyEnumerator () {
            yield break;
        }

        /// <summary>
        /// Returns an enumerator from the `top-of-the-stack` to the `bottom-of-the-stack`.
        /// </summary>
        /// <returns>
        /// An enumerator from the `top-of-the-stack` to the `bottom-of-the-stack`.
        /// </returns>
        public IEnumerator<T> GetEnumerator () {
            // A last of -1 means nothing has been pushed since construction or Clear, so the empty
            // enumerator is used.
            if (this.last != -1) {
                return this.GetEnumeratorInternal ();
            }

            return this.GetEmptyEnumerator ();
        }

        /// <summary>
        /// Returns an enumerator from the `top-of-the-stack` to the `bottom-of-the-stack`.
        /// </summary>
        /// <returns>
        /// An enumerator from the `top-of-the-stack` to the `bottom-of-the-stack`.
        /// </returns>
        public IEnumerator<T> GetEnumeratorInternal () {
            // Walks down from the top and wraps from index 0 to the end of the buffer, with count
            // bounding the walk. Example: with capacity 3, pushing A, B, C and then D leaves the
            // buffer as [D, B, C] with last 0 and count 3, so enumeration yields D, C, B.
            int i = this.last;

            for (int n = 0; n < this.count; i--, n++) {
                if (i < 0) {
                    i = this.internalBuffer.Length - 1;
                }

                yield return this.internalBuffer [i];
            }
        }

        /// <summary>
        /// Returns the `top` item on the <see cref="BoundedStack{T}" />.
        /// </summary>
        /// <returns>The `top` item on the <see cref="BoundedStack{T}" />.</returns>
        public T Peek () {
            // Throws InvalidOperationException on an empty stack rather than returning a stale
            // slot.
            this.ThrowIfEmpty ();
            return this.internalBuffer [last];
        }

        /// <summary>
        /// Removes the `top` element from the <see cref="BoundedStack{T}" />.
        /// </summary>
        /// <returns>The removed `top` element from the <see cref="BoundedStack{T}" />.</returns>
        /// <exception cref="InvalidOperationException">If the <see cref="BoundedStack{T}" />
        /// is empty.</exception>
        public T Pop () {
            if (this.IsEmpty) {
                throw new InvalidOperationException ("Stack is empty");
            }

            T item = this.internalBuffer [this.last];
            // Moves the top down one slot, wrapping to the end of the buffer so that the item
            // below is still reached after an overwrite.
            this.last--;

            if (this.last < 0) {
                this.last = this.internalBuffer.Length - 1;
            }

            // Count never goes below zero.
            this.count = this.count == 0 ? 0 : this.count - 1;
            return item;
        }

        /// <summary>
        /// Pushes a new `value` at the top of the <see cref="BoundedStack{T}"/>.
        /// </summary>
        /// <param name="value">The `value` to push at the top of the stack.</param>
        public void Push (T value) {
            this.PushCore (value);
        }

        IEnumerator IEnumerable.GetEnumerator () {
            return this.GetEnumerator ();
        }

        /// <summary>
        /// The core implementation of pushing a new `value` at the top of the
        /// <see cref="BoundedStack{T}"/>.
        /// </summary>
        /// <param name="value">The value to be pushed at the top of the stack.</param>
        protected virtual void PushCore (T value) {
            // Plain push. Subclasses override PushCore to change how items are added.
            this.PushItem (value);
        }

        /// <summary>
        /// Pushes a new `item` at the top of the <see cref="BoundedStack{T}" /> as is.
        /// </summary>
        /// <param name="value">The element to be pushed at the top of the stack.</param>
        protected void PushItem (T value) {

            // Advances the top with wraparound. When the stack is full this lands on the oldest
            // slot, which is overwritten. Example: with capacity 3 and last 2, the next push
            // writes to index 0.
            this.last = this.last == -1 ? 0 : (this.last + 1) % this.internalBuffer.Length;
            this.internalBuffer [last] = value;

            // Count saturates at capacity, because the overwritten bottom item is gone.
            this.count = this.count == this.internalBuffer.Length ? this.internalBuffer.Length : this.count + 1;
        }

        /// <summary>
        /// Pushes a new `item` at the top of the <see cref="BoundedStack{T}" />
        /// making room for the new element if necessary.
        /// </summary>
        /// <param name="item">The element to be pushed at the top of the stack.</param>
        protected void PushUniqueItem (T item) {
            // Searches the live items, from the top down, for an item equal to the new one. If one is found,
            // the items above it shift down one place and the new item goes on top, so a repeated
            // push moves the item to the top without increasing count. Otherwise the item is
            // pushed normally.
            var index = -1;

            for (int i = this.last, n = 0; n < this.count; i--, n++) {
                if (i < 0) {
                    i = this.internalBuffer.Length - 1;
                }

                // Equals is called on the stored item, not on the argument.
                if (this.internalBuffer [i].Equals (item)) {
                    index = i;
                    break;
                }
            }

            if (index >= 0) {
                for (int i = index; i != this.last; i = (i + 1) % this.internalBuffer.Length) {
                    this.internalBuffer [i] = this.internalBuffer [(i + 1) % this.internalBuffer.Length];
                }

                this.internalBuffer [this.last] = item;
            } else {
                this.PushItem (item);
            }
        }

        private void ThrowIfEmpty () {
            if (this.IsEmpty) {
                throw new InvalidOperationException ("Stack is empty");
            }
        }
    }
}
