using System.Reflection;
using Autofac;
using OBBEBEX.Sigma.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// Implementation of <see cref="IExtensionContainer"/> wrapping an <see cref="IContainer"/>.
/// </summary>
public class ExtensionContainer : IExtensionContainer
{
    private readonly IContainer container;
    /// <summary>
    /// Registrations are deferred as actions and only applied when Build creates the child scope;
    /// anything registered after Build is not applied.
    /// </summary>
    private readonly List<Action<ContainerBuilder>> registrationActions = [];
    private ILifetimeScope lifeTimeScope;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExtensionContainer" /> class.
    /// </summary>
    /// <param name="container">The container.</param>
    public ExtensionContainer(IContainer container)
    {
        this.container = container;
    }

    /// <summary>
    /// Registers an instance.
    /// </summary>
    /// <typeparam name="T">The type of the instance.</typeparam>
    /// <param name="instance">The instance.</param>
    /// <returns>An <see cref="IExtensionContainer" />.</returns>
    public IExtensionContainer RegisterInstance<T>(T instance) where T : class
    {
        registrationActions.Add(t => t.RegisterInstance(instance));
        return this;
    }

    /// <summary>
    /// Registers an instance.
    /// </summary>
    /// <typeparam name="TInterface">The abstract type of the instance.</typeparam>
    /// <typeparam name="TImplementation">The type of the instance.</typeparam>
    /// <param name="option">The lifetime of the instance.</param>
    /// <param name="activator">The delegate used to create the instance.</param>
    /// <param name="key">An optional keyed registration key.</param>
    /// <returns>An <see cref="IExtensionContainer" />.</returns>
    public IExtensionContainer RegisterType<TInterface, TImplementation>(ServiceLifetimeOption option, Func<IResolverContext, TImplementation> activator, string key = null)
        where TImplementation : TInterface
    {
        registrationActions.Add(t =>
            {
                // The activator receives a ResolverContext wrapping the Autofac component context,
                // so callers never see Autofac types.
                var registration = t.Register(ctx => activator(new ResolverContext(ctx))).As<TInterface>();
                // A blank or whitespace key leaves the registration unkeyed; otherwise it is
                // available both by type and by key.
                if (!string.IsNullOrWhiteSpace(key))
                {
                    registration.Keyed<TInterface>(key);
                }

                // An option not listed falls through with Autofac's default lifetime.
                switch (option)
                {
                    case ServiceLifetimeOption.SingleInstance:
                        registration.SingleInstance();
                        break;

                    case ServiceLifetimeOption.InstancePerDependency:
                        registration.InstancePerDependency();
                        break;

                    case ServiceLifetimeOption.InstancePerLifetimeScope:
                        registration.InstancePerLifetimeScope();
                        break;
                }
            }
        );
        return this;
    }

    /// <summary>
    /// Builds this instance.
    /// </summary>
    public IExtensionContainer Build()
    {
        // Registrations go into a child lifetime scope, so the wrapped container itself is not
        // changed and can be shared.
        lifeTimeScope = container.BeginLifetimeScope(childBuilder => registrationActions.ForEach(action => action(childBuilder)));
        return this;
    }

    /// <summary>
    /// Injects all unset properties.
    /// </summary>
    /// <param name="obj">The object.</param>
    public void InjectProperties(object obj)
    {
        // Only public writable properties carrying InjectKeyedAttribute and still null are filled,
        // so values already set are kept.
        foreach (var ba in obj.GetType()
                     .GetProperties()
                     .Select(p => new { Property = p, Attribute = p.GetCustomAttribute<InjectKeyedAttribute>() })
                     .Where(pa => pa.Attribute != null && pa.Property.CanWrite && pa.Property.GetValue(obj) == null))
        {
            // Before Build the scope is null and the property is set to null.
            var value = lifeTimeScope?.ResolveKeyed(ba.Attribute.Key, ba.Property.PropertyType);
            ba.Property.SetValue(obj, value);
        }

        // Any remaining unset properties are then filled by type from the scope.
        lifeTimeScope?.InjectUnsetPropertiesExcept(obj);
    }
}
