using System;

namespace Opc.Types
{
	/// <summary>
	/// Status of a server: start and current time, state, build information and shutdown details.
	/// SecondsTillShutdown and ShutdownReason are set only while shutting down; per the description
	/// 0 means unknown.
	/// </summary>
	public class ServerStatusDataType : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id for server status.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ServerStatusDataType_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The time that the server was started.
		/// </summary>
		public virtual DateTime StartTime { get; set; }
		
		/// <summary>
		/// The current time maintained by the server.
		/// </summary>
		public virtual DateTime CurrentTime { get; set; }
		
		/// <summary>
		/// The current state of the server.
		/// </summary>
		public virtual ServerState State { get; set; }
		
		/// <summary>
		/// Information about the build.
		/// </summary>
		public virtual BuildInfo BuildInfo { get; set; }
		
		/// <summary>
		/// This value is set by the server when it is shutting down. If 0 then the server doesn't know how long it will be shutdown. If MaxInt32 the server is shutting down now. Any other value is the no.
		/// </summary>
		public virtual UInt32 SecondsTillShutdown { get; set; }
		
		/// <summary>
		/// This value is set by the server when it is shutting down.
		/// </summary>
		public virtual LocalizedText ShutdownReason { get; set; }
		
		#endregion
	}
}
