/*
 * Plain data classes with public fields that hold the SLP version 2 messages, each message class
 * starting with an SlpHeader and adding that message's body fields. The three enums hold the
 * function IDs, the error codes and the header flag bits that those classes carry. The classes
 * have no behaviour, so any checks on length, order or contents fall to the code that fills and
 * reads them.
 */
#region Using Directives
using System;
#endregion

#pragma warning disable 1591

namespace Slp
{
	/// <summary>
	/// The messages of SLP version 2 (RFC 2608) as SlpProtocol encodes and decodes them
	/// </summary>
	public class SlpHeader
	{
		public byte Version;
		public SlpMessageType Function_ID;
		/// <summary>
		/// RFC 2608 carries the message length as a three-byte field covering the whole message,
		/// header included; it is held here in a wider UInt32.
		/// </summary>
		public UInt32 Length;
		public SlpHeaderFlag Flags;
		/// <summary>
		/// The RFC 2608 header also uses three bytes for this offset, and zero means the message
		/// has no extensions.
		/// </summary>
		public UInt32 NextExtensionOffset;
		public UInt16 XID;
		public string LanguageTag;
		/// <summary>
		/// Extension blocks are chained on the wire, each one pointing to the next through its own
		/// NextExtensionOffset.
		/// </summary>
		public SlpExtensionBlock[] ExtensionData;
	}

	public class SlpExtensionBlock
	{
		public UInt16 ExtensionID;
		/// <summary>
		/// Zero ends the extension chain, as in the header.
		/// </summary>
		public UInt32 NextExtensionOffset;
		public byte[] ExtensionData;
	}

	public class SlpAuthenticationBlock
	{
		public UInt16 BlockStructureDescriptor;
		public UInt16 AuthenticationBlockLength;
		public UInt32 Timestamp;
		public string SLP_SPI;
		public byte[] StructuredAuthenticationBlock;
	}

	public class SlpUrlEntry
	{
		public byte Reserved;
		/// <summary>
		/// Lifetime of the URL in seconds, as RFC 2608 defines it.
		/// </summary>
		public UInt16 Lifetime;
		public string Url;
		public SlpAuthenticationBlock[] AuthenticationBlocks;
	}

	public class SlpServiceRequest
	{
		public SlpHeader Header;
		/// <summary>
		/// Comma-separated addresses of agents that have already answered, so that they don't
		/// answer a repeated multicast request again.
		/// </summary>
		public string PreviousResponseList;
		public string ServiceType;
		public string ScopeList;
		public string Predicate;
		public string SLP_SPI;
	}

	public class SlpServiceReply
	{
		public SlpHeader Header;
		/// <summary>
		/// A reply carries an error code, and for an error reply the URL list is empty.
		/// </summary>
		public SlpError ErrorCode;
		public SlpUrlEntry[] UrlEntries;
	}

	public class SlpAttributeRequest
	{
		public SlpHeader Header;
		public string PreviousResponseList;
		public string Url;
		public string ScopeList;
		public string TagList;
		public string SLP_SPI;
	}

	public class SlpAttributeReply
	{
		public SlpHeader Header;
		public SlpError ErrorCode;
		public string AttributeList;
		public SlpAuthenticationBlock[] AttributeAuthenticationBlocks;
	}

	public class SlpServiceTypeRequest
	{
		public SlpHeader Header;
		public string PreviousResponseList;
		public string NamingAuthority;
		public string ScopeList;
	}

	public class SlpServiceTypeReply
	{
		public SlpHeader Header;
		public SlpError ErrorCode;
		public string ServiceTypeList;
	}

	public class SlpServiceRegistration
	{
		public SlpHeader Header;
		public SlpUrlEntry UrlEntry;
		public string ServiceType;
		public string ScopeList;
		public string AttributeList;
		public SlpAuthenticationBlock[] AttributeAuthenticationBlocks;
	}

	public class SlpServiceDeregistration
	{
		public SlpHeader Header;
		public string ScopeList;
		public SlpUrlEntry UrlEntry;
		public string TagList;
	}

	public class SlpServiceAcknowledgment
	{
		public SlpHeader Header;
		public SlpError ErrorCode;
	}

	public class SlpDirectoryAgentAdvertisement
	{
		public SlpHeader Header;
		public SlpError ErrorCode;
		public UInt32 StatelessBootTime;
		public string Url;
		public string ScopeList;
		public string AttributeList;
		public string SLP_SPI;
		public SlpAuthenticationBlock[] AuthenticationBlocks;
	}

	public class SlpServiceAgentAdvertisement
	{
		public SlpHeader Header;
		public string Url;
		public string ScopeList;
		public string AttributeList;
		public SlpAuthenticationBlock[] AuthenticationBlocks;
	}

	/// <summary>
	/// The function IDs of RFC 2608, section 8
	/// </summary>
	public enum SlpMessageType : byte
	{
		SrvRqst = 1,
		SrvRply = 2,
		SrvReg = 3,
		SrvDeReg = 4,
		SrvAck = 5,
		AttrRqst = 6,
		AttrRply = 7,
		DAAdvert = 8,
		SrvTypeRqst = 9,
		SrvTypeRply = 10,
		SAAdvert = 11
	}

	/// <summary>
	/// The error codes of RFC 2608, section 7
	/// </summary>
	public enum SlpError : ushort
	{
		Ok = 0,
		ParseError = 2,
		ScopeNotSupported = 4
	}

	/// <summary>
	/// The header flags of RFC 2608, section 8: Overflow, Fresh and Request Multicast
	/// </summary>
	[Flags]
	public enum SlpHeaderFlag : ushort
	{
		/// <summary>
		/// Each flag is one of the top three bits of the 16-bit flags field, so they can be
		/// combined with a bitwise or.
		/// </summary>
		None = 0,
		Overflow = 0x8000,
		Fresh = 0x4000,
		/// <summary>
		/// Set when the request is sent by multicast or broadcast.
		/// </summary>
		RequestMulticast = 0x2000
	}
}
#pragma warning restore 1591
