using System;

namespace Opc.Types
{
	/// <summary>
	/// Summary counters for a server. Current counts reflect now; cumulated counts grow from server
	/// start. Sessions and requests are each split into those rejected for security and for other
	/// reasons. All counters are UInt32, so a long-running server can wrap them.
	/// </summary>
	public class ServerDiagnosticsSummaryDataType : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; the twelve counters are encoded in declared order.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ServerDiagnosticsSummaryDataType_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The number of server views for the server.
		/// </summary>
		public virtual UInt32 ServerViewCount { get; set; }
		
		/// <summary>
		/// The number of current sessions.
		/// </summary>
		public virtual UInt32 CurrentSessionCount { get; set; }
		
		/// <summary>
		/// The number of sessions since the server was started.
		/// </summary>
		public virtual UInt32 CumulatedSessionCount { get; set; }
		
		/// <summary>
		/// The number of sessions rejected due to security.
		/// </summary>
		public virtual UInt32 SecurityRejectedSessionCount { get; set; }
		
		/// <summary>
		/// The number of sessions rejected due to a reasons other than security.
		/// </summary>
		public virtual UInt32 RejectedSessionCount { get; set; }
		
		/// <summary>
		/// The number of sessions which have timed out.
		/// </summary>
		public virtual UInt32 SessionTimeoutCount { get; set; }
		
		/// <summary>
		/// The number of sessions which have been closed by the server.
		/// </summary>
		public virtual UInt32 SessionAbortCount { get; set; }
		
		/// <summary>
		/// The number of current subscriptions.
		/// </summary>
		public virtual UInt32 CurrentSubscriptionCount { get; set; }
		
		/// <summary>
		/// The number of subscriptions since the server was started.
		/// </summary>
		public virtual UInt32 CumulatedSubscriptionCount { get; set; }
		
		/// <summary>
		/// The number of intervals at which subscriptions can be given.
		/// </summary>
		public virtual UInt32 PublishingIntervalCount { get; set; }
		
		/// <summary>
		/// The number of requests rejected due to security.
		/// </summary>
		public virtual UInt32 SecurityRejectedRequestsCount { get; set; }
		
		/// <summary>
		/// The number of requests rejected due to a reasons other than security.
		/// </summary>
		public virtual UInt32 RejectedRequestsCount { get; set; }
		
		#endregion
	}
}
