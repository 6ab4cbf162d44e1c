using System;

namespace OBBEBEX.Sigma.ApplicationCore {
    /// <summary>
    /// A facade for the underlying DI container.
    /// </summary>
    public interface IContainerFacade : IResolverContext {
        /// <summary>
        /// Releases the service associated with the supplied object.
        /// </summary>
        /// <param name="serviceLifeTimeID">An object that was returned from IServiceLifetimeProvider.GetServiceLifeTimeId().</param>
        void ReleaseServiceLifeTimeScope(object serviceLifeTimeID);

        /// <summary>
        /// Resolves within the lifetime scope identified by the id. The scope lasts until
        /// ReleaseServiceLifeTimeScope is called with that id.
        /// </summary>
        TInterface Resolve<TInterface>(object serviceLifeTimeID) where TInterface : class;

        object Resolve(Type interfaceType, object serviceLifeTimeID);

        TInterface TryResolve<TInterface>(object serviceLifeTimeID) where TInterface : class;

        object TryResolve(Type interfaceType, object serviceLifeTimeID);
    }
}
