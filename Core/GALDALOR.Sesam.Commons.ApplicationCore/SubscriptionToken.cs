// Used by IEventAggregator and EventAggregator.
namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>Identifies one subscription of an event aggregator to a message type.</summary>
public record SubscriptionToken(Guid Id, Type MessageType);
