using OBBEBEX.One.Graphics;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Describes the interface for a modular render service that can (selectively) render the concepts
/// in a workspace to provide a graphic representation.
/// </summary>
/// <remarks>
/// <para>
/// This is the kind of service that responds to requests from all sort of parts of the gui to render the
/// concepts in a workspace, as appropriate.
/// </para>
/// <para>
/// This service can be suspended until all changes are made to the concepts, view settings, display units and
/// input units are done.  At which time a request to render the representation will happen.  This is needed to
/// break circular dependencies when loading workspaces.
/// </para>
/// </remarks>
public interface IRenderingService
{
    /// <summary>
    /// Gets a value indicating weather this service is susspended
    /// </summary>
    bool IsSuspended { get; }

    /// <summary>
    /// Call this to suspend the rendering.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This is to break circular dependencies during workspace loading, you must call <see cref="EndSuspend(bool)"/>
    /// when all changes are done loading so that the service can do the one and only render request to update the graphical
    /// content.
    /// </para>
    /// <para>
    /// If one or more suspend requests are issued then <see cref="EndSuspend(bool)"/> also need to be called as
    /// many times to compensate.
    /// </para>
    /// </remarks>
    void BeginSuspend();

    /// <summary>
    /// Indicates that the load is finished - that is, all changes to the concepts and other objects that
    /// influences the view are done, to cause a single render request to happen - if needed.
    /// </summary>
    /// <param name="cancelPendingRenderRequests">
    /// True to cancel any pending render requests.
    /// </param>
    void EndSuspend(bool cancelPendingRenderRequests = false);

    /// <summary>
    /// Submits a render request. BeginSuspend's remarks say that while the service is suspended,
    /// rendering waits until the last matching EndSuspend, which then makes a single render
    /// request. Every BeginSuspend must be balanced by an EndSuspend, or the service stays
    /// suspended and no rendering happens.
    /// </summary>
    void RequestRendering(RenderRequestMessage request);
}
