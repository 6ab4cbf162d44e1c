using System.ComponentModel;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Base reference interface.
/// </summary>
public interface IReferencer
{
    /// <summary>
    /// An items source type.
    /// </summary>
    [TypeConverter(typeof(DataSourceReferenceConverter))]
    string ItemsSource { get; set; }

    /// <summary>
    /// A sub items source type.
    /// </summary>
    [TypeConverter(typeof(DataSourceReferenceConverter))]
    string SubItemsSource { get; set; }

    /// <summary>
    /// True if referencer has sub fields.
    /// </summary>
    bool HasSubItems{ get; }

    /// <summary>
    /// True if referencer has selected all fields.
    /// </summary>
    bool AreAllItemsSet { get; }

    /// <summary>
    /// If true the data source view will be rebuilt when source changes to null
    /// </summary>
    bool AutoUpdateFieldsOnSourceChanged { get; set; }
}
