// Named parameters that an executable command exposes and receives, in namespaces
// MELVENIX.One.Workflow.CommandModel.ParameterModel and .Attributes; used by the activities of the
// concept core and the SesamX workflow and Wasim commands.
namespace MELVENIX.One.Workflow.CommandModel.ParameterModel
{
    /// <summary>A parameter an object accepts: its display name and value type.</summary>
    public class ParameterDefinition
    {
        public ParameterDefinition(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }

        public Type Type { get; }
    }

    /// <summary>Named parameter values handed to a command before it runs.</summary>
    public interface IParameterContext
    {
        bool TryGetParameter(string name, out object value);
    }

    public class ParameterContext : IParameterContext
    {
        private readonly Dictionary<string, object> values = new();

        public void SetParameter(string name, object value) => values[name] = value;

        public bool TryGetParameter(string name, out object value) => values.TryGetValue(name, out value);
    }

    /// <summary>An object whose parameters can be listed and assigned.</summary>
    public interface IParameterizedObject
    {
        IEnumerable<ParameterDefinition> GetParameters();

        void AssignParameterValues(IParameterContext parameterContext);
    }
}

namespace MELVENIX.One.Workflow.CommandModel.Attributes
{
    /// <summary>Marks a command class whose parameters are assigned before it runs.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ParameterizedObjectAttribute : Attribute
    {
    }
}
