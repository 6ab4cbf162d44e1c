/*
 * Copies values from a parameter context onto the target's instance properties of the same name,
 * public or non-public, via reflection. Names with no matching property are skipped, and
 * properties whose parameter is absent keep their current value.
 */
using MELVENIX.One.Workflow.CommandModel.ParameterModel;
using System.Reflection;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

public static class ParameterBinder
{
    // Binds named parameters from a parameter context to public properties on a target object.
    public static void Bind(IParameterContext parameterContext, string[] propertyNames, object target)
    {
        foreach (var propertyName in propertyNames)
        {
            var prop = target.GetType().GetProperty(
                propertyName,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (prop is null)
            {
                continue;
            }

            if (parameterContext.TryGetParameter(propertyName, out object? value))
            {
                // SetValue throws if the value's type cannot be assigned to the property.
                prop.SetValue(target, value);
            }
        }
    }
}
