namespace Opc.Types
{
    /// <summary>
    /// A reference to an operand in an event filter.
    /// </summary>
    public class ElementOperand : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.ElementOperand_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the index of the element.
        /// </summary>
        public virtual uint Index { get; set; }
        #endregion
    }

    /// <summary>
    /// A filter that selects on the value of an event.
    /// </summary>
    public class EventFilter : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.EventFilter_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the select clauses.
        /// </summary>
        public virtual SimpleAttributeOperand[] SelectClauses { get; set; }

        /// <summary>
        /// Gets or sets the where clause.
        /// </summary>
        public virtual ContentFilter WhereClause { get; set; }
        #endregion
    }

    /// <summary>
    /// Describes the runtime configuration for an endpoint.
    /// </summary>
    public class EndpointConfiguration : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.EndpointConfiguration_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the operation timeout.
        /// </summary>
        public virtual int OperationTimeout { get; set; }

        /// <summary>
        /// Gets or sets the UseBinaryEncoding.
        /// </summary>
        public virtual bool UseBinaryEncoding { get; set; }

        /// <summary>
        /// Gets or sets the MaxStringLength.
        /// </summary>
        public virtual int MaxStringLength { get; set; }

        /// <summary>
        /// Gets or sets the MaxByteStringLength.
        /// </summary>
        public virtual int MaxByteStringLength { get; set; }

        /// <summary>
        /// Gets or sets the MaxArrayLength.
        /// </summary>
        public virtual int MaxArrayLength { get; set; }

        /// <summary>
        /// Gets or sets the MaxMessageSize.
        /// </summary>
        public virtual int MaxMessageSize { get; set; }

        /// <summary>
        /// Gets or sets the BufferSize.
        /// </summary>
        public virtual int MaxBufferSize { get; set; }

        /// <summary>
        /// Gets or sets the ChannelLifetime.
        /// </summary>
        public virtual int ChannelLifetime { get; set; }

        /// <summary>
        /// Gets or sets the SecurityTokenLifetime.
        /// </summary>
        public virtual int SecurityTokenLifetime { get; set; }
        #endregion
    }

    /// <summary>
    /// The engineering units.
    /// </summary>
    public class EUInformation : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.EUInformation_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the NamespaceUri.
        /// </summary>
        public virtual string NamespaceUri { get; set; }

        /// <summary>
        /// Gets or sets the UnitId.
        /// </summary>
        public virtual int UnitId { get; set; }

        /// <summary>
        /// Gets or sets the DisplayName.
        /// </summary>
        public virtual LocalizedText DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        public virtual LocalizedText Description { get; set; }
        #endregion
    }

    /// <summary>
    /// An event field list
    /// </summary>
    public class EventFieldList : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.EventFieldList_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ClientHandle.
        /// </summary>
        public virtual uint ClientHandle { get; set; }

        /// <summary>
        /// Gets or sets the EventFields.
        /// </summary>
        public virtual Variant[] EventFields { get; set; }
        #endregion
    }

    /// <summary>
    /// An event field list
    /// </summary>
    public class HistoryEventFieldList : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.Unspecified;

        /// <summary>
        /// Gets or sets the EventFields.
        /// </summary>
        public virtual Variant[] EventFields { get; set; }
        #endregion
    }

    /// <summary>
    /// A path to an attribute of a node.
    /// </summary>
    public class SimpleAttributeOperand : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.SimpleAttributeOperand_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the NodeId.
        /// </summary>
        public virtual NodeId TypeDefinitionId { get; set; }

        /// <summary>
        /// Gets or sets the browse paths.
        /// </summary>
        public virtual QualifiedName[] BrowsePath { get; set; }

        /// <summary>
        /// Gets or sets the AttributeId.
        /// </summary>
        public virtual uint AttributeId { get; set; }

        /// <summary>
        /// Gets or sets the IndexRange.
        /// </summary>
        public virtual string IndexRange { get; set; }
        #endregion
    }

    /// <summary>
    /// The result of a event filter.
    /// </summary>
    public class EventFilterResult : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.EventFilterResult_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the SelectClauseResults.
        /// </summary>
        public virtual StatusCodes[] SelectClauseResults { get; set; }

        /// <summary>
        /// Gets or sets the SelectClauseDiagnosticInfos
        /// </summary>
        public virtual DiagnosticInfo[] SelectClauseDiagnosticInfos { get; set; }

        /// <summary>
        /// Gets or sets the WhereClauseResult.
        /// </summary>
        public virtual ContentFilterResult WhereClauseResult { get; set; }
        #endregion
    }

    /// <summary>
    /// An event notification.
    /// </summary>
    public class EventNotification : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.EventNotification_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the Events.
        /// </summary>
        public virtual EventFieldList[] Events { get; set; }
        #endregion
    }
}
