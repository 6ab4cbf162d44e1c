using System.ComponentModel;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
///     An abstract base class for result objects which utilize a property bag to expose arbitrary result properties.
/// </summary>
public abstract class ResultObject : ICustomTypeDescriptor
{
    /// <summary>
    ///     A general property bag.
    /// </summary>
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

    /// <summary>
    ///     Gets or sets the <see cref="System.Object" /> with the specified key.
    /// </summary>
    /// <value>The <see cref="System.Object" />.</value>
    public object this[string key]
    {
        // A missing key throws KeyNotFoundException; the setter adds or replaces.
        get => properties[key];
        set => properties[key] = value;
    }

    /// <summary>
    ///     Gets a collection of type
    ///     <see cref="T:System.ComponentModel.AttributeCollection" />
    ///     for this object.
    /// </summary>
    /// <returns>A collection of type <see cref="T:System.ComponentModel.AttributeCollection" />.
    ///     </returns>
    public AttributeCollection GetAttributes()
    {
        // The descriptor methods returning null leave component metadata empty for property grids
        // and bindings.
        return null;
    }

    /// <summary>
    ///     Returns the class name of this object.
    /// </summary>
    /// <returns>
    ///     The class name of the object, or <see langword="null" /> if the class does not have a name.
    /// </returns>
    public string GetClassName()
    {
        return null;
    }

    /// <summary>
    ///     Returns the name of this object.
    /// </summary>
    /// <returns>
    ///     The name of the object, or <see langword="null" /> if the object does not have a name.
    /// </returns>
    public string GetComponentName()
    {
        return null;
    }

    /// <summary>
    ///     Returns a type converter for this object.
    /// </summary>
    /// <returns>
    ///     A <see cref="T:System.ComponentModel.TypeConverter" /> that is the converter for this object, or
    ///     <see langword="null" /> if there is no <see cref="T:System.ComponentModel.TypeConverter" /> for this object.
    /// </returns>
    public TypeConverter GetConverter()
    {
        return null;
    }

    /// <summary>
    ///     Returns the default event for this object.
    /// </summary>
    /// <returns>
    ///     An <see cref="T:System.ComponentModel.EventDescriptor" /> that represents the default event for this object, or
    ///     null if this object does not have events.
    /// </returns>
    public EventDescriptor GetDefaultEvent()
    {
        return null;
    }

    /// <summary>
    ///     Returns the default property for this object.
    /// </summary>
    /// <returns>
    ///     A <see cref="T:System.ComponentModel.PropertyDescriptor" /> that represents the default property for this object,
    ///     or <see langword="null" /> if this object does not have properties.
    /// </returns>
    public PropertyDescriptor GetDefaultProperty()
    {
        return null;
    }

    /// <summary>
    ///     Returns an editor of the specified type for this object.
    /// </summary>
    /// <param name="editorBaseType">
    ///     A <see cref="T:System.Type" /> that represents the editor for this object.
    /// </param>
    /// <returns>
    ///     An instance of the requested editor type, or <see langword="null" /> if an editor cannot be found.
    /// </returns>
    public object GetEditor(Type editorBaseType)
    {
        return null;
    }

    /// <summary>
    ///     Returns the events for this instance of a component.
    /// </summary>
    /// <returns>
    ///     An <see cref="T:System.ComponentModel.EventDescriptorCollection" /> that represents the events for this component
    ///     instance.
    /// </returns>
    public EventDescriptorCollection GetEvents()
    {
        // An empty collection, never null, since consumers enumerate it.
        return new EventDescriptorCollection(null);
    }

    /// <summary>
    ///     Returns the events for this instance of a component using the specified attribute array as a filter.
    /// </summary>
    /// <param name="attributes">
    ///     An array of type <see cref="T:System.Attribute" /> that is used as a filter.
    /// </param>
    /// <returns>
    ///     An <see cref="T:System.ComponentModel.EventDescriptorCollection" /> that represents the filtered events for this
    ///     component instance.
    /// </returns>
    public EventDescriptorCollection GetEvents(Attribute[] attributes)
    {
        return new EventDescriptorCollection(null);
    }

    /// <summary>
    ///     Returns the properties for this instance of a component using the attribute array as a filter.
    /// </summary>
    /// <param name="attributes">
    ///     An array of type <see cref="T:System.Attribute" /> that is used as a filter.
    /// </param>
    /// <returns>
    ///     A <see cref="T:System.ComponentModel.PropertyDescriptorCollection" /> that represents the filtered properties for
    ///     this component instance.
    /// </returns>
    public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        var propertyDescriptors = new List<PropertyDescriptor>();
        // Real CLR properties come first, then one descriptor per bag key, so bag keys can
        // duplicate a real property name.
        var descriptors = TypeDescriptor.GetProperties(GetType(), attributes);
        propertyDescriptors.AddRange(descriptors.Cast<PropertyDescriptor>());
        // A null value gives the property type object; the type follows the value held at call
        // time.
        propertyDescriptors.AddRange(properties.Keys.Select(key => new ResultPropertyDescriptor(key, properties[key]?.GetType() ?? typeof(object))));
        return new PropertyDescriptorCollection(propertyDescriptors.ToArray());
    }

    /// <summary>
    ///     Returns the properties for this instance of a component.
    /// </summary>
    /// <returns>
    ///     A <see cref="T:System.ComponentModel.PropertyDescriptorCollection" /> that represents the properties for this
    ///     component instance.
    /// </returns>
    public PropertyDescriptorCollection GetProperties()
    {
        // A null filter returns every property.
        return GetProperties(null);
    }

    /// <summary>
    ///     Returns an object that contains the property described by the specified property descriptor.
    /// </summary>
    /// <param name="pd">A <see cref="T:System.ComponentModel.PropertyDescriptor" /> that represents the property whose owner is to be found.</param>
    /// <returns>
    ///     An <see cref="T:System.Object" /> that represents the owner of the specified property.
    /// </returns>
    public object GetPropertyOwner(PropertyDescriptor pd)
    {
        // Descriptors read from this object itself, which the bag descriptors depend on.
        return this;
    }

}
