using System;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace OBBEBEX.Sigma.ApplicationCore {
    /// <summary>
    /// Adapter interface for DI containers.
    /// </summary>
    public interface IContainerAdapter : IContainerFacade {
        /// <summary>
        /// Pre-creates and registers an instance of type <typeparamref name="TInterface"/>.
        /// </summary>
        /// <typeparam name="TInterface">The type to register an instance of.</typeparam>
        /// <param name="instance">The instance to register.</param>
        void RegisterInstance<TInterface> (TInterface instance) where TInterface : class;

        /// <summary>
        /// Registers the instance only if none is already registered.
        /// </summary>
        /// <typeparam name="TInterface">The type to register an instance of.</typeparam>
        /// <param name="instance">The instance to register.</param>
        void RegisterInstanceIfMissing<TInterface> (TInterface instance) 
            where TInterface : class;

        /// <summary>
        /// When asItself is true, the type is also registered as its own service.
        /// </summary>
        void RegisterType<TImplementation> (ServiceLifetimeOption option, bool asItself = false);

        /// <summary>
        /// A null key means an unkeyed registration. A non-null key registers a named variant.
        /// </summary>
        void RegisterType<TInterface, TImplementation> (ServiceLifetimeOption option = ServiceLifetimeOption.SingleInstance, string key = null) where TImplementation : TInterface;

        void RegisterType (Type interfaceType, Type implementationType, ServiceLifetimeOption option, string key = null);

        /// <summary>
        /// The IfMissing variants leave any existing registration for the service unchanged.
        /// </summary>
        void RegisterTypeIfMissing<TImplementation> (ServiceLifetimeOption option);

        void RegisterTypeIfMissing<TInterface, TImplementation> (ServiceLifetimeOption option = ServiceLifetimeOption.SingleInstance, string key = null) where TImplementation : TInterface;

        void RegisterTypeIfMissing (Type interfaceType, Type implementationType, ServiceLifetimeOption option);
        /// <summary>
        /// The activator builds the instance from the resolver context, so it can resolve its own
        /// dependencies.
        /// </summary>
        void RegisterType<TInterface, TImplementation> (ServiceLifetimeOption option, Func<IResolverContext, TImplementation> activator, string key = null) where TImplementation : TInterface;

        void RegisterType<TInterface>(ServiceLifetimeOption option, Func<IResolverContext, TInterface> activator, string key = null);

        void RegisterTypeIfMissing<TInterface, TImplementation>(ServiceLifetimeOption option, Func<IResolverContext, TImplementation> activator, string key = null) where TImplementation : TInterface;

        /// <summary>
        /// Creates a separate container that extensions register into.
        /// </summary>
        IExtensionContainer CreateExtensionContainer();
    }
}
