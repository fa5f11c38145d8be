namespace Opc.Types
{
	/// <summary>
	/// A base type for user identity tokens.
	/// </summary>
	public class UserIdentityToken : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// PolicyId identifies the token type.
			get { return NodeIds.UserIdentityToken_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// A string that identifies the user identity token type.
		/// </summary>
		public virtual string PolicyId { get; set; }  

	}
}
