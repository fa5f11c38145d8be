using System;

namespace Opc.Types
{
	/// <summary>
	/// A certificate describing a software product.
	/// </summary>
	public class SoftwareCertificate : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// IssueDate and BuildDate are DateTime value types and hold default(DateTime) until
			// they are set.
			get { return NodeIds.SoftwareCertificate_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The name of the product being certified.
		/// </summary>
		public virtual string ProductName { get; set; }  

		/// <summary>
		/// The unique identifier of the product.
		/// </summary>
		public virtual string ProductUri { get; set; }  

		/// <summary>
		/// The name of the company or entity responsible for the product.
		/// </summary>
		public virtual string VendorName { get; set; }  

		/// <summary>
		/// The vendor specific certificate that allows the product to be verified.
		/// </summary>
		public virtual string VendorProductCertificate { get; set; }  

		/// <summary>
		/// The version of the software being certified.
		/// </summary>
		public virtual string SoftwareVersion { get; set; }  

		/// <summary>
		/// Build number for the software being certified.
		/// </summary>
		public virtual string BuildNumber { get; set; }  

		/// <summary>
		/// Build date for the software being certified.
		/// </summary>
		public virtual DateTime BuildDate { get; set; }  

		/// <summary>
		/// The name of the authority that issued the certificate.
		/// </summary>
		public virtual string IssuedBy { get; set; }  

		/// <summary>
		/// The date that the certificate was issued.
		/// </summary>
		public virtual DateTime IssueDate { get; set; }  

		/// <summary>
		/// Additional information about the results of the conformance tests.
		/// </summary>
		public virtual SupportedProfile[] SupportedProfiles { get; set; }  

	}
}
