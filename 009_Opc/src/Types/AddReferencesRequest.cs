#pragma warning disable 1591



namespace Opc.Types
{
    #region AddReferencesRequest Class
#if (!OPCUA_EXCLUDE_AddReferencesRequest)
    /// <summary>
    /// <para>Adds one or more references to the server address space.</para>
    /// </summary>
    public class AddReferencesRequest : IOpcObject, IOpcRequest
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.AddReferencesRequest_Encoding_DefaultBinary; }
        }

        public uint RequestId { get; set; }

        #region Public Properties
        /// <remarks />
        public virtual RequestHeader RequestHeader { get; set; }

        /// <remarks />
        public virtual AddReferencesItem[] ReferencesToAdd { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591
