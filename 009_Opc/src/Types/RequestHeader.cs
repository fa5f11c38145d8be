#pragma warning disable 1591

using System;


namespace Opc.Types
{
    #region RequestHeader Class
#if (!OPCUA_EXCLUDE_RequestHeader)
    /// <summary>
    /// Common parameters for all requests submitted to a server.
    /// </summary>
    public class RequestHeader : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.RequestHeader_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual NodeId AuthenticationToken { get; set; }

        /// <remarks />
        public virtual DateTime Timestamp { get; set; }

        /// <remarks />
        public virtual uint RequestHandle { get; set; }

        /// <remarks />
        public virtual uint ReturnDiagnostics { get; set; }

        /// <remarks />
        public virtual string AuditEntryId { get; set; }

        /// <remarks />
        public virtual uint TimeoutHint { get; set; }

        /// <remarks />
        public virtual ExtensionObject AdditionalHeader { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591
