/*
 * Contract for the startup object that builds and runs the service container, takes registration
 * and configuration callbacks, sets concept types to exclude, traces startup information, leases
 * licences and exits.
 */
using System;
using OBBEBEX.Sigma.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell;

public interface IBootstrapper
{
    IContainerAdapter Run();
    void RunStartup();
    void Exit();
    void AddServices(Func<IContainerAdapter, IContainerAdapter> servicesRegistration);
    void ConfigureServices(Action<IContainerAdapter> servicesConfiguration);
    Type[] ExcludedConcepts { get; set; }
    void TraceStartupInfo();

    bool LeaseSelectedLicences(string[] licenseKeys = null);
}
