/*
 * Registers the workspace adapters in the container as single instances. IWorkspaceScriptExecutor
 * resolves to a FileBasedScriptExecutorProxy wrapping the concrete WorkspaceScriptExecutor.
 * IWorkspaceService resolves to the concrete WorkspaceService with a LicenceReleaser attached to
 * its Closed event. The container is returned so calls can be chained.
 */
namespace GALDALOR.Sesam.WorkspaceAdapters
{
    using System;
    using OBBEBEX.Sigma.ApplicationCore;
    using GALDALOR.Sesam.Commons.ConceptCore;

    public static class WorkspaceServiceCustomizationExtensions
    {
        public static IContainerAdapter RegisterWorkspaceServiceAdapters(this IContainerAdapter container)
        {
            container.RegisterType<WorkspaceScriptExecutor>(ServiceLifetimeOption.SingleInstance, true);
            // The proxy wraps the concrete registration above, so callers asking for the interface
            // get file-path handling on top of the plain executor.
            container.RegisterType<IWorkspaceScriptExecutor>(ServiceLifetimeOption.SingleInstance, (IResolverContext c) => new FileBasedScriptExecutorProxy(c.Resolve<WorkspaceScriptExecutor>()), null);
            container.RegisterType<WorkspaceService>(ServiceLifetimeOption.SingleInstance, true);
            container.RegisterType<LicenceReleaser>(ServiceLifetimeOption.SingleInstance, true);
            container.RegisterType<IWorkspaceService>(ServiceLifetimeOption.SingleInstance, (IResolverContext c) =>
                {
                    WorkspaceService workspaceService = c.Resolve<WorkspaceService>();
                    LicenceReleaser licenceReleaser = c.Resolve<LicenceReleaser>();
                    // The handler is attached when this factory builds the service; resolving
                    // WorkspaceService directly by its concrete type skips this step.
                    workspaceService.Closed += new Action(licenceReleaser.OnWorkspaceClosed);
                    return workspaceService;
                }, null);
            return container;
        }
    }
}
