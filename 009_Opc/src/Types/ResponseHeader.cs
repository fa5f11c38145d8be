#pragma warning disable 1591

using System;


namespace Opc.Types
{
    #region ResponseHeader Class
#if (!OPCUA_EXCLUDE_ResponseHeader)
    /// <summary>
    /// Common parameters for all responses returned by a server.
    /// </summary>
    public class ResponseHeader : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.ResponseHeader_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual DateTime Timestamp { get; set; }

        /// <remarks />
        public virtual uint RequestHandle { get; set; }

        /// <remarks />
        public virtual StatusCodes ServiceResult { get; set; }

        /// <remarks />
        public virtual DiagnosticInfo ServiceDiagnostics { get; set; }

        /// <remarks />
        public virtual string[] StringTable { get; set; }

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
