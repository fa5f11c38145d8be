namespace Opc.Types
{
	/// <summary>
	/// A token representing a user identified by a user name and password.
	/// </summary>
	public class UserNameIdentityToken : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Password is raw bytes, and EncryptionAlgorithm names whatever was applied to them.
			get { return NodeIds.UserNameIdentityToken_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// A string that identifies the user identity token type.
		/// </summary>
		public virtual string PolicyId { get; set; }  

		/// <summary>
		/// The name identifying the user.
		/// </summary>
		public virtual string UserName { get; set; }  

		/// <summary>
		/// The password for the user.
		/// </summary>
		public virtual ByteString Password { get; set; }  

		/// <summary>
		/// The encryption algorithm applied to the password.
		/// </summary>
		public virtual string EncryptionAlgorithm { get; set; }  

	}
}
