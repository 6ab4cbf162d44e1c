/*
 * Refers to an object in the relational tree by Guid, or by a path string before loading, and
 * caches the object it resolves to in Value. Resolve looks the object up from the root of the
 * source: by path when one is set, otherwise by Id. A successful path lookup swaps the path for
 * the object's Id. Equality and hashing use the path while one is set and the Id otherwise, so two
 * references stay consistent across resolution. Because this is a struct, Resolve changes only the
 * instance it is called on.
 */
using System;
using System.Resources;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// Reference to a <see cref="IRelationalObject"/> of type <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">A type of the referencable object.</typeparam>
    [DataContract]
    public struct Reference<T> : IReference where T : class, IReferencable<Guid>
    {
        private Guid id;

        public Reference(T value)
            : this()
        {
            this.Value = value;
            // A null value gives an empty Id, which TryResolveById treats as pointing to nothing.
            this.Id = value == null ? Guid.Empty : value.GetReference();
            this.Path = null;
        }

        /// <summary>
        /// Keeps only the path; Id stays empty and Value null until Resolve looks the object up by
        /// path.
        /// </summary>
        public Reference(StringWrapper path)
            : this()
        {
            this.Id = Guid.Empty;
            this.Path = path.Value;
            this.Value = null;
        }

        [DataMember]
        [XmlText]
        public Guid Id
        {
            get
            {
                return id;
            }

            // Setting Id, including through the Parse helpers, discards any path, so later
            // resolution goes by Id.
            set
            {
                // if Id member is changed, path should not be used
                this.Path = null;
                id = value;
            }
        }

        [XmlIgnore]
        public T Value { get; private set; }

        [XmlIgnore]
        public string Path { get; private set; }

        object IReference.Value
        {
            get { return this.Value; }
        }

        [XmlIgnore]
        public bool HasValue
        {
            get
            {
                return Value != null;
            }
        }

        public static implicit operator T(Reference<T> reference)
        {
            return reference.Value;
        }

        public static implicit operator Reference<T>(T value)
        {
            return new Reference<T>(value);
        }

        public static implicit operator Reference<T>(StringWrapper value)
        {
            return new Reference<T>(value);
        }

        public static Reference<T> Parse(string input)
        {
            return new Reference<T> { Id = Guid.Parse(input) };
        }

        public static IReference Parse(Type type, string input)
        {
            // The type must have a parameterless construction path, as any struct does; Id is then
            // set through the interface on the created instance.
            var result = (IReference)Activator.CreateInstance(type);
            result.Id = Guid.Parse(input);
            return result;
        }

        public static Reference<T> Parse(Guid id)
        {
            return new Reference<T> { Id = id };
        }

        public override bool Equals(object obj)
        {
            Reference<T> other;
            if (obj is Reference<T>)
            {
                other = ((Reference<T>)obj);
            }
            else
            {
                return false;
            }

            // Path is used before loading
            if (!String.IsNullOrWhiteSpace(this.Path) || !String.IsNullOrWhiteSpace(other.Path))
            {
                return String.Equals(this.Path, other.Path);
            }

            return Id.Equals(other.Id);
        }

        public override int GetHashCode()
        {
            // Mirrors Equals: the path is hashed while one is set and the Id otherwise, so
            // references that are equal also hash alike.
            if (String.IsNullOrWhiteSpace(Path))
            {
                return Id.GetHashCode();
            }

            return StringExtensions.GetHashCode(Path, true).Int;
        }

        /// <summary>
        /// Gets the type of the referenced object.
        /// </summary>
        /// <returns>Type of the referenced object.</returns>
        public Type GetReferencedType()
        {
            return typeof(T);
        }

        /// <summary>
        /// The return value reports whether a lookup changed anything. It is false right away when
        /// the reference is already resolved by Id, meaning no path, a Value and a non-empty Id.
        /// </summary>
        public bool Resolve(IRelationalObject source)
        {
            if (String.IsNullOrWhiteSpace(Path) && Value != null && Id != Guid.Empty)
            {
                return false;
            }

            if (String.IsNullOrWhiteSpace(Path))
            {
                return this.TryResolveById(source);
            }

            return this.TryResolveByPath(source);
        }

        private bool TryResolveById(IRelationalObject source)
        {
            // An empty Id means "no object"; true is returned only when a stale Value had to be
            // cleared.
            if (Id == Guid.Empty)
            {
                if (this.Value != null)
                {
                    this.Value = null;
                    return true;
                }

                return false;
            }

            // go to the root of the tree and find the object among descendants
            var root = source.GetRoot();
            if (root == null)
            {
                return false;
            }

            var guid = this.Id;
            // Returns true even when no descendant matches, in which case Value becomes null.
            this.Value = root.GetDescendant(r => r is T && ((T)r).GetReference() == guid) as T;
            return true;
        }

        private bool TryResolveByPath(IRelationalObject source)
        {
            var root = source.GetRoot();
            if (root == null)
            {
                return false;
            }

            // On a failed lookup the path is kept and the Id and Value are cleared, so a later
            // Resolve tries the path again.
            var value = root.Find(this.Path) as T;
            if (value == null)
            {
                this.Value = null;
                this.id = Guid.Empty;
                return false;
            }

            this.Value = value;
            // The backing field is written directly because the Id setter would also clear Path;
            // the next line clears it explicitly once the lookup has succeeded.
            this.id = value.GetReference();
            this.Path = null;
            return true;
        }

        public override string ToString()
        {
            // An unresolved reference prints as an empty string, even if it holds an Id or path.
            return this.Value == null ? string.Empty : this.Value.ToString();
        }
    }
}
