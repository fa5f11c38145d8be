namespace Opc.Types
{
	/// <summary>
	/// A user identity token used for anonymous access.
	/// </summary>
	public class AnonymousIdentityToken : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Only PolicyId is carried; there are no credentials.
			get { return NodeIds.AnonymousIdentityToken_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// A string that identifies the user identity token type.
		/// </summary>
		public virtual string PolicyId { get; set; }  

	}
}
