namespace Opc.Types
{
    /// <summary>
    /// A list of data values.
    /// </summary>
    public class HistoryData : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.HistoryData_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the DataValues.
        /// </summary>
        public virtual DataValue[] DataValues { get; set; }
        #endregion
    }

    /// <summary>
    /// A list of event field lists.
    /// </summary>
    public class HistoryEvent : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.HistoryEvent_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the Events.
        /// </summary>
        public virtual EventNotification[] Events { get; set; }
        #endregion
    }
    
    /// <summary>
    /// A request to read values from history.
    /// </summary>
    public class HistoryReadValueId : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.HistoryReadValueId_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the NodeId.
        /// </summary>
        public virtual NodeId NodeId { get; set; }

        /// <summary>
        /// Gets or sets the IndexRange.
        /// </summary>
        public virtual string IndexRange { get; set; }

        /// <summary>
        /// Gets or sets the DataEncoding.
        /// </summary>
        public virtual QualifiedName DataEncoding { get; set; }

        /// <summary>
        /// Gets or sets the ContinuationPoint.
        /// </summary>
        public virtual ByteString ContinuationPoint { get; set; }
        #endregion
    }

    /// <summary>
    /// A request to read history.
    /// </summary>
    public class HistoryReadRequest : IOpcObject, IOpcRequest
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.HistoryReadRequest_Encoding_DefaultBinary;
        #endregion

        #region IOpcRequest Members       
        /// <summary>
        /// Gets or sets the requestId.
        /// </summary>
        public uint RequestId { get; set; }

        /// <summary>
        /// Gets or sets the RequestHeader.
        /// </summary>
        public virtual RequestHeader RequestHeader { get; set; }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the HistoryReadDetails.
        /// </summary>
        public virtual ExtensionObject HistoryReadDetails { get; set; }

        /// <summary>
        /// Gets or sets the TimeStampsType.
        /// </summary>
        public virtual TimestampsToReturn TimestampsToReturn { get; set; }

        /// <summary>
        /// Gets or sets the ReleaseContinuationPoints.
        /// </summary>
        public virtual bool ReleaseContinuationPoints { get; set; }
        /// <summary>
        /// Gets or sets the NodesToRead.
        /// </summary>
        public virtual HistoryReadValueId[] NodesToRead { get; set; }
        #endregion
    }

    /// <summary>
    /// The result of a history read.
    /// </summary>
    public class HistoryReadResult : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.HistoryReadResult_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the StatusCode.
        /// </summary>
        public virtual StatusCodes StatusCode { get; set; }

        /// <summary>
        /// Gets or sets the ContinuationPoint.
        /// </summary>
        public virtual ByteString ContinuationPoint { get; set; }

        /// <summary>
        /// Gets or sets the HistoryData.
        /// </summary>
        public virtual ExtensionObject HistoryData { get; set; }
        #endregion
    }

    /// <summary>
    /// A response to history read request.
    /// </summary>
    public class HistoryReadResponse : IOpcObject, IOpcResponse
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.HistoryReadResponse_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ResponseHeader.
        /// </summary>
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <summary>
        /// Gets or sets the results.
        /// </summary>
        public virtual HistoryReadResult[] Results { get; set; }

        /// <summary>
        /// Gets or sets the DiagnosticInfos.
        /// </summary>
        public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
        #endregion
    }

    /// <summary>
    /// A structure containing history update details.
    /// </summary>
    public class HistoryUpdateDetails : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.HistoryUpdateDetails_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the NodeId.
        /// </summary>
        public virtual NodeId NodeId { get; set; }
        #endregion
    }

    /// <summary>
    /// A request to update values in history.
    /// </summary>
    public class HistoryUpdateRequest : IOpcObject, IOpcRequest
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.HistoryUpdateRequest_Encoding_DefaultBinary;
        #endregion

        #region IOpcRequest Members       
        /// <summary>
        /// Gets or sets the requestId.
        /// </summary>
        public uint RequestId { get; set; }

        /// <summary>
        /// Gets or sets the RequestHeader.
        /// </summary>
        public virtual RequestHeader RequestHeader { get; set; }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the HistoryUpdateDetails.
        /// </summary>
        public virtual ExtensionObject[] HistoryUpdateDetails { get; set; }
        #endregion
    }

    /// <summary>
    /// The result of a history update.
    /// </summary>
    public class HistoryUpdateResult : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.HistoryUpdateResult_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the StatusCode.
        /// </summary>
        public virtual StatusCodes StatusCode { get; set; }

        /// <summary>
        /// Gets or sets the OperationResults.
        /// </summary>
        public virtual StatusCodes[] OperationResults { get; set; }

        /// <summary>
        /// Gets or sets the DiagnosticInfos.
        /// </summary>
        public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
        #endregion
    }

    /// <summary>
    /// A response to history update request.
    /// </summary>
    public class HistoryUpdateResponse : IOpcObject, IOpcResponse
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.HistoryUpdateResponse_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ResponseHeader.
        /// </summary>
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <summary>
        /// Gets or sets the results.
        /// </summary>
        public virtual HistoryUpdateResult[] Results { get; set; }

        /// <summary>
        /// Gets or sets the DiagnosticInfos.
        /// </summary>
        public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
        #endregion
    }

    /// <summary>
    /// A literal operand.
    /// </summary>
    public class LiteralOperand : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.LiteralOperand_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        public virtual Variant Value { get; set; }
        #endregion
    }
}
