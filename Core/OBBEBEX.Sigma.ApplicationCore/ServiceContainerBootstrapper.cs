/*
 * Template for starting the application's container: a subclass supplies CreateContainer and
 * RunCore, callers pass in registration and configuration callbacks, and Run drives a fixed
 * sequence through them. The container is also published as IContainerFacade and through
 * ServiceContainer.Current, and its localization service is kept for ILocalizable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;

namespace OBBEBEX.Sigma.ApplicationCore;

public abstract class ServiceContainerBootstrapper : ILocalizable
{
    private Func<IContainerAdapter, IContainerAdapter> servicesRegistrationHandler;
    private Action<IContainerAdapter> servicesConfigurationHandler;

    protected IContainerAdapter Container { get; private set; }

    /// <summary>
    /// Must be called before Run; a later call replaces the earlier callback, and the callback's
    /// return value is ignored.
    /// </summary>
    public void AddServices(Func<IContainerAdapter, IContainerAdapter> servicesRegistration)
    {
        servicesRegistrationHandler = servicesRegistration;
    }

    public void ConfigureServices(Action<IContainerAdapter> servicesConfiguration)
    {
        servicesConfigurationHandler = servicesConfiguration;
    }

    /// <summary>
    /// Registration runs before the facade is published and configuration runs after it, so
    /// configuration can already use ServiceContainer.Current; ILocalizationService must be
    /// registered, since Resolve is used rather than TryResolve.
    /// </summary>
    public IContainerAdapter Run()
    {
        Container = CreateContainer();
        servicesRegistrationHandler?.Invoke(Container);
        ConfigureContainerFacade();
        servicesConfigurationHandler?.Invoke(Container);
        LocalizationService = ((IResolverContext)Container).Resolve<ILocalizationService>();
        RunCore();
        return Container;
    }

    /// <summary>
    /// Works only after Run has created the container; it passes the keys from
    /// GetValidSesamLicenceKeys, empty by default, to the entitlement service as primary keys.
    /// </summary>
    protected void ConfigureRequiredLicences()
    {
        var service = ((IResolverContext)Container).Resolve<IEntitlementService>();
        var sesamLicenceKeys = GetValidSesamLicenceKeys();
        List<string> list = new List<string>(sesamLicenceKeys);
        service.RegisterPrimaryKeys(list);
    }

    protected virtual List<string> GetValidSesamLicenceKeys()
    {
        return new List<string>();
    }

    protected abstract IContainerAdapter CreateContainer();

    protected abstract void RunCore();

    private void ConfigureContainerFacade()
    {
        Container.RegisterInstance<IContainerFacade>(Container);
        ServiceContainer.Current = Container;
    }

    public ILocalizationService LocalizationService { get; private set; }

    /// <summary>
    /// The build date is the second item returned by TraceStartup, and the location line is written
    /// only when the first item is not null.
    /// </summary>
    public void TraceStartupInfo()
    {
        var startup = this.TraceStartup();
        Assembly? assembly = startup.Item1;
        string str = startup.Item2;
        if (assembly != null)
        {
            string? location = assembly.Location;
            Trace.WriteLine("Program location:  " + location);
        }
        string currentDirectory = Directory.GetCurrentDirectory();

        Trace.WriteLine("Current directory: " + currentDirectory);
        Trace.WriteLine("Build date:        " + str);
    }
}
