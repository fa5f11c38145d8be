using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Opc.Types
{
    #region BaseObjectType Class

    /// <summary>
    /// A default instance of a BaseObjectType.
    /// </summary>
    [ObjectType("i=58")]
    public abstract class BaseObjectType : BaseType
    {
    } 
    #endregion

    /// <summary>
    /// A default instance of a FolderType.
    /// </summary>
    [ObjectType("i=61")]
    public class FolderType : BaseObjectType
    {          
    }
    
    /// <summary>
    /// A type that defines standard properties for a DataTypeSystem.
    /// </summary>
    [ObjectType("i=75")]
    public class DataTypeSystemType : BaseObjectType
    {
    }

     /// <summary>
    /// A type that defines standard properties for a DataTypeEncoding.
    /// </summary>
    [ObjectType("i=76")]
    public class DataTypeEncodingType : BaseObjectType
    {
    }
    
    /// <summary>
    /// A type that defines standard properties for a ModellingRule.
    /// </summary>
    [ObjectType("i=77")]
    public class ModellingRuleType : BaseObjectType
    {
        #region ModellingRuleType Properties
        /// <summary>
        /// Gets or sets a flag describing how child instances are named relative to instances of the ModellingRule.
        /// </summary>
        /// <value>
        /// The NamingRule.
        /// </value>
        public virtual NamingRule NamingRule { get; set; }
        #endregion
    }
    
    /// <summary>
    /// A type that defines standard properties provided by the Server object.
    /// </summary>
    [ObjectType("i=2004")]
    public class ServerType : BaseObjectType
    {
        #region ServerType Properties

        /// <summary>
        ///  Gets or sets the ServerArray.
        /// </summary>
        public virtual string ServerArray { get; set; }

        /// <summary>
        /// Gets or sets the NamespaceArray.
        /// </summary>
        public virtual string NamespaceArray { get; set; }
        
        /// <summary>
        /// Gets or sets the ServerStatus.
        /// </summary>
        public virtual ServerStatusType ServerStatus { get; set; }

        /// <summary>
        /// Gets or sets the ServiceLevel.
        /// </summary>
        public virtual byte ServiceLevel { get; set; }

        /// <summary>
        /// Gets or sets the Auditing.
        /// </summary>
        public virtual bool Auditing { get; set; }

        /// <summary>
        /// The capabilities that are supported by the server.
        /// </summary>
        public virtual ServerCapabilitiesType ServerCapabilities { get; set; }

        /// <summary>
        ///  The diagnostics information provided by the server.
        /// </summary>
        public virtual ServerDiagnosticsType ServerDiagnostics { get; set; }

        /// <summary>
        /// Gets or sets the VendorServerInfo.
        /// </summary>
        public virtual VendorServerInfoType VendorServerInfo { get; set; }

        /// <summary>
        /// Gets or sets the ServerRedundancy.
        /// </summary>
        public virtual ServerRedundancyType ServerRedundancy { get; set; }
        #endregion

    }

    /// <summary>
    /// A type that defines standard properties provided by the Server object.
    /// </summary>
    [ObjectType("i=2013")]
    public class ServerCapabilitiesType : BaseObjectType
    {
        #region ServerCapabilitiesType Properties
        /// <summary>
        ///  The human-readable name for the capability profile.
        /// </summary>
        public virtual string ServerProfileArray { get; set; }
        
        /// <summary>
        /// The set of locales that are supported by the server.
        /// </summary>
        public virtual string LocaleIdArray { get; set; }

        /// <summary>
        /// The minimum sampling rate supported by the server.
        /// </summary>
        public virtual int MinSupportedSampleRate { get; set; }

        /// <summary>
        /// The maximum number of continuation points for Browse operations per session. Zero means no maximum.
        /// </summary>
        public virtual ushort MaxBrowseContinuationPoints { get; set; }
        
        /// <summary>
        /// The maximum number of continuation points for QueryFirst and QueryNext operations. Zero means no maximum.
        /// </summary>
        public virtual ushort MaxQueryContinuationPoints { get; set; }

        /// <summary>
        /// The maximum number of continuation points for HistoryRead operations per session. Zero means no maximum.
        /// </summary>
        public virtual ushort MaxHistoryContinuationPoints { get; set; }
     
        /// <summary>
        /// The software certificates used by the server.
        /// </summary>
        public virtual SoftwareCertificate SoftwareCertificates { get; set; }

        /// <summary>
        /// Folder which exposes info about the modelling rules are supported by the server.
        /// </summary>
        public virtual FolderType ModellingRules { get; set; }

        /// <summary>
        /// Folder which exposes info about the aggregate functions are supported by the server.
        /// </summary>
        public virtual FolderType AggregateFunctions { get; set; }
        #endregion
    }

    /// <summary>
    /// A type that defines standard properties provided by the ServerDiagnostics object.
    /// </summary>
    [ObjectType("i=2020")]
    public class ServerDiagnosticsType : BaseObjectType
    {
        #region ServerDiagnosticsType Properties
        /// <summary>
        /// Gets or sets the ServerDiagnosticsSummary.
        /// </summary>
        public virtual ServerDiagnosticsSummaryType ServerDiagnosticsSummary { get; set; }

        /// <summary>
        /// Gets or sets the SamplingIntervalDiagnosticsArray.
        /// </summary>
        [Optional]
        public virtual SamplingIntervalDiagnosticsArrayType SamplingIntervalDiagnosticsArray { get; set; }

        /// <summary>
        /// The information about the subscriptions currently held by the server.
        /// </summary>
        public virtual SubscriptionDiagnosticsArrayType SubscriptionDiagnosticsArray { get; set; }

        /// <summary>
        /// The information about the sessions currently held by the server.
        /// </summary>
        public virtual SessionsDiagnosticsSummaryType SessionsDiagnosticsSummary { get; set; }

        /// <summary>
        /// Gets or sets the EnabledFlag.
        /// </summary>
        public virtual bool EnabledFlag { get; set; }
        #endregion
    }
    
    /// <summary>
    /// A type that defines standard properties for a SessionsDiagnosticsSummary.
    /// </summary>
    [ObjectType("i=2026")]
    public class SessionsDiagnosticsSummaryType : BaseObjectType
    {
        #region SessionsDiagnosticsSummaryType Properties
        /// <summary>
        /// Gets or sets the information about the sessions currently active in the server.
        /// </summary>          
        public virtual SessionDiagnosticsArrayType SessionDiagnosticsArray { get; set; }

        /// <summary>
        /// Gets or sets the information about the security aspects associated with sessions currently active in the server.
        /// </summary>          
        public virtual SessionSecurityDiagnosticsArrayType SessionSecurityDiagnosticsArray { get; set; }        
        #endregion
    }

    /// <summary>
    /// A type that defines standard properties provided for each session.
    /// </summary>
    [ObjectType("i=2029")]
    public class SessionDiagnosticsObjectType : BaseObjectType
    {
        #region SessionDiagnosticsObjectType Properties
        /// <summary>
        /// Gets or sets the SessionDiagnostics.
        /// </summary>
        public virtual SessionDiagnosticsVariableType SessionDiagnostics { get; set; }

        /// <summary>
        /// Gets or sets the SessionSecurityDiagnostics.
        /// </summary>
        public virtual SessionSecurityDiagnosticsType SessionSecurityDiagnostics { get; set; }

        /// <summary>
        /// Gets or sets the SubscriptionDiagnosticsArray.
        /// </summary>
        public virtual SubscriptionDiagnosticsArrayType SubscriptionDiagnosticsArray { get; set; }
        #endregion
    }

    /// <summary>
    /// A type that defines standard properties provided by the VendorServerInfo object.
    /// </summary>
    [ObjectType("i=2033")]
    public class VendorServerInfoType : BaseObjectType
    {
    }
    
    /// <summary>
    /// A type that defines standard properties for a ServerRedundancy.
    /// </summary>
    [ObjectType("i=2034")]
    public class ServerRedundancyType : BaseObjectType
    {
        #region ServerRedundancyType Properties
        /// <summary>
        /// Gets or sets a value indicating how redundancy is supported by the server.
        /// </summary>
        /// <value>
        /// The redundancy support.
        /// </value>       
        public virtual RedundancySupport RedundancySupport { get; set; }        
        #endregion
    }        

    /// <summary>
    /// A type that defines standard properties for an Event.
    /// </summary>
    [ObjectType("i=2041")]
    public abstract class BaseEventType : BaseObjectType
    {        
        #region BaseEventType Properties
        
        /// <summary>
        /// Gets or sets the EventId.
        /// </summary>
        public virtual ByteString EventId { get; set; }

        /// <summary>
        /// Gets or sets the EventType.
        /// </summary>
        public virtual NodeId EventType { get; set; }

        /// <summary>
        /// Gets or sets the SourceNode.
        /// </summary>
        public virtual NodeId SourceNode { get; set; }

        /// <summary>
        /// Gets or sets the SourceName.
        /// </summary>
        public virtual string SourceName { get; set; }
        
        /// <summary>
        /// Gets or sets the Time.
        /// </summary>
        public virtual DateTime Time { get; set; }

        /// <summary>
        /// Gets or sets the ReceiveTime.
        /// </summary>
        public virtual DateTime ReceiveTime { get; set; }

        /// <summary>
        /// Gets or sets the LocalTime.
        /// </summary>
        public virtual TimeZoneDataType LocalTime { get; set; }

        /// <summary>
        /// Gets or sets the Message.
        /// </summary>
        public virtual LocalizedText Message { get; set; }

        /// <summary>
        /// Gets or sets the Severity.
        /// </summary>
        public virtual ushort Severity { get; set; }
        #endregion

        /// <summary>
        /// Gets the value of the event field the matches the operand.
        /// </summary>
        /// <param name="select">The select.</param>
        /// <returns>The value of the specified event field; null otherwise.</returns>
        public virtual Variant GetValue(SimpleAttributeOperand select)
        {
            // No browse path means no field to select. The caller gets null, and GetFields
            // replaces it with a null Variant.
            if (select == null || select.BrowsePath == null || select.BrowsePath.Length == 0)
            {
                return null;
            }

            // Only the first segment of the browse path is looked at. Deeper segments are ignored.
            QualifiedName browseName = select.BrowsePath[0];

            // Field names are matched case-sensitively against the standard property names.
            switch (browseName.Name)
            {
                case "EventId": { return new Variant(EventId); }
                case "EventType": { return new Variant(EventType); }
                case "SourceNode": { return new Variant(SourceNode); }
                case "SourceName": { return new Variant(SourceName); }
                case "Time": { return new Variant(Time); }
                case "ReceiveTime": { return new Variant(ReceiveTime); }
                case "LocalTime": { return new Variant(LocalTime); }
                case "Message": { return new Variant(Message); }
                case "Severity": { return new Variant(Severity); }
                // Plain events always report Retain as false. BaseConditionType overrides this
                // with its real Retain property.
                case "Retain": { return new Variant(false); }
            }

            // An unknown field name gives null, not an error.
            return null;
        }

        /// <summary>
        /// Gets the values of all of the event fields that match the event filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public List<Variant> GetFields(EventFilter filter)
        {
            // Always returns a list and never null. With no select clauses the list is empty.
            List<Variant> variants = new List<Variant>();

            if (filter == null || filter.SelectClauses == null || filter.SelectClauses.Length == 0)
            {
                return variants;
            }

            foreach (SimpleAttributeOperand operand in filter.SelectClauses)
            {
                // This is a virtual call, so subclass overrides such as BaseConditionType add
                // their own fields.
                Variant field = GetValue(operand);

                if (field == null)
                {
                    // null value must be explicity returned so that indexes of the fileds map back
                    // onto the filter's select clauses.
                    field = new Variant(null);
                }

                // The output keeps one entry per select clause, in the same order.
                variants.Add(field);
            }

            return variants;
        } 
    }

    /// <summary>
    /// A default instance of a StateMachineType.
    /// </summary>
    [ObjectType("i=2299")]
    public class StateMachineType : BaseObjectType
    {
        #region StateMachineType Properties
        /// <summary>
        /// Gets or sets a value indicating the current state to the StateMachine.
        /// </summary>
        /// <value>The state of the current.</value>
        public virtual StateVariableType CurrentState { get; set; }
        
        /// <summary>
        /// Gets or sets the last transition.
        /// </summary>
        /// <value>The last transition.</value>
        [Optional]
        public virtual TransitionVariableType LastTransition { get; set; }     
        #endregion
    }

    /// <summary>
    /// A default instance of a StateType.
    /// </summary>
    [ObjectType("i=2307")]
    public class StateType : BaseObjectType
    {
        #region StateType Properties
        /// <summary>
        /// Gets or sets the state number.
        /// </summary>
        /// <value>
        /// The state number.
        /// </value>
        public virtual uint StateNumber { get; set; }
        #endregion
    }

    /// <summary>
    /// A default instance of a TransitionType.
    /// </summary>
    [ObjectType("i=2310")]
    public class TransitionType : BaseObjectType
    {
    }    

    /// <summary>
    /// A type that defines standard properties for an HistoricalConfiguration.
    /// </summary>
    [ObjectType("i=2318")]
    public class HistoricalConfigurationType : BaseObjectType
    {
        #region HistoricalConfigurationType Properties
        /// <summary>
        /// The aggregate configuration.
        /// </summary>
        public virtual AggregateConfiguration AggregateConfiguration { get; set; }

        /// <summary>
        /// Whether stepped interpolation applies for the node.
        /// </summary>       
        [Optional]
        public virtual bool Stepped { get; set; }

        /// <summary>
        /// The exception deviation definition from the server.
        /// </summary>
        [Optional]
        public virtual string Definition { get; set; }

        /// <summary>
        /// The maximum time interval that the server will wait between sampling the value.
        /// </summary>
        [Optional]
        public virtual int MaxTimeInterval { get; set; }

        /// <summary>
        /// The minimum time interval between changes stored by the server.
        /// </summary>
        [Optional]
        public virtual int MinTimeInterval { get; set; }

        /// <summary>
        /// The exception deviation used by the server.
        /// </summary>
        [Optional]
        public virtual double ExceptionDeviation { get; set; }

        /// <summary>
        /// The units or use for the ExceptionDeviation property.
        /// </summary>
        [Optional]
        public virtual ExceptionDeviationFormat ExceptionDeviationFormat { get; set; }
        #endregion

    }

    /// <summary>
    /// A default instance of a HistoricalEventConfigurationType.
    /// </summary>
    [ObjectType("i=2329")]
    public class HistoricalEventConfigurationType : BaseObjectType
    {
    }

    /// <summary>
    /// A default instance of a HistoryServerCapabilitiesType.
    /// </summary>
    [ObjectType("i=2330")]
    public class HistoryServerCapabilitiesType : BaseObjectType
    {
        #region HistoryServerCapabilitiesType Properties

        /// <summary>
        /// Gets or sets the AccessHistoryDataCapability.
        /// </summary>
        public virtual bool AccessHistoryDataCapability { get; set; }

        /// <summary>
        /// Gets or sets the AccessEventsCapability.
        /// </summary>
        public virtual bool AccessEventsCapability { get; set; }

        /// <summary>
        /// Gets or sets the MaxReturnValues.
        /// </summary>
        public virtual uint MaxReturnValues { get; set; }
                
        /// <summary>
        /// Gets or sets the InsertDataCapability.
        /// </summary>
        public virtual bool InsertDataCapability { get; set; }

        /// <summary>
        /// Gets or sets the ReplaceDataCapability.
        /// </summary>
        public virtual bool ReplaceDataCapability { get; set; }

        /// <summary>
        /// Gets or sets the UpdateDataCapability.
        /// </summary>
        public virtual bool UpdateDataCapability { get; set; }

        /// <summary>
        /// Gets or sets the DeleteRawCapability.
        /// </summary>
        public virtual bool DeleteRawCapability { get; set; }

        /// <summary>
        /// Gets or sets the DeleteAtTimeCapability.
        /// </summary>
        public virtual bool DeleteAtTimeCapability { get; set; }
        #endregion

    }

    /// <summary>
    /// A default instance of a AggregateFunctionType.
    /// </summary>
    [ObjectType("i=2340")]
    public class AggregateFunctionType : BaseObjectType
    {

    }

    /// <summary>
    /// A type that defines standard properties for an ConditionGroup.
    /// </summary>
    [ObjectType("i=2786")]
    public class ConditionGroupType : FolderType
    {
    }

    /// <summary>
    /// A type that defines standard properties provided by the Server object.
    /// </summary>
    [ObjectType("i=2036")]
    public class TransparentRedundancyType : ServerRedundancyType
    {
        #region TransparentRedundancyType Properties
        /// <summary>
        /// The identifier of the server to which the client is connected.
        /// </summary>
        public virtual string CurrentServerId { get; set; }

        /// <summary>
        /// A collection of the redundant servers.
        /// </summary>
        public virtual RedundantServerDataType RedundantServerArray { get; set; }
        #endregion
    }

    /// <summary>
    /// A type that defines standard properties provided by the Server object.
    /// </summary>
    [ObjectType("i=2039")]
    public class NonTransparentRedundancyType : ServerRedundancyType
    {
        #region NonTransparentRedundancyType Properties
        /// <summary>
        /// The identifiers for the other servers serving the same namespace.
        /// </summary>
        public virtual string ServerUriArray { get; set; }
        #endregion
    }
}
