using System.Text;

namespace Opc.Types
{
	/// <summary>
	/// A class with support for SessionSecurityDiagnosticsDataType type.
	/// </summary>
	public class SessionSecurityDiagnosticsDataType : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// This is a fixed encoding identifier, and it must stay paired with this type.
			get { return NodeIds.SessionSecurityDiagnosticsDataType_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The session identifier.
		/// </summary>
		public virtual NodeId SessionId { get; set; }  

		/// <summary>
		/// The name the client currently configured for the session.
		/// </summary>
		public virtual string ClientUserIdOfSession { get; set; }  

		/// <summary>
		/// The clients that have connected using the session.
		/// </summary>
		public virtual string[] ClientUserIdHistory { get; set; }  

		/// <summary>
		/// The authentication mechanism used to create the session.
		/// </summary>
		public virtual string AuthenticationMechanism { get; set; }  

		/// <summary>
		/// The encoding used for the messages.
		/// </summary>
		public virtual string Encoding { get; set; }  

		/// <summary>
		/// The transport protocol used by the channel.
		/// </summary>
		public virtual string TransportProtocol { get; set; }  

		/// <summary>
		/// The security mode used by the channel.
		/// </summary>
		public virtual MessageSecurityMode SecurityMode { get; set; }  

		/// <summary>
		/// The security policy uri used by the channel.
		/// </summary>
		public virtual string SecurityPolicyUri { get; set; }  

		/// <summary>
		/// The certificate of the client.
		/// </summary>
		public virtual ByteString ClientCertificate { get; set; }  

	}
}
