using System;

namespace Opc.Types
{
	/// <summary>
	/// Selects what to read from each node a query matches: a path, an attribute and optionally an
	/// array slice.
	/// </summary>
	public class QueryDataDescription : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id for this description, nested inside NodeTypeDescription.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.QueryDataDescription_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The relative path to the node containing the entries.
		/// </summary>
		public virtual RelativePath RelativePath { get; set; }
		
		/// <summary>
		/// The attribute to return (only Value attribute supported).
		/// </summary>
		public virtual UInt32 AttributeId { get; set; }
		
		/// <summary>
		/// The range of array indexes to return.
		/// </summary>
		public virtual String IndexRange { get; set; }
		
		#endregion
	}
}
