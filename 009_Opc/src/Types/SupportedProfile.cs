using System;

namespace Opc.Types
{
	/// <summary>
	/// A profile supported by a software product.
	/// </summary>
	public class SupportedProfile : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// ComplianceDate is a DateTime value type, so it is never null.
			get { return NodeIds.SupportedProfile_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The uri for the organization that produced the product.
		/// </summary>
		public virtual string OrganizationUri { get; set; }  

		/// <summary>
		/// The identifier for the selected profile.
		/// </summary>
		public virtual string ProfileId { get; set; }  

		/// <summary>
		/// The name of the compliance tool that produced the results.
		/// </summary>
		public virtual string ComplianceTool { get; set; }  

		/// <summary>
		/// The date when the conformance tests were performed.
		/// </summary>
		public virtual DateTime ComplianceDate { get; set; }  

		/// <summary>
		/// The level of conformance that was achieved for the profile.
		/// </summary>
		public virtual ComplianceLevel ComplianceLevel { get; set; }  

		/// <summary>
		/// A list of unit ids that are not supported in the namespace.
		/// </summary>
		public virtual string[] UnsupportedUnitIds { get; set; }  

	}
}
