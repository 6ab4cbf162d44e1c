/*
 * Wraps a native map from strings to table-of-contents objects behind IDictionary, so managed code
 * can read and edit it through a handle. The static constructor looks up the native map, its const
 * iterator and its key/value pair type in the shared type library, and binds their methods to
 * static fields. Every instance member then walks or edits the map by passing the handle, or an
 * iterator value, to those bound calls. Entries cross the boundary as native pairs:
 * CppKeyValuePair builds one for insertion, and CreateKeyValuePair reads the key and value back
 * out. Whether the wrapper owns the handle decides both whether Dispose destroys the map and
 * whether mutating calls are allowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using MELVENIX.Sesam.Marshalling;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.IO;

namespace MELVENIX.Sesam.SifApi.IO.Wrapper
{
    /// <summary>
    /// Each instance either builds a new native map from managed pairs and owns it, or wraps an
    /// existing handle with ownership chosen by the caller.
    /// </summary>
    internal class CppMapstring_ITableOfContentsint : IDictionary<string,ITableOfContents<int>>, IDisposable
    {
        /// <summary>
        /// Bound native calls shared by all instances and nested classes. The static constructor
        /// sets them once, and each takes a map handle or an iterator value as its first argument.
        /// </summary>
        private static CppInvokableMethod _begin;
        private static CppInvokableMethod _end;
        private static CppInvokableMethod _add;
        private static CppInvokableMethod _dereference;
        private static CppInvokableMethod _increment;
        private static CppInvokableMethod _constructor;
        private static CppInvokableMethod _destructor;
        /// <summary>
        /// Native map address passed to every bound call. The nested enumerator and key and value
        /// collections read it directly.
        /// </summary>
        internal long handle;
        /// <summary>
        /// True when this wrapper owns the map. Dispose destroys the map only in that case, and
        /// IsReadOnly is the negation of this flag.
        /// </summary>
        bool deleteHandle;

        /// <summary>
        /// Has no body, but calling it still runs the static constructor if it has not run yet,
        /// which binds all native methods before first use.
        /// </summary>
        static internal void EnsureRegistered(){}
        static CppMapstring_ITableOfContentsint()
        {
            // The lookup is by the full native type name, so this string must match the library's
            // entry exactly.
            CppType type = ModuleInitializer.typeLibrary.GetTypeFromCppTypeName(
            "class std::map<class std::basic_string<char,struct std::char_traits<char>,class std::allocator<char> >,class std::shared_ptr<class MELVENIX::Sesam::SifApi::IO::ITableOfContents>,struct std::less<class std::basic_string<char,struct std::char_traits<char>,class std::allocator<char> > >,class std::allocator<struct std::pair<class std::basic_string<char,struct std::char_traits<char>,class std::allocator<char> > const ,class std::shared_ptr<class MELVENIX::Sesam::SifApi::IO::ITableOfContents> > > >");
            _begin = type.GetNamedMethod("begin", 1).CreateInvokableMethod();
            _end = type.GetNamedMethod("end", 1).CreateInvokableMethod();
            _add = type.GetNamedMethod("Add", 0).CreateInvokableMethod();
            
            // Iteration uses the map's const iterator type: begin and end return iterator values,
            // __Dereference__ returns the pair at an iterator, and __PreInc__ advances it.
            CppType iteratorType = ModuleInitializer.typeLibrary.GetTypeFromCppTypeName(
            "class std::_Tree_const_iterator<class std::_Tree_val<struct std::_Tree_simple_types<struct std::pair<class std::basic_string<char,struct std::char_traits<char>,class std::allocator<char> > const ,class std::shared_ptr<class MELVENIX::Sesam::SifApi::IO::ITableOfContents> > > > >");
            _dereference = iteratorType.GetNamedMethod("__Dereference__", 0).CreateInvokableMethod();
            _increment = iteratorType.GetNamedMethod("__PreInc__", 0).CreateInvokableMethod();
            _constructor = type.GetNamedMethod("__Map__", 0).CreateInvokableMethod();
            _destructor = type.CreateDestructor();
            
            // The pair accessors read the key (First) and value (Second) out of a dereferenced
            // element, and Tuple builds new pairs for Add.
            var pairType = ModuleInitializer.typeLibrary.GetTypeFromCppTypeName(
            "struct std::pair<class std::basic_string<char,struct std::char_traits<char>,class std::allocator<char> > const ,class std::shared_ptr<class MELVENIX::Sesam::SifApi::IO::ITableOfContents> >");
            _first = pairType.GetNamedMethod("First", 0).CreateInvokableMethod();
            _second = pairType.GetNamedMethod("Second", 0).CreateInvokableMethod();
            _pairConstructor = pairType.GetNamedMethod("Tuple", 0).CreateInvokableMethod();
            _pairDestructor = pairType.CreateDestructor();
            _size = type.GetNamedMethod("size", 0).CreateInvokableMethod();
            _find = type.GetNamedMethod("find", 1).CreateInvokableMethod();
            _erase = type.GetNamedMethod("erase", 0).CreateInvokableMethod();
            _clear = type.GetNamedMethod("clear", 0).CreateInvokableMethod();
        }
        /// <summary>
        /// Reads the key as a managed string and wraps the value taken from the pair at handle.
        /// When transferMemoryOwnership is true, the pair is destroyed after both reads. Every call
        /// in this class passes false, because the pair still belongs to the map.
        /// </summary>
        internal static KeyValuePair<string,ITableOfContents<int>> CreateKeyValuePair(long handle, bool transferMemoryOwnership)
        {
            var first = CppString.StringFromHandle(_first.Invoke(handle), false);
            var second = CppClassHandler<ITableOfContents<int>>.CreateFromHandle(_second.Invoke(handle));
            if (transferMemoryOwnership)
                _pairDestructor.Invoke(handle);
            return new KeyValuePair<string,ITableOfContents<int>>(first, second);
        }
        /// <summary>
        /// A lazy iterator: begin and end are fetched only when enumeration starts. Each step
        /// dereferences the current iterator and converts the pair. An empty map has begin equal to
        /// end and yields nothing.
        /// </summary>
        internal static IEnumerable<KeyValuePair<string,ITableOfContents<int>>> CreateEnumerableForReference(long handle)
        {
            var dereferencedHandle = _begin.Invoke(handle);
            var end = _end.Invoke(handle);
            for (var it = dereferencedHandle; it != end; it = _increment.Invoke(it))
                yield return CreateKeyValuePair(_dereference.Invoke(it), false);
        }
        /// <summary>
        /// Constructs an empty native map, then inserts each managed pair through a temporary
        /// native pair that is destroyed right after its Add call. The caller owns the returned
        /// handle.
        /// </summary>
        internal static long CreateHandle(IEnumerable<KeyValuePair<string,ITableOfContents<int>>> enumerable)
        {
            var handle = _constructor.Invoke();
            foreach (var iter in enumerable)
            {
                using (var pair = new CppKeyValuePair(iter))
                    _add.Invoke(handle, pair.GetHandle());
            }
            return handle;
        }

        /// <summary>
        /// A temporary native pair for one managed entry. Callers wrap it in using, so the native
        /// pair is destroyed once it has been handed to the map.
        /// </summary>
        internal class CppKeyValuePair : IDisposable
        {
            private long handle;
            internal CppKeyValuePair(KeyValuePair<string,ITableOfContents<int>> value)
            {
                var key = value.Key;
                var keyHandle = CppString.HandleFromString(key);
                // The managed value is wrapped for native use. If the wrapper is disposable, it is
                // disposed as soon as the pair has been constructed from its handle.
                var valueWrapper = CppInterfaceHandler<ITableOfContents<int>>.WrapInterface(value.Value);
                using (valueWrapper as IDisposable)
                {
                    var valueHandle = CppInterfaceHandler<ITableOfContents<int>>.GetHandle(valueWrapper);
                    handle = _pairConstructor.Invoke(keyHandle, valueHandle);
                }
            }
            internal long GetHandle()
            {
                return handle;
            }
            public void Dispose()
            {
                _pairDestructor.Invoke(handle);
            }
        }
        
        /// <summary>
        /// Builds a new native map and, by default, owns it, so Dispose will destroy it.
        /// </summary>
        internal CppMapstring_ITableOfContentsint(IEnumerable<KeyValuePair<string,ITableOfContents<int>>> enumerable, bool deleteHandle = true)
        {
            this.deleteHandle = deleteHandle;
            this.handle = CreateHandle(enumerable);
        }
        /// <summary>
        /// Copies every entry into a managed list by walking the native map once.
        /// </summary>
        public static implicit operator List<KeyValuePair<string,ITableOfContents<int>>>(CppMapstring_ITableOfContentsint container)
        {
            return CreateEnumerableForReference(container.handle).ToList();
        }
        
        /// <summary>
        /// Wraps an existing native map. Passing false for deleteHandle leaves destruction to the
        /// map's creator and makes this wrapper read-only.
        /// </summary>
        internal CppMapstring_ITableOfContentsint(long handle, bool deleteHandle)
        {
            this.handle = handle;
            this.deleteHandle = deleteHandle;
        }
        
        /// <summary>
        /// Succeeds only for instances of this wrapper. Any other collection type throws instead of
        /// being converted.
        /// </summary>
        internal static long GetHandle(IEnumerable<KeyValuePair<string,ITableOfContents<int>>> collection)
        {
            if (collection is CppMapstring_ITableOfContentsint cppCollection)
                return cppCollection.handle;
            else
                throw new Exception("Unable to cast collection to CppMapstring_ITableOfContentsint");
        }
        
        /// <summary>
        /// Destroys the native map only when this wrapper owns it. A borrowed handle stays alive.
        /// </summary>
        public void Dispose()
        {
            if (deleteHandle) _destructor.Invoke(handle);
        }
        public IEnumerator<KeyValuePair<string,ITableOfContents<int>>> GetEnumerator()
        {
            return new CppMapstring_ITableOfContentsintEnumerator(handle);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Uses end as the not-started marker, so the first MoveNext jumps to begin and later calls
        /// increment.
        /// </summary>
        internal class CppMapstring_ITableOfContentsintEnumerator : IEnumerator<KeyValuePair<string,ITableOfContents<int>>>
        {
            private long handle;
            private long it;
            private long end;
            internal CppMapstring_ITableOfContentsintEnumerator(long handle)
            {
                this.handle = handle;
                this.end = _end.Invoke(handle);
                this.it = end;
            }
            public KeyValuePair<string,ITableOfContents<int>> Current
            {
                get
                {
                    return CreateKeyValuePair(_dereference.Invoke(it), false);
                }
            }
            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }
            public void Dispose()
            {
            }

            /// <summary>
            /// On an empty map begin equals end, so the first call returns false. Because end also
            /// marks the not-started state, a call made after the last element starts over from
            /// begin.
            /// </summary>
            public bool MoveNext()
            {
                if (it == end)
                    it = _begin.Invoke(handle);
                else
                    it = _increment.Invoke(it);
                return it != end;
            }

            /// <summary>
            /// Setting it back to end makes the next MoveNext fetch begin again.
            /// </summary>
            public void Reset()
            {
                it = end;
            }
        }

        /// <summary>
        /// The native size is cast to int.
        /// </summary>
        public int Count {
            get  => (int)_size.Invoke(handle);
        }
        public bool IsReadOnly {
            get  => !deleteHandle;
        }
        private static CppInvokableMethod _first;
        private static CppInvokableMethod _second;
        private static CppInvokableMethod _pairConstructor;
        private static CppInvokableMethod _pairDestructor;
        private static CppInvokableMethod _size;
        private static CppInvokableMethod _find;
        private static CppInvokableMethod _erase;
        private static CppInvokableMethod _clear;
        /// <summary>
        /// Throws on a read-only wrapper. Otherwise it builds a temporary native pair, passes it to
        /// the native Add, and then destroys the pair.
        /// </summary>
        public void Add(KeyValuePair<string,ITableOfContents<int>> item)
        {
            if (IsReadOnly)
                throw new Exception("Dictionary is ReadOnly");
            using (var pair = new CppKeyValuePair(item))
                _add.Invoke(handle, pair.GetHandle());
        }
        public void Add(string key, ITableOfContents<int> value)
        {
            Add(new KeyValuePair<string,ITableOfContents<int>>(key, value));
        }
        /// <summary>
        /// The key is present when find returns an iterator other than end.
        /// </summary>
        public bool ContainsKey(string key)
        {
            long keyHandle = CppString.HandleFromString(key);
            return _find.Invoke(handle, keyHandle) != _end.Invoke(handle);
        }
        /// <summary>
        /// When read-only, returns false without touching the map. Otherwise the native erase
        /// result goes through Convert.ToBoolean, so any nonzero result reads as true.
        /// </summary>
        public bool Remove(string key)
        {
            if (IsReadOnly)
                return false;
            long keyHandle = CppString.HandleFromString(key);
            return Convert.ToBoolean(_erase.Invoke(handle, keyHandle));
        }
        /// <summary>
        /// Matches by key only; the value in item is not compared.
        /// </summary>
        public bool Remove(KeyValuePair<string,ITableOfContents<int>> item)
        {
            return Remove(item.Key);
        }
        /// <summary>
        /// Makes one find call. A miss is detected by comparing the result with end; a hit wraps
        /// the Second of the dereferenced pair.
        /// </summary>
        public bool TryGetValue(string key, [MaybeNullWhen(false)] out ITableOfContents<int> value)
        {
            long keyHandle = CppString.HandleFromString(key);
            long it = _find.Invoke(handle, keyHandle);
            if (it == _end.Invoke(handle))
            {
                value = default;
                return false;
            }
            else
            {
                value = CppClassHandler<ITableOfContents<int>>.CreateFromHandle(_second.Invoke(_dereference.Invoke(it)));
                return true;
            }
        }
        public void Clear()
        {
            if (IsReadOnly)
                throw new Exception("Dictionary is ReadOnly");
            _clear.Invoke(handle);
        }
        /// <summary>
        /// Matches the value with == on an interface type, which compares references.
        /// </summary>
        public bool Contains(KeyValuePair<string,ITableOfContents<int>> item)
        {
            return TryGetValue(item.Key, out var value) && value == item.Value;
        }
        /// <summary>
        /// Example: with Count 3, array length 5 and arrayIndex 3, the check 3 &gt; 5 - 3 throws
        /// before anything is written.
        /// </summary>
        public void CopyTo(KeyValuePair<string,ITableOfContents<int>>[] array, int arrayIndex)
        {
            if (arrayIndex < 0)
                throw new ArgumentOutOfRangeException("The starting array index cannot be negative.");
            if (Count > array.Length - arrayIndex)
                throw new ArgumentException("The destination array has fewer elements than the collection.");
            var dereferencedHandle = _begin.Invoke(handle);
            var end = _end.Invoke(handle);
            for (var it = dereferencedHandle; it != end; it = _increment.Invoke(it)) {
                array[arrayIndex++] = CreateKeyValuePair(_dereference.Invoke(it), false);
            }
        }
        public ITableOfContents<int> this[string key]{
            get {
                if (TryGetValue(key, out var value))
                    return value;
                else
                    throw new KeyNotFoundException();
            }
            // Read-only wrappers throw NotSupportedException here, while Add throws a plain
            // Exception. A replace is done as remove-then-add, so the key ends up holding the new
            // value.
            set {
                if (IsReadOnly)
                    throw new NotSupportedException("Dictionary is ReadOnly");
                if (ContainsKey(key))
                    Remove(key);
                Add(key, value);
            }
        }
        /// <summary>
        /// Returns a live view over this map rather than a snapshot, so its contents follow later
        /// changes.
        /// </summary>
        public ICollection<string> Keys {
            get  => new KeyCollection(this);
        }
        /// <summary>
        /// Every mutating member throws NotSupportedException. Count and Contains delegate to the
        /// dictionary, and listing walks the native map directly.
        /// </summary>
        internal sealed class KeyCollection : ICollection<string>
        {
            private readonly CppMapstring_ITableOfContentsint _dictionary;
            internal KeyCollection(CppMapstring_ITableOfContentsint dictionary)
            {
                _dictionary = dictionary;
            }
            public int Count => _dictionary.Count;
            public bool IsReadOnly => _dictionary.IsReadOnly;
            public void Add(string item) => throw new NotSupportedException();
            public void Clear() => throw new NotSupportedException();
            public bool Contains(string item) => _dictionary.ContainsKey(item);
            public void CopyTo(string[] array, int arrayIndex)
            {
                if (arrayIndex < 0)
                    throw new ArgumentOutOfRangeException("The starting array index cannot be negative.");
                if (Count > array.Length - arrayIndex)
                    throw new ArgumentException("The destination array has fewer elements than the collection.");
                // Begin and end are taken from the dictionary's current handle, and each key is
                // read from the First of its dereferenced pair.
                var dereferencedHandle = _begin.Invoke(_dictionary.handle);
                var end = _end.Invoke(_dictionary.handle);
                for (var it = dereferencedHandle; it != end; it = _increment.Invoke(it)) {
                    array[arrayIndex++] = CppString.StringFromHandle(_first.Invoke(_dereference.Invoke(it)), false);
                }
            }
            public bool Remove(string item) => throw new NotSupportedException();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
            public IEnumerator<string> GetEnumerator()
            {
                var dereferencedHandle = _begin.Invoke(_dictionary.handle);
                var end = _end.Invoke(_dictionary.handle);
                for (var it = dereferencedHandle; it != end; it = _increment.Invoke(it))
                    yield return CppString.StringFromHandle(_first.Invoke(_dereference.Invoke(it)), false);
            }
        }
        /// <summary>
        /// Like Keys, this is a live view over the native map.
        /// </summary>
        public ICollection<ITableOfContents<int>> Values {
            get  => new ValueCollection(this);
        }
        internal sealed class ValueCollection : ICollection<ITableOfContents<int>>
        {
            private readonly CppMapstring_ITableOfContentsint _dictionary;
            internal ValueCollection(CppMapstring_ITableOfContentsint dictionary)
            {
                _dictionary = dictionary;
            }
            public int Count => _dictionary.Count;
            public bool IsReadOnly => _dictionary.IsReadOnly;
            public void Add(ITableOfContents<int> item) => throw new NotSupportedException();
            public void Clear() => throw new NotSupportedException();
            /// <summary>
            /// A linear scan that compares references with ==, since values are not indexed.
            /// </summary>
            public bool Contains(ITableOfContents<int> item)
            {
                foreach (var value in this)
                    if (value == item)
                        return true;
                return false;
            }
            public void CopyTo(ITableOfContents<int>[] array, int arrayIndex)
            {
                if (arrayIndex < 0)
                    throw new ArgumentOutOfRangeException("The starting array index cannot be negative.");
                if (Count > array.Length - arrayIndex)
                    throw new ArgumentException("The destination array has fewer elements than the collection.");
                // Uses the same bounds checks as the dictionary's CopyTo, then wraps the Second of
                // each pair in map order.
                var dereferencedHandle = _begin.Invoke(_dictionary.handle);
                var end = _end.Invoke(_dictionary.handle);
                for (var it = dereferencedHandle; it != end; it = _increment.Invoke(it)) {
                    array[arrayIndex++] = CppClassHandler<ITableOfContents<int>>.CreateFromHandle(_second.Invoke(_dereference.Invoke(it)));
                }
            }
            public bool Remove(ITableOfContents<int> item) => throw new NotSupportedException();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
            public IEnumerator<ITableOfContents<int>> GetEnumerator()
            {
                var dereferencedHandle = _begin.Invoke(_dictionary.handle);
                var end = _end.Invoke(_dictionary.handle);
                for (var it = dereferencedHandle; it != end; it = _increment.Invoke(it))
                    yield return CppClassHandler<ITableOfContents<int>>.CreateFromHandle(_second.Invoke(_dereference.Invoke(it)));
            }
        }
        // Conversions to dictionary types (for use in contexts expecting dictionaries)
        public static implicit operator SortedDictionary<string,ITableOfContents<int>>(CppMapstring_ITableOfContentsint container)
        {
            // Copies the entries, so later changes to the native map do not show in the returned
            // dictionary.
            return new SortedDictionary<string,ITableOfContents<int>>(container);
        }
        public static implicit operator Dictionary<string,ITableOfContents<int>>(CppMapstring_ITableOfContentsint container)
        {
            return new Dictionary<string,ITableOfContents<int>>(container);
        }
    }
}
