using System;

namespace Opc.Types
{
	/// <summary>
	/// Reads attributes of nodes. MaxAge is in milliseconds; per its description a value of 0 asks
	/// for a fresh value rather than a cached one.
	/// </summary>
	public class ReadRequest : IOpcObject, Opc.Types.IOpcRequest
	{		
		/// <summary>
		/// Fixed encoding id for read requests.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ReadRequest_Encoding_DefaultBinary; } }
		/// <summary>
		/// Local value, outside the encoded body.
		/// </summary>
		public uint RequestId { get; set; }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The header that contains additional information for the request.
		/// </summary>
		#pragma warning disable 0109
		public new virtual RequestHeader RequestHeader { get; set; }
		#pragma warning restore 0109
		
		/// <summary>
		/// The maximum age of the value to read in milliseconds. If 0 can Eg. Locally cached value. If a value is older than this age it must be refreshed from the data source.
		/// </summary>
		public virtual Double MaxAge { get; set; }
		
		/// <summary>
		/// An enumeration that specifies the timestamps to be returned for each requested Value attribute.
		/// </summary>
		public virtual TimestampsToReturn TimestampsToReturn { get; set; }
		
		/// <summary>
		/// The nodes and attributes to read.
		/// </summary>
		public virtual ReadValueId[] NodesToRead { get; set; }
		
		#endregion
	}
}
