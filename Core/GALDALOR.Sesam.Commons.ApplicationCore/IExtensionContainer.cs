/*
 * Registration container for an extension: registration methods and Build each return a container,
 * allowing chained calls, and InjectProperties sets properties on an existing object.
 */
using OBBEBEX.Sigma.ApplicationCore;
using System;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IExtensionContainer {
        IExtensionContainer Build();

        IExtensionContainer RegisterInstance<T>(T instance) where T : class;

        IExtensionContainer RegisterType<TInterface, TImplementation>(ServiceLifetimeOption option, Func<IResolverContext, TImplementation> activator, string key = null) where TImplementation : TInterface;

        void InjectProperties(Object obj);
    }
}
