/*
 * Container lifetimes: one shared instance, a new instance per dependency, or one per lifetime
 * scope.
 */
namespace OBBEBEX.Sigma.ApplicationCore {
    public enum ServiceLifetimeOption {
        SingleInstance,
        InstancePerDependency,
        InstancePerLifetimeScope
    }
}
