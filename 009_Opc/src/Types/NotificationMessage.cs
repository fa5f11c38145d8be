using System;

namespace Opc.Types
{
	/// <summary>
	/// A batch of notifications tagged with a sequence number, which is what acknowledgements and
	/// republish requests refer to.
	/// </summary>
	public class NotificationMessage : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; NotificationData holds extension objects of varying kinds.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.NotificationMessage_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The unique identifier for the message.
		/// </summary>
		public virtual UInt32 SequenceNumber { get; set; }
		
		/// <summary>
		/// The time that the message was sent.
		/// </summary>
		public virtual DateTime PublishTime { get; set; }
		
		/// <summary>
		/// The notifications.
		/// </summary>
		public virtual ExtensionObject[] NotificationData { get; set; }
		
		#endregion
	}
}
