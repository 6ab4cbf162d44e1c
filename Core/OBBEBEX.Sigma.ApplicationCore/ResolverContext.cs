/*
 * Adapts an Autofac component context to IResolverContext. Resolve throws when the type isn't
 * registered, while both TryResolve overloads return null in that case.
 */
using System;
using Autofac;
using OBBEBEX.Sigma.ApplicationCore;

namespace OBBEBEX.Sigma.ApplicationCore;

public class ResolverContext : IResolverContext
{
    private readonly IComponentContext context;
    public ResolverContext(IComponentContext context)
    {
        this.context = context;
    }

    public TInterface Resolve<TInterface>() where TInterface : class
    {
        return context.Resolve<TInterface>();
    }

    public object Resolve(Type interfaceType)
    {
        return context.Resolve(interfaceType);
    }

    public TInterface TryResolve<TInterface>() where TInterface : class
    {
        context.TryResolve(typeof(TInterface), out object instance);
        // Also returns null when the resolved object isn't a TInterface, because of the as-cast.
        return instance as TInterface;
    }

    public object TryResolve(Type interfaceType)
    {
        context.TryResolve(interfaceType, out object instance);
        return instance;
    }
}
