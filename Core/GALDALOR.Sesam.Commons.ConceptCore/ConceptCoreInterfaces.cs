// The concept core's interfaces of referencable concepts, activity containers and visualization
// settings, and the type converter of data-source references; used by the concepts of this namespace.
using System.ComponentModel;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>A concept that other concepts can hold a <see cref="Reference{T}"/> to (by its id).</summary>
    public interface IReferencableConcept : IReferencable<Guid>
    {
        Guid Id { get; }
    }

    /// <summary>Marks a concept that activities may be created in.</summary>
    public interface IActivityContainer
    {
    }

    /// <summary>The settings of a 3D view (implemented by <see cref="ViewSetting"/>).</summary>
    public interface IVisualizationSettings
    {
    }

    /// <summary>Converts the data source names of a referencer's items source (plain strings).</summary>
    public class DataSourceReferenceConverter : StringConverter
    {
    }
}
