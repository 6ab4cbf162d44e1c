using System;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// Subscriptions are grouped by the message type given as TMessage, and the SubscriptionToken from
/// Subscribe is the only handle Unsubscribe accepts, so callers must keep it to cancel. Publish
/// requires TMessage to be a class, but Subscribe and GetSubscriptions do not, so a subscription
/// can be made for a value type that Publish cannot target.
/// </summary>
public interface IEventAggregator

{

	/// <summary>
	/// <para> Given the specific type of Message, this method will return all current registered subscriptions in the EventAggregator. </para>
	/// </summary>
	/// <typeparam name="TMessage">
	/// <para>Determines a specific Message Type</para>
	/// </typeparam>
	IEnumerable<SubscriptionToken> GetSubscriptions<TMessage>();


	/// <summary>
	/// <para> Publishes a message to all message's subscribers.</para>
	/// </summary>
	/// <typeparam name="TMessage">
	/// <para> Determines a specific Message Type</para>
	/// </typeparam>
	/// <param name="message"> Specific Message content to be forwarded to all message's subscribers</param>
	void Publish<TMessage>(TMessage message) where TMessage : class;


	/// <summary>
	/// <para> Given a specific Message type, adds an "actionToPerform" to the set of Actions
	/// performed when a message of that type is published.</para>
	/// </summary>
	/// <typeparam name="TMessage">
	/// <para>Determines a specific Message Type</para>
	/// </typeparam>
	/// <param name="actionToPerform">
	/// <para>A given action to be performed when the instance is published to Message's subscribers.</para>
	/// </param>
	/// <returns>A token that identifies the new subscription.</returns>
	SubscriptionToken Subscribe<TMessage>(Action<TMessage> actionToPerform);


	/// <summary>
	/// <para> Removes the subscription identified by the given token from the EventAggregator.</para>
	/// </summary>
	/// <param name="subscriptionToken">
	/// <para>An Object which uniquely identifies a given subscription.</para>
	/// </param>
	void Unsubscribe(SubscriptionToken subscriptionToken);

}
