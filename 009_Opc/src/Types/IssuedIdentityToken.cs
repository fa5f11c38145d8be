namespace Opc.Types
{
	/// <summary>
	/// A token representing a user identified by a WS-Security xml token.
	/// </summary>
	public class IssuedIdentityToken : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// TokenData holds the raw token bytes, and EncryptionAlgorithm names any encryption
			// applied to them.
			get { return NodeIds.IssuedIdentityToken_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// A string that identifies the user identity token type.
		/// </summary>
		public virtual string PolicyId { get; set; }  

		/// <summary>
		/// An xml element that contains the user identification information.
		/// </summary>
		public virtual ByteString TokenData { get; set; }  

		/// <summary>
		/// The encryption algorithm applied to the data.
		/// </summary>
		public virtual string EncryptionAlgorithm { get; set; }  

	}
}
