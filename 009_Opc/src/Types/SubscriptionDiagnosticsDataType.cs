namespace Opc.Types
{
	/// <summary>
	/// Diagnostic information for a subscription.
	/// </summary>
	public class SubscriptionDiagnosticsDataType : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// All counters are uint, so they cannot go negative. They wrap around if they exceed
			// uint.MaxValue.
			get { return NodeIds.SubscriptionDiagnosticsDataType_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The identifier of the Session that owns the Subscription.
		/// </summary>
		public virtual NodeId SessionId { get; set; }  

		/// <summary>
		/// The identifier for the Subscription.
		/// </summary>
		public virtual uint SubscriptionId { get; set; }  

		/// <summary>
		/// The relative priority assigned to the Subscription.
		/// </summary>
		public virtual byte Priority { get; set; }  

		/// <summary>
		/// The publishing interval currently used by the Subscription (in milliseconds).
		/// </summary>
		public virtual double PublishingInterval { get; set; }  

		/// <summary>
		/// The maximum keep alive count currently used by the Subscription.
		/// </summary>
		public virtual uint MaxKeepAliveCount { get; set; }  

		/// <summary>
		/// The lifetime count currently used by the Subscription.
		/// </summary>
		public virtual uint MaxLifetimeCount { get; set; }  

		/// <summary>
		/// The maximum number of notifications per publish response currently used by the Subscription.
		/// </summary>
		public virtual uint MaxNotificationsPerPublish { get; set; }  

		/// <summary>
		/// A boolean value indicating whether publishing is enabled for the Subscription.
		/// </summary>
		public virtual bool PublishingEnabled { get; set; }  

		/// <summary>
		/// Indicates how often the Subscription was modified.
		/// </summary>
		public virtual uint ModifyCount { get; set; }  

		/// <summary>
		/// Indicates how often the Subscription was enabled.
		/// </summary>
		public virtual uint EnableCount { get; set; }  

		/// <summary>
		/// Indicates how often the Subscription was disabled.
		/// </summary>
		public virtual uint DisableCount { get; set; }  

		/// <summary>
		/// Indicates how often republish was called for the Subscription.
		/// </summary>
		public virtual uint RepublishRequestCount { get; set; }  

		/// <summary>
		/// The number of times a request to republish a NotificationMessage was received,
		/// and the requested NotificationMessage was available in the retransmission queue.
		/// </summary>
		public virtual uint RepublishMessageRequestCount { get; set; }  

		/// <summary>
		/// The number of times a request to republish a NotificationMessage was received,
		/// and the requested NotificationMessage was not available in the retransmission queue.
		/// </summary>
		public virtual uint RepublishMessageCount { get; set; }  

		/// <summary>
		/// The number of times the subscription was explicitly transferred to a different session.
		/// </summary>
		public virtual uint TransferRequestCount { get; set; }  

		/// <summary>
		/// The number of times the subscription was explicitly transferred to a session owned by a different client.
		/// </summary>
		public virtual uint TransferredToAltClientCount { get; set; }  

		/// <summary>
		/// The number of times the subscription was explicitly transferred to another session owned by the same client.
		/// </summary>
		public virtual uint TransferredToSameClientCount { get; set; }  

		/// <summary>
		/// The number of Publish requests that have been allocated to the subscription.
		/// </summary>
		public virtual uint PublishRequestCount { get; set; }  

		/// <summary>
		/// The number of times a DataChangeNotification has been copied to a notification message.
		/// </summary>
		public virtual uint DataChangeNotificationsCount { get; set; }  

		/// <summary>
		/// The number of times an EventNotification has been copied to a notification message.
		/// </summary>
		public virtual uint EventNotificationsCount { get; set; }  

		/// <summary>
		/// The number of times a notification message has been sent to the client.
		/// </summary>
		public virtual uint NotificationsCount { get; set; }  

		/// <summary>
		/// The number of times a notification message could not be sent because there were insufficient Publish requests.
		/// </summary>
		public virtual uint LatePublishRequestCount { get; set; }  

		/// <summary>
		/// The number of times the subscription has instructed the client to keep sending Publish requests.
		/// </summary>
		public virtual uint CurrentKeepAliveCount { get; set; }  

		/// <summary>
		/// The current lifetime count of the subscription.
		/// </summary>
		public virtual uint CurrentLifetimeCount { get; set; }  

		/// <summary>
		/// The number of unacknowledged messages for the subscription.
		/// </summary>
		public virtual uint UnacknowledgedMessageCount { get; set; }  

		/// <summary>
		/// The number of messages that were discarded because they were held longer than half the lifetime without being acknowledged.
		/// </summary>
		public virtual uint DiscardedMessageCount { get; set; }  

		/// <summary>
		/// The number of monitored items currently assigned to the subscription.
		/// </summary>
		public virtual uint MonitoredItemCount { get; set; }  

		/// <summary>
		/// The number of monitored items currently assigned to the subscription that are disabled.
		/// </summary>
		public virtual uint DisabledMonitoredItemCount { get; set; }  

		/// <summary>
		/// The number of times any monitored item queue has overflowed and discarded notifications.
		/// </summary>
		public virtual uint MonitoringQueueOverflowCount { get; set; }  

		/// <summary>
		/// The next sequence number that will be assigned to a notification message.
		/// </summary>
		public virtual uint NextSequenceNumber { get; set; }  

		/// <summary>
		/// The number of times an Event queue has overflowed and discarded one or more fields.
		/// </summary>
		public virtual uint EventQueueOverFlowCount { get; set; }  

	}
}
