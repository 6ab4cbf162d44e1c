using System.ComponentModel;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// Provides data about local property change that occurred on a relational object
    /// and is propagated to relational container.
    /// </summary>
    public class PropertyChangedEventArgsEx : PropertyChangedEventArgs, System.IEquatable<PropertyChangedEventArgsEx>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyChangedEventArgsEx"/> class.
        /// </summary>
        /// <param name="propertyName">Name of the property that has changed.</param>
        /// <param name="oldValue">Old value of the property.</param>
        /// <param name="newValue">New value of the property.</param>
        /// <param name="flags">Flags describing the change.</param>
        public PropertyChangedEventArgsEx(string propertyName, object oldValue, object newValue, PropertyChangedFlags flags)
            : base(propertyName)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
            this.Flags = flags;
        }

        /// <summary>
        /// Gets the old value of the property.
        /// </summary>
        /// <value>The old value of the property.</value>
        public object OldValue { get; private set; }

        /// <summary>
        /// Gets the new value of the property.
        /// </summary>
        /// <value>The new value of the property.</value>
        public object NewValue { get; private set; }


        public PropertyChangedFlags Flags { get; private set; }
        

        /// <summary>
        /// Hash and equality both use property name, old and new value and flags, so equal
        /// instances always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCodeBuilder.GetHashCode(new object[] { PropertyName, NewValue, OldValue, Flags });
        }

        public override bool Equals(object other)
        {
            return Equals(other as PropertyChangedEventArgsEx);
        }

        public bool Equals(PropertyChangedEventArgsEx other)
        {
            return other != null
                   && Equals(PropertyName, other.PropertyName)
                   && Equals(OldValue, other.OldValue)
                   && Equals(NewValue, other.NewValue)
                   && Equals(Flags, other.Flags);
        }
    }
}
