using System.Runtime.Serialization;

using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts;

/// <summary>
/// Represents a custom analysis property.
/// </summary>
[DataContract]
public class CustomProperty : WorkspaceObject
{
    /// <summary>
    /// Name is kept in its own field, separate from the name passed to the base constructor, and is
    /// serialized as a DataMember.
    /// </summary>
    private string name;
    private object value;
    private string description;

    /// <summary>
    /// Represents a custom property used in analysis.
    /// </summary>
    public CustomProperty()
    {
        // No action needed.
    }

    /// <summary>
    /// Represents a custom analysis property.
    /// </summary>
    public CustomProperty(WorkspaceObject parent, string name) : base(parent, name)
    {
        // Copies the constructor name into Name so that the parameter dictionary has a key for
        // this property.
        this.Name = name;
    }

    /// <summary>
    /// Gets or sets the name of the object.
    /// </summary>
    [DataMember]
    [Scriptable]
    public string Name
    {
        get => name;
        set => SetValue(ref name, value, PropertyChangedFlags.RequiresRefreshing, nameof(this.Name));
    }

    /// <summary>
    /// Gets or sets the value of the object.
    /// </summary>
    [DataMember]
    [Scriptable]
    public object Value
    {
        get => this.value;
        // Value is an untyped object, so the stored type passes as is into the script parameters.
        set => SetValue(ref this.value, value, PropertyChangedFlags.RequiresRefreshing, nameof(this.Value));
    }

    /// <summary>
    /// Gets or sets the description of the custom analysis property.
    /// </summary>
    [DataMember]
    [Scriptable]
    public string Description
    {
        get => description;
        // Unlike Name and Value, a Description change does not request a refresh.
        set => SetValue(ref description, value, nameof(this.Description));
    }
}
