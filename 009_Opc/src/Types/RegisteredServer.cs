using System;

namespace Opc.Types
{
	/// <summary>
	/// A server entry as registered with a discovery server. ServerUri identifies the instance,
	/// ProductUri the software. GatewayServerUri applies only when a gateway must be used.
	/// SemaphoreFilePath names a file signalling the server is running, and IsOnline false marks
	/// the server unavailable.
	/// </summary>
	public class RegisteredServer : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; ServerNames and DiscoveryUrls are arrays.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.RegisteredServer_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The globally unique identifier for the server instance.
		/// </summary>
		public virtual String ServerUri { get; set; }
		
		/// <summary>
		/// The globally unique identifier for the server software.
		/// </summary>
		public virtual String ProductUri { get; set; }
		
		/// <summary>
		/// The name of the server suitable for presentation to users.
		/// </summary>
		public virtual LocalizedText[] ServerNames { get; set; }
		
		/// <summary>
		/// The type of application.
		/// </summary>
		public virtual ApplicationType ServerType { get; set; }
		
		/// <summary>
		/// The uri for a discvoery gateway that must be specifier when connecting to the server.
		/// </summary>
		public virtual String GatewayServerUri { get; set; }
		
		/// <summary>
		/// The URI to use when doing discovery operations on the server.
		/// </summary>
		public virtual String[] DiscoveryUrls { get; set; }
		
		/// <summary>
		/// The path to a file used to indicate the server is running.
		/// </summary>
		public virtual String SemaphoreFilePath { get; set; }
		
		/// <summary>
		/// If false then the server is currently unavailable.
		/// </summary>
		public virtual Boolean IsOnline { get; set; }
		
		#endregion
	}
}
