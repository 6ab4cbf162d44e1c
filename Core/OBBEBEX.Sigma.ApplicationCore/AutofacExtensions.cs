/*
 * Property injection for an object that already exists: each public writable property that is
 * still null is filled from the Autofac scope, and properties marked SkipInjectionAttribute are
 * skipped.
 */
using System.Linq;
using Autofac;
using OBBEBEX.Sigma.ApplicationCore.DataAnnotations;

namespace OBBEBEX.Sigma.ApplicationCore;

public static class AutofacExtensions
{
    public static void InjectUnsetPropertiesExcept(this ILifetimeScope scope, object instance)
    {
        var properties = instance.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
            .Where(p => p.CanWrite
                        && !p.IsDefined(typeof(SkipInjectionAttribute), inherit: true)
                        && p.GetValue(instance) == null); // is unset
        foreach (var property in properties)
        {
            // Types the scope can't resolve are left null; no exception is thrown.
            if (scope.TryResolve(property.PropertyType, out object? component))
                property.SetValue(instance, component);
        }
    }
}
