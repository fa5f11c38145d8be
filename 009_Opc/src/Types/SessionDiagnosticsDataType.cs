using System;

namespace Opc.Types
{
	/// <summary>
	/// A class with support for SessionDiagnosticsDataType type.
	/// </summary>
	public class SessionDiagnosticsDataType : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Each message type returns a fixed NodeIds member that identifies its binary
			// encoding. This value must stay matched to the type it belongs to.
			get { return NodeIds.SessionDiagnosticsDataType_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The description of the Session.
		/// </summary>
		public virtual NodeId SessionId { get; set; }  

		/// <summary>
		/// The local name that may be assigned to the Session.
		/// </summary>
		public virtual string SessionName { get; set; }  

		/// <summary>
		/// The description for the Client application.
		/// </summary>
		public virtual ApplicationDescription ClientDescription { get; set; }  

		/// <summary>
		/// The ServerUri specified by the client when the Session was
		/// created. This value is only valid if the Client specified a
		/// non-empty value.
		/// </summary>
		public virtual string ServerUri { get; set; }  

		/// <summary>
		/// The EndpointUrl used to connect to the server.
		/// </summary>
		public virtual string EndpointUrl { get; set; }  

		/// <summary>
		/// The list of Locales requested by the Client in priority order.
		/// </summary>
		public virtual string[] LocaleIds { get; set; }  

		/// <summary>
		/// The Session timeout that is actually being used for this Session.
		/// </summary>
		public virtual double ActualSessionTimeout { get; set; }  

		/// <summary>
		/// The maximum size of a response message transmitted by the Server.
		/// This value is determined by the encoding buffer size negotiated
		/// by the Secure Channel.
		/// </summary>
		public virtual uint MaxResponseMessageSize { get; set; }  

		/// <summary>
		/// The time when the Client platform connected to the Server.
		/// This value is updated when the Client platform reconnects after
		/// communication is lost.
		/// </summary>
		public virtual DateTime ClientConnectionTime { get; set; }  

		/// <summary>
		/// The last time the Client had contact with the Server.
		/// </summary>
		public virtual DateTime ClientLastContactTime { get; set; }  

		/// <summary>
		/// The number of Subscriptions associated with the Session.
		/// </summary>
		public virtual uint CurrentSubscriptionsCount { get; set; }  

		/// <summary>
		/// The number of monitored items in all Subscriptions associated
		/// with the Session.
		/// </summary>
		public virtual uint CurrentMonitoredItemsCount { get; set; }  

		/// <summary>
		/// The current number of Publish requests in the queue.
		/// </summary>
		public virtual uint CurrentPublishRequestsInQueue { get; set; }  

		/// <summary>
		/// Contains counters collected for the Session for all requests.
		/// </summary>
		public virtual ServiceCounterDataType TotalRequestCount { get; set; }  

		/// <summary>
		/// The number requests that have been rejected because the Client
		/// has generated an invalid authentication token.
		/// </summary>
		public virtual uint UnauthorizedRequestCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the Read service.
		/// </summary>
		public virtual ServiceCounterDataType ReadCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the HistoryRead service.
		/// </summary>
		public virtual ServiceCounterDataType HistoryReadCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the Write service.
		/// </summary>
		public virtual ServiceCounterDataType WriteCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the HistoryUpdate service.
		/// </summary>
		public virtual ServiceCounterDataType HistoryUpdateCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the Call service.
		/// </summary>
		public virtual ServiceCounterDataType CallCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the CreateMonitoredItems service.
		/// </summary>
		public virtual ServiceCounterDataType CreateMonitoredItemsCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the ModifyMonitoredItems service.
		/// </summary>
		public virtual ServiceCounterDataType ModifyMonitoredItemsCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the SetMonitoringMode service.
		/// </summary>
		public virtual ServiceCounterDataType SetMonitoringModeCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the SetTriggering service.
		/// </summary>
		public virtual ServiceCounterDataType SetTriggeringCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the DeleteMonitoredItems service.
		/// </summary>
		public virtual ServiceCounterDataType DeleteMonitoredItemsCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the CreateSubscription service.
		/// </summary>
		public virtual ServiceCounterDataType CreateSubscriptionCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the ModifySubscription service.
		/// </summary>
		public virtual ServiceCounterDataType ModifySubscriptionCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the SetPublishingMode service.
		/// </summary>
		public virtual ServiceCounterDataType SetPublishingModeCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the Publish service.
		/// </summary>
		public virtual ServiceCounterDataType PublishCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the Republish service.
		/// </summary>
		public virtual ServiceCounterDataType RepublishCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the TransferSubscriptions service.
		/// </summary>
		public virtual ServiceCounterDataType TransferSubscriptionsCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the DeleteSubscriptions service.
		/// </summary>
		public virtual ServiceCounterDataType DeleteSubscriptionsCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the AddNodes service.
		/// </summary>
		public virtual ServiceCounterDataType AddNodesCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the AddReferences service.
		/// </summary>
		public virtual ServiceCounterDataType AddReferencesCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the DeleteNodes service.
		/// </summary>
		public virtual ServiceCounterDataType DeleteNodesCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the DeleteReferences service.
		/// </summary>
		public virtual ServiceCounterDataType DeleteReferencesCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the Browse service.
		/// </summary>
		public virtual ServiceCounterDataType BrowseCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the BrowseNext service.
		/// </summary>
		public virtual ServiceCounterDataType BrowseNextCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the TranslateBrowsePathsToNodeIds service.
		/// </summary>
		public virtual ServiceCounterDataType TranslateBrowsePathsToNodeIdsCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the QueryFirst service.
		/// </summary>
		public virtual ServiceCounterDataType QueryFirstCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the QueryNext service.
		/// </summary>
		public virtual ServiceCounterDataType QueryNextCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the RegisterNodes service.
		/// </summary>
		public virtual ServiceCounterDataType RegisterNodesCount { get; set; }  

		/// <summary>
		/// Contains counters collected for the UnregisterNodes service.
		/// </summary>
		public virtual ServiceCounterDataType UnregisterNodesCount { get; set; }  

	}
}
