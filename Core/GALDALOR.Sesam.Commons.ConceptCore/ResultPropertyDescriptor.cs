using System.ComponentModel;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
///     Property descriptor for use in <see cref="ResultObject" />.
/// </summary>
public class ResultPropertyDescriptor : PropertyDescriptor
{
    /// <summary>
    ///     The property type.
    /// </summary>
    private readonly Type propertyType;

    /// <summary>
    ///     Initializes a new instance of the <see cref="ResultPropertyDescriptor" /> class.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="propertyType">Type of the property.</param>
    public ResultPropertyDescriptor(string key, Type propertyType) : base(key, null)
    {
        // The null attribute array gives the descriptor no attributes.
        this.propertyType = propertyType;
    }

    /// <summary>
    ///     Gets a value indicating whether this <see cref="T:System.ComponentModel.PropertyDescriptor" /> is read-only.
    /// </summary>
    /// <returns>true if the property is read-only; otherwise, false.</returns>
    public override bool IsReadOnly => false;

    /// <summary>
    ///     Gets the type of the component this property is bound to.
    /// </summary>
    /// <returns>
    ///     A <see cref="T:System.Type" /> that represents the type of component this property is bound to. When the
    ///     <see
    ///         cref="M:System.ComponentModel.PropertyDescriptor.GetValue(System.Object)" />
    ///     or
    ///     <see
    ///         cref="M:System.ComponentModel.PropertyDescriptor.SetValue(System.Object,System.Object)" />
    ///     methods are invoked,
    ///     the object specified might be an instance of this type.
    /// </returns>
    public override Type ComponentType => typeof(ResultObject);

    /// <summary>
    ///     Gets the type of the property.
    /// </summary>
    /// <returns>
    ///     A <see cref="T:System.Type" /> that represents the type of the property.
    /// </returns>
    public override Type PropertyType => propertyType;

    /// <summary>
    ///     Returns whether resetting an object changes its value.
    /// </summary>
    /// <param name="component">The component to test for reset capability.</param>
    /// <returns>
    ///     true if resetting the component changes its value; otherwise, false.
    /// </returns>
    public override bool CanResetValue(object component)
    {
        // Reset sets the bag value to null, which counts as a change.
        return true;
    }

    /// <summary>
    ///     Gets the current value of the property on a component.
    /// </summary>
    /// <param name="component">The component with the property for which to retrieve the value.</param>
    /// <returns>
    ///     The value of a property for a given component.
    /// </returns>
    public override object GetValue(object component)
    {
        // Throws InvalidCastException for a non-ResultObject and KeyNotFoundException if the key
        // is gone.
        return ((ResultObject) component)[Name];
    }

    /// <summary>
    ///     Resets the value for this property of the component to the default value.
    /// </summary>
    /// <param name="component">The component with the property value that is to be reset to the default value.</param>
    public override void ResetValue(object component)
    {
        ((ResultObject) component)[Name] = null;
    }

    /// <summary>
    ///     Sets the value of the component to a different value.
    /// </summary>
    /// <param name="component">The component with the property value that is to be set.</param>
    /// <param name="value">The new value.</param>
    public override void SetValue(object component, object value)
    {
        ((ResultObject) component)[Name] = value;
    }

    /// <summary>
    ///     Determines a value indicating whether the value of this property needs to be persisted.
    /// </summary>
    /// <param name="component">The component with the property to be examined for persistence.</param>
    /// <returns>
    ///     true if the property should be persisted; otherwise, false.
    /// </returns>
    public override bool ShouldSerializeValue(object component)
    {
        // Bag values are never reported as needing persistence.
        return false;
    }
}
