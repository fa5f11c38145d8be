namespace Opc.Types
{
	/// <summary>
	/// A token representing a user identified by a X509 v3 certificate.
	/// </summary>
	public class X509IdentityToken : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// CertificateData holds the raw certificate bytes.
			get { return NodeIds.X509IdentityToken_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// A string that identifies the user identity token type.
		/// </summary>
		public virtual string PolicyId { get; set; }  

		/// <summary>
		/// The X509v3 certificate data.
		/// </summary>
		public virtual ByteString CertificateData { get; set; }  

	}
}
