namespace MELVENIX.Sesam.Core.Workflow.Network;

/// <summary>
/// The throttle flag lets only one message from a given node reach the subscribers.
/// </summary>
public interface IEventPublisher
{
    /// <summary>
    /// Publisher or events to the network. 
    /// </summary>
    /// <param name="event"></param>
    /// <param name="throttle"></param>
    /// <returns></returns>
    Task PublishAsync(object @event, bool throttle = false);
}
