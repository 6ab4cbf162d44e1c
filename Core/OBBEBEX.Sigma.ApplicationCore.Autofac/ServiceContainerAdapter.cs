/*
 * Wraps an Autofac ContainerBuilder behind registration and resolution methods. Each registration
 * goes to the builder and is also recorded as a (service type, key) pair, which the IfMissing
 * variants check so that a service is not registered twice. The first resolve builds the container
 * once, so registrations are expected to be finished before any Resolve. A resolve with a lifetime
 * id creates a child lifetime scope for that id, caches it and reuses it until
 * ReleaseServiceLifeTimeScope disposes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Autofac.Builder;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace OBBEBEX.Sigma.ApplicationCore.Autofac
{
    public class ServiceContainerAdapter : IContainerAdapter, IContainerFacade, IResolverContext
    {
        private readonly ContainerBuilder containerBuilder;
        /// <summary>
        /// Keyless registrations are recorded with a null key, so IsRegistered(type) with no key
        /// finds only keyless entries.
        /// </summary>
        private readonly HashSet<(Type Type, string Key)> registeredTypes = [];
        /// <summary>
        /// Created on the first scoped resolve. It maps each caller-chosen id to its child scope.
        /// </summary>
        private Dictionary<object, ILifetimeScope> lifetimeScopeMap;
        /// <summary>
        /// Null until EnsureContainer builds it.
        /// </summary>
        private IContainer container;

        public ServiceContainerAdapter()
        {
            containerBuilder = new ContainerBuilder();
        }

        public void RegisterInstance<TInterface>(TInterface instance) where TInterface : class
        {
            containerBuilder.RegisterInstance(instance);
            registeredTypes.Add((typeof(TInterface), null));
        }

        public void RegisterInstanceIfMissing<TInterface>(TInterface instance) where TInterface : class
        {
            if (!IsRegistered(typeof(TInterface)))
            {
                RegisterInstance(instance);
            }
        }

        public IExtensionContainer CreateExtensionContainer()
        {
            return new ExtensionContainer(container);
        }

        public void RegisterType<TImplementation>(ServiceLifetimeOption scope, bool asItself = false)
        {
            Type implementationType = typeof(TImplementation);
            // Collects the public interfaces of the type and of all its base classes.
            Type[] services = GetSupportedServices(implementationType);
            IRegistrationBuilder<object, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration = containerBuilder.RegisterType(implementationType);

            if (!asItself)
            { 
                // The interfaces are recorded below either way, so IfMissing checks treat them as
                // registered.
                registration = registration.As(services);
            }

            foreach (Type service in services)
            {
                registeredTypes.Add((service, null));
            }

            // Each of the three options maps to the Autofac lifetime of the same name. Any other
            // value throws ArgumentOutOfRangeException.
            switch (scope)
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
                default:
                    throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
            }
        }

        public void RegisterType<TInterface, TImplementation>(ServiceLifetimeOption scope, string key = null) where TImplementation : TInterface
        {
            RegisterType(typeof(TInterface), typeof(TImplementation), scope, key);
        }

        public void RegisterType(Type interfaceType, Type implementationType, ServiceLifetimeOption scope, string key = null)
        {
            IRegistrationBuilder<object, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration = containerBuilder.RegisterType(implementationType).As(interfaceType);

            // The key adds a keyed service alongside the unkeyed As(interfaceType), so the type
            // resolves both with and without the key. Only the keyed pair is recorded, though.
            if (!string.IsNullOrWhiteSpace(key))
            {
                registration.Keyed(key, interfaceType);
            }

            registeredTypes.Add((interfaceType, key));

            switch (scope)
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
                default:
                    throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
            }
        }

        public void RegisterTypeIfMissing<TImplementation>(ServiceLifetimeOption scope)
        {
            if (!IsRegistered(typeof(TImplementation)))
            {
                RegisterType<TImplementation>(scope);
            }
        }

        public void RegisterTypeIfMissing<TInterface, TImplementation>(ServiceLifetimeOption scope, string key = null) where TImplementation : TInterface
        {
            if (!IsRegistered(typeof(TInterface), key))
            {
                RegisterType<TInterface, TImplementation>(scope, key);
            }
        }

        public void RegisterTypeIfMissing(Type interfaceType, Type implementationType, ServiceLifetimeOption scope)
        {
            if (!IsRegistered(interfaceType))
            {
                RegisterType(interfaceType, implementationType, scope);
            }
        }

        public void RegisterType<TInterface, TImplementation>(ServiceLifetimeOption scope, Func<IResolverContext, TImplementation> activator, string key = null) where TImplementation : TInterface
        {
            // Adapts the activator to return TInterface, so the shared factory path registers the
            // result under the interface.
            RegisterFactoryMethod<TInterface>(scope, context => activator(context), key);
        }

        public void RegisterType<TInterface>(ServiceLifetimeOption scope, Func<IResolverContext, TInterface> activator, string key = null)
        {
            RegisterFactoryMethod(scope, activator, key);
        }

        public void RegisterTypeIfMissing<TInterface, TImplementation>(ServiceLifetimeOption scope, Func<IResolverContext, TImplementation> activator, string key = null) where TImplementation : TInterface
        {
            if (!IsRegistered(typeof(TInterface), key))
            {
                RegisterType<TInterface, TImplementation>(scope, activator, key);
            }
        }

        public TInterface Resolve<TInterface>() where TInterface : class
        {
            EnsureContainer();

            return container.Resolve<TInterface>();
        }

        public object Resolve(Type interfaceType)
        {
            EnsureContainer();

            return container.Resolve(interfaceType);
        }

        public TInterface TryResolve<TInterface>() where TInterface : class
        {
            EnsureContainer();

            // Returns null instead of throwing when no matching service is registered.
            container.TryResolve(out TInterface service);

            return service;
        }

        public object TryResolve(Type interfaceType)
        {
            EnsureContainer();

            container.TryResolve(interfaceType, out object service);

            return service;
        }

        public TInterface Resolve<TInterface>(object serviceLifeTimeId) where TInterface : class
        {
            // Resolves from the child scope for this id, so InstancePerLifetimeScope services are
            // shared by all resolves that use the same id.
            return EnsureLifetimeScope(serviceLifeTimeId).Resolve<TInterface>();
        }

        public object Resolve(Type interfaceType, object serviceLifeTimeId)
        {
            return EnsureLifetimeScope(serviceLifeTimeId).Resolve(interfaceType);
        }

        public TInterface TryResolve<TInterface>(object serviceLifeTimeId) where TInterface : class
        {
            EnsureLifetimeScope(serviceLifeTimeId).TryResolve(out TInterface service);

            return service;
        }

        public object TryResolve(Type interfaceType, object serviceLifeTimeId)
        {
            EnsureLifetimeScope(serviceLifeTimeId).TryResolve(interfaceType, out object service);

            return service;
        }

        public void ReleaseServiceLifeTimeScope(object serviceLifeTimeId)
        {
            // Ids that are not in the map, and calls made before any scoped resolve, are ignored.
            if (lifetimeScopeMap == null || !lifetimeScopeMap.TryGetValue(serviceLifeTimeId, out ILifetimeScope scope))
            {
                return;
            }

            // Disposing the scope also disposes the disposable instances Autofac created within
            // it.
            using (scope)
            {
                lifetimeScopeMap.Remove(serviceLifeTimeId);
            }
        }

        private void RegisterFactoryMethod<TInterface>(ServiceLifetimeOption scope, Func<IResolverContext, TInterface> activator, string key)
        {
            IRegistrationBuilder<TInterface, SimpleActivatorData, SingleRegistrationStyle> registration = 
                containerBuilder.Register(ctx =>
                        {
                            // On each activation, Autofac's component context is wrapped and
                            // passed to the caller's activator.
                            var resolverContext = new ResolverContext(ctx);
                            return activator.Invoke(resolverContext);
                        })
                        .As<TInterface>();

            if (!string.IsNullOrWhiteSpace(key))
            {
                registration.Keyed<TInterface>(key);
            }

            registeredTypes.Add((typeof(TInterface), key));

            switch (scope)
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
                default:
                    throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
            }
        }

        private static Type[] GetSupportedServices(Type implementationType)
        {
            // Resulting services should only be public interfaces
            HashSet<Type> services = [];

            // GetInterfaces already includes inherited interfaces, so walking the base types finds
            // repeats, which the HashSet drops.
            while (implementationType != null)
            {
                foreach (Type @interface in implementationType.GetInterfaces())
                {
                    // IsPublic is false for nested interfaces, even public ones, so those are
                    // skipped as well.
                    if (@interface.IsPublic)
                    {
                        services.Add(@interface);
                    }
                }

                // Continue up the inheritance chain, getting the public interfaces of all the base types as well.
                implementationType = implementationType.BaseType;
            }

            return services.ToArray();
        }

        private void EnsureContainer()
        {
            // Builds the container only once. The builder is not used to rebuild it afterwards.
            container ??= containerBuilder.Build();
        }

        private ILifetimeScope EnsureLifetimeScope(object lifetimeScopeTag)
        {
            EnsureContainer();

            lifetimeScopeMap ??= [];

            if (lifetimeScopeMap.TryGetValue(lifetimeScopeTag, out ILifetimeScope serviceLifetimeScope))
            {
                return serviceLifetimeScope;
            }

            // Autofac registers ILifetimeScope itself, so this resolves the container's root
            // scope.
            ILifetimeScope parent = TryResolve<ILifetimeScope>();
            
            if (parent == null) {
                throw new InvalidOperationException("Missing lifetime scope service.");
            }

            // The id becomes the Autofac tag of the new child scope.
            ILifetimeScope serviceLifeTimeScope = parent.BeginLifetimeScope(lifetimeScopeTag);
            lifetimeScopeMap.Add(lifetimeScopeTag, serviceLifeTimeScope);

            return serviceLifeTimeScope;
        }

        private bool IsRegistered(Type serviceType, string key = null)
        {
            // Both parts must match exactly, so (T, null) and (T, "a") are separate entries.
            return registeredTypes.Contains((serviceType, key));
        }
    }
}
