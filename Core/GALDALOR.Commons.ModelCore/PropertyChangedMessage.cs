using System;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// Aggregates data about local property change that occurred on a relational object
    /// and is propagated to the relational container.
    /// </summary>
    public class PropertyChangedMessage : IEquatable<PropertyChangedMessage>
    {
        public PropertyChangedMessage(object source, string propertyName)
        {
            Source = source;
            PropertyName = propertyName;
        }

        /// <summary>
        /// Flags are left out of equality and hashing, so two messages differing only in flags are
        /// equal.
        /// </summary>
        public PropertyChangedMessage(object source, string propertyName, PropertyChangedFlags flags)
            : this(source, propertyName)
        {
            this.Flags = flags;
        }

        /// <summary>
        /// Gets the object that owns the event.
        /// </summary>
        /// <value>The event object.</value>
        public object Source { get; private set; }

        /// <summary>
        /// Gets the name of the property that has changed.
        /// </summary>
        /// <value>Name of the property that has changed.</value>
        public string PropertyName { get; private set; }

        public PropertyChangedFlags Flags { get; }

        public override bool Equals(object other)
        {
            return this.Equals(other as PropertyChangedMessage);
        }

        public bool Equals(PropertyChangedMessage other)
        {
            return other != null && Equals(Source, other.Source)
                   && Equals(PropertyName, other.PropertyName);
        }

        public override int GetHashCode()
        {
            var hash = 13;
            // Throws if Source is null, although Equals allows a null Source.
            hash = (hash * 7) + Source.GetHashCode();
            hash = (hash * 7) + StringExtensions.GetHashCode(PropertyName, true).Int;
            return hash;
        }
    }
}
