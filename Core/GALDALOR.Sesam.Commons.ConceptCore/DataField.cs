using System;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Describes one field of a data source: its name, description, value type and how to read it
    /// from an item.
    /// </summary>
    public class DataField
    {
        public DataField(string name, string description, Type type)
        {
            Name = name;
            Description = description;
            Type = type;
        }

        /// <summary>
        /// Function to extract value from item models. Only properties or fields at root of the underlying model are supported.
        /// </summary>
        public Func<object, object> Binding { get; set; }
        public string Name { get; }
        public string Description { get; }
        public Type Type { get; }
        /// <summary>
        /// Combines <see cref="Name"/> and <see cref="Description"/> to a single string, for convenience.
        /// </summary>
        public string Title => string.IsNullOrWhiteSpace(Description) ? Name : $"{Name}({Description})";

        public override string ToString() => Title;

        /// <summary>
        /// Identity is by Name alone, so fields differing only in description or type compare
        /// equal.
        /// </summary>
        public override bool Equals(object obj) => string.Equals(Name, (obj as DataField)?.Name);

        /// <summary>
        /// Hashes Name alone to stay consistent with Equals.
        /// </summary>
        public override int GetHashCode() => Name == null ? 0 : StringExtensions.GetHashCode(Name, true).Int;
    }
}
