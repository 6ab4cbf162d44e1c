/*
 * Process-wide holder of the container facade; ServiceContainerBootstrapper.Run sets it.
 */
using Autofac;

namespace OBBEBEX.Sigma.ApplicationCore
{
    public static class ServiceContainer
    {
        public static IContainerFacade Current { get; set; }
    }
}
