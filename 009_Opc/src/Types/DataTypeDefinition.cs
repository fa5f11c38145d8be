using System;

namespace Opc.Types
{
	/// <summary>
	/// Describes a structured data type by name, base type and fields. BaseType is only meaningful
	/// when this type is a subtype.
	/// </summary>
	public class DataTypeDefinition : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; the four properties below make up its binary body.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.DataTypeDefinition_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The fields in the structure.
		/// </summary>
		public virtual Variant[] Field { get; set; }
		
		/// <summary>
		/// The name of the data type.
		/// </summary>
		public virtual QualifiedName Name { get; set; }
		
		/// <summary>
		/// The name of the data type that is subtyped (in the event that this type is a subtype).
		/// </summary>
		public virtual QualifiedName BaseType { get; set; }
		
		/// <summary>
		/// The symbolic name for the data type.
		/// </summary>
		public virtual String SymbolicName { get; set; }
		
		#endregion
	}
}
