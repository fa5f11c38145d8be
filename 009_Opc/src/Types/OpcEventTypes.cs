using System;
using System.ServiceModel;
using System.Xml.Serialization;
using Opc.Serializing;

namespace Opc.Types
{  
    #region AuditEventType Class
    /// <summary>
    /// A base type for an audit event.
    /// </summary>
    [ObjectType("i=2052")]
    public abstract class AuditEventType : BaseEventType
    {     
        #region AuditEventType Properties

        /// <summary>
        /// The time that the event was raised by the server.
        /// </summary>
        public virtual DateTime ActionTimeStamp { get; set; }

        /// <summary>
        /// Set to false if the operation failed.
        /// </summary>
        public virtual bool Status { get; set; }

        /// <summary>
        /// The serverUri for the server that raised the event.
        /// </summary>
        public virtual string ServerId { get; set; }
        
        /// <summary>
        /// An external identifier for the audit entry provided by the client.
        /// </summary>
        public virtual string ClientAuditEntryId { get; set; }

        /// <summary>
        /// The identity of the client user that triggered the event.
        /// </summary>
        public virtual string ClientUserId { get; set; }        
        #endregion
    }
    #endregion

    /// <summary>
    /// A default instance of a SystemEventType.
    /// </summary>
    [ObjectType("i=2130")]
    public class SystemEventType : BaseEventType
    {

    }

    /// <summary>
    /// A default instance of a BaseModelChangeEventType.
    /// </summary>
    [ObjectType("i=2132")]
    public abstract class BaseModelChangeEventType : BaseEventType
    {

    }     

    /// <summary>
    /// An event raised when a state machine transition occurs.
    /// </summary>
    [ObjectType("i=2311")]
    public class TransitionEventType : BaseEventType
    {
        #region TransitionEventType Properties

        /// <summary>
        /// Describes the state before the Transition occurs.
        /// </summary>
        public virtual StateVariableType FromState { get; set; }

        /// <summary>
        /// Describes the state after the Transition has occurred.
        /// </summary>
        public virtual StateVariableType ToState { get; set; }

        /// <summary>
        /// A definition of the transition itself.
        /// </summary>
        public virtual TransitionVariableType Transition { get; set; }

        #endregion
    }

    /// <summary>
    /// A type that defines standard properties for a Condition.
    /// </summary>
    [ObjectType("i=2779")]
    public class BaseConditionType : BaseEventType
    {
        #region BaseConditionType Properties
        /// <summary>
        /// The Retain Property is a standard Property defined as part of the Addenda. 
        /// It is used to dictate whether or not the Condition should be shown to an Operator.
        /// </summary>
        public virtual bool Retain { get; set; }
        #endregion

        /// <summary>
        /// Gets the value of the event field the matches the operand.
        /// </summary>
        /// <param name="select">The select.</param>
        /// <returns>The value of the specified event field; null otherwise.</returns>
        public override Variant GetValue(SimpleAttributeOperand select)
        {
            // When nothing can be selected, the base class decides, and it returns null.
            if (select == null || select.BrowsePath == null || select.BrowsePath.Length == 0)
            {
                return base.GetValue(select);
            }

            QualifiedName browseName = select.BrowsePath[0];

            switch (browseName.Name)
            {
                // This overrides the base class's constant false, so a condition reports its real
                // Retain state.
                case "Retain": { return new Variant(Retain); }
            }

            // Every other field name is passed to the base class, so the shared event fields stay
            // handled in one place.
            return base.GetValue(select);
        }
    }

    /// <summary>
    /// An event raised when an event queue overflows.
    /// </summary>
    [ObjectType("i=3035")]
    public abstract class EventQueueOverflowEventType : BaseEventType
    {
    }

    #region AuditSecurityEventType Class
    /// <summary>
    /// A base type for a security related audit event.
    /// </summary>
    [ObjectType("i=2058")]
    public abstract class AuditSecurityEventType : AuditEventType
    {
        #region AuditSecurityEventType Members        
        #endregion
    }
    #endregion

    #region AuditSessionEventType Class
    /// <summary>
    /// A base type for a session related audit event.
    /// </summary>
    [ObjectType("i=2069")]
    public abstract class AuditSessionEventType : AuditEventType
    {
        #region AuditSessionEventType Properties

        /// <summary>
        /// The assigned session id.
        /// </summary>
        public virtual NodeId SessionId { get; set; }

        #endregion
    }
    #endregion

    #region AuditNodeManagementEventType Class
    /// <summary>
    /// A base type for a node management related audit event.
    /// </summary>
    [ObjectType("i=2090")]
    public abstract class AuditNodeManagementEventType : AuditEventType
    {
        #region AuditNodeManagementEventType Members        
        #endregion
    }
    #endregion

    #region AuditUpdateEventType Class
    /// <summary>
    /// A base type for an update related audit event.
    /// </summary>
    [ObjectType("i=2099")]
    public abstract class AuditUpdateEventType : AuditEventType
    {
        #region AuditUpdateEventType Members        
        #endregion
    }
    #endregion

    #region AuditUpdateMethodEventType Class
    /// <summary>
    /// A base type for an audit event related to calls to methods in a server.
    /// </summary>
    [ObjectType("i=2127")]
    public abstract class AuditUpdateMethodEventType : AuditEventType
    {
        #region AuditUpdateMethodEventType Properties

        /// <summary>
        /// The MethodId.
        /// </summary>
        public virtual NodeId MethodId { get; set; }

        /// <summary>
        /// The InputArguments.
        /// </summary>
        public virtual Variant InputArguments { get; set; }

        #endregion
    }
    #endregion

    #region AuditChannelEventType Class
    /// <summary>
    /// A base type for a secure channel related audit event.
    /// </summary>
    [ObjectType("i=2059")]
    public abstract class AuditChannelEventType : AuditSecurityEventType
    {
        #region AuditChannelEventType Properties

        /// <summary>
        /// The id the secure channel.
        /// </summary>
        public virtual string SecureChannelId { get; set; }
       
        #endregion
    }
    #endregion

    #region AuditCertificateEventType Class
    /// <summary>
    /// A base type for a certificate related audit event.
    /// </summary>
    [ObjectType("i=2080")]
    public abstract class AuditCertificateEventType : AuditSecurityEventType
    {
        #region AuditCertificateEventType Properties
        /// <summary>
        ///The certificate that was received.
        /// </summary>
        public virtual ByteString Certificate { get; set; }
        #endregion
    }
    #endregion

    #region AuditOpenSecureChannelEventType Class
    /// <summary>
    /// A base type for a secure channel related audit event.
    /// </summary>
    [ObjectType("i=2060")]
    public abstract class AuditOpenSecureChannelEventType : AuditChannelEventType
    {
        #region AuditOpenSecureChannelEventType Properties
    
        /// <summary>
        /// The clients application instance certificate.
        /// </summary>
        public virtual ByteString ClientCertificate { get; set; }

        /// <summary>
        /// The thumbprint for the client's application instance certificate.
        /// </summary>
        public virtual string ClientCertificateThumbprint { get; set; }

        /// <summary>
        /// The type of secure channel request (create or renew). 
        /// </summary>
        public virtual SecurityTokenRequestType RequestType { get; set; }

        /// <summary>
        /// The URI for the security policy to use with the session.
        /// </summary>
        public virtual string SecurityPolicyUri { get; set; }

        /// <summary>
        /// The type of security to apply to the messages
        /// </summary>
        public virtual MessageSecurityMode SecurityMode { get; set; }

        /// <summary>
        /// The token lifetime in milliseconds requested by the client. 
        /// </summary>
        public virtual int RequestedLifetime { get; set; }

        #endregion
    }     
    #endregion

    #region AuditCertificateDataMismatchEventType Class
    /// <summary>
    /// A base type for a certificate related audit event.
    /// </summary>
    [ObjectType("i=2082")]
    public abstract class AuditCertificateDataMismatchEventType : AuditCertificateEventType
    {
        #region AuditCertificateDataMismatchEventType Properties

        /// <summary>
        /// The expected hostname in the certificate.
        /// </summary>
        public virtual string InvalidHostname { get; set; }
        
        /// <summary>
        /// The expected application URI in the certificate.
        /// </summary>
        public virtual string InvalidUri { get; set; }
       
        #endregion
    }
    #endregion

    #region AuditCertificateExpiredEventType Class
    /// <summary>
    /// A base type for a certificate related audit event.
    /// </summary>
    [ObjectType("i=2085")]
    public abstract class AuditCertificateExpiredEventType : AuditCertificateEventType
    {
        #region AuditCertificateExpiredEventType Members        
        #endregion
    }
    #endregion

    #region AuditCertificateInvalidEventType Class
    /// <summary>
    /// A base type for a certificate related audit event.
    /// </summary>
    [ObjectType("i=2086")]
    public abstract class AuditCertificateInvalidEventType : AuditCertificateEventType
    {
        #region AuditCertificateInvalidEventType Members        
        #endregion
    }
    #endregion

    #region AuditCertificateUntrustedEventType Class
    /// <summary>
    /// A base type for a certificate related audit event.
    /// </summary>
    [ObjectType("i=2087")]
    public abstract class AuditCertificateUntrustedEventType : AuditCertificateEventType
    {
        #region AuditCertificateUntrustedEventType Members        
        #endregion
    }
    #endregion

    #region AuditCertificateRevokedEventType Class
    /// <summary>
    /// A base type for a certificate related audit event.
    /// </summary>
    [ObjectType("i=2088")]
    public abstract class AuditCertificateRevokedEventType : AuditCertificateEventType
    {
        #region AuditCertificateRevokedEventType Members        
        #endregion
    }
    #endregion

    #region AuditCertificateMismatchEventType Class
    /// <summary>
    /// A base type for a certificate related audit event.
    /// </summary>
    [ObjectType("i=2089")]
    public abstract class AuditCertificateMismatchEventType : AuditCertificateEventType
    {
        #region AuditCertificateMismatchEventType Members        
        #endregion
    }
    #endregion

    #region AuditCreateSessionEventType Class
    /// <summary>
    /// A base type for an audit event generated with a CreateSession service is called.
    /// </summary>
    [ObjectType("i=2071")]
    public abstract class AuditCreateSessionEventType : AuditSessionEventType
    {
       #region AuditCreateSessionEventType Properties

        /// <summary>
        /// The id the secure channel.
        /// </summary>
        public virtual string SecureChannelId { get; set; }

        /// <summary>
        /// The clients application instance certificate.
        /// </summary>
        public virtual ByteString ClientCertificate { get; set; }

        /// <summary>
        /// The thumbprint for the client's application instance certificate.
        /// </summary>
        public virtual string ClientCertificateThumbprint { get; set; }

        /// <summary>
        /// The session timeout assigned by the server.
        /// </summary>
        public virtual int RevisedSessionTimeout { get; set; }
                
        #endregion
    }
    #endregion

    #region AuditActivateSessionEventType Class
    /// <summary>
    /// A base type for an audit event generated with an ActivateSession service is called.
    /// </summary>
    [ObjectType("i=2075")]
    public abstract class AuditActivateSessionEventType : AuditSessionEventType
    {
        #region AuditActivateSessionEventType Properties

        /// <summary>
        /// The client software certificates provided in the request.
        /// </summary>
        public virtual SignedSoftwareCertificate ClientSoftwareCertificates { get; set; }

        /// <summary>
        /// The user identity token.
        /// </summary>
        public virtual ExtensionObject UserIdentityToken { get; set; }

        #endregion
    }
    #endregion

    #region AuditCancelEventType Class
    /// <summary>
    /// A base type for an audit event generated when a Cancel service is called.
    /// </summary>
    [ObjectType("i=2078")]
    public abstract class AuditCancelEventType : AuditSessionEventType
    {
        #region AuditCancelEventType Properties

        /// <summary>
        /// The request handle provided in the Cancel request.
        /// </summary>
        public virtual uint RequestHandle { get; set; }

        #endregion
    }
    #endregion

    #region AuditUrlMismatchEventType Class
    /// <summary>
    /// A base type for an audit event generated when a CreateSession is called without a matching hostname in the certificate.
    /// </summary>
    [ObjectType("i=2748")]
    public abstract class AuditUrlMismatchEventType : AuditCreateSessionEventType
    {
        #region AuditUrlMismatchEventType Properties

        /// <summary>
        /// The endpointUrl used to connect to the serve.
        /// </summary>
        public virtual string EndpointUrl { get; set; }

        #endregion
    }
    #endregion

    #region AuditAddNodesEventType Class
    /// <summary>
    /// A base type for an audit event generated when a AddNodes is called.
    /// </summary>
    [ObjectType("i=2091")]
    public abstract class AuditAddNodesEventType : AuditNodeManagementEventType
    {
        #region AuditAddNodesEventType Properties

        /// <summary>
        /// The nodes to add.
        /// </summary>
        public virtual AddNodesItem NodesToAdd { get; set; }

        #endregion
    }
    #endregion

    #region AuditDeleteNodesEventType Class
    /// <summary>
    /// A base type for an audit event generated when a DeleteNodes is called.
    /// </summary>
    [ObjectType("i=2093")]
    public abstract class AuditDeleteNodesEventType : AuditNodeManagementEventType
    {
        #region AuditDeleteNodesEventType Properties

        /// <summary>
        /// The nodes to delete.
        /// </summary>
        public virtual DeleteNodesItem NodesToDelete { get; set; }

        #endregion
    }
    #endregion

    #region AuditAddReferencesEventType Class
    /// <summary>
    /// A base type for an audit event generated when a AddReferences is called.
    /// </summary>
    [ObjectType("i=2095")]
    public abstract class AuditAddReferencesEventType : AuditNodeManagementEventType
    {
        #region AuditAddReferencesEventType Properties

        /// <summary>
        /// The references to add.
        /// </summary>
        public virtual AddReferencesItem ReferencesToAdd { get; set; }

        #endregion
    }
    #endregion

    #region AuditDeleteReferencesEventType Class
    /// <summary>
    /// A base type for an audit event generated when a DeleteReferences is called.
    /// </summary>
    [ObjectType("i=2097")]
    public abstract class AuditDeleteReferencesEventType : AuditNodeManagementEventType
    {
        #region AuditDeleteReferencesEventType Properties

        /// <summary>
        /// The references to delete.
        /// </summary>
        public virtual DeleteReferencesItem ReferencesToDelete { get; set; }

        #endregion
    }
    #endregion
    
    #region AuditWriteUpdateEventType Class
    /// <summary>
    /// A base type for an audit event generated a Write operation.
    /// </summary>
    [ObjectType("i=2100")]
    public abstract class AuditWriteUpdateEventType : AuditUpdateEventType
    {
        #region AuditWriteUpdateEventType Properties

        /// <summary>
        /// The attribute being written.
        /// </summary>
        public virtual uint AttributeId { get; set; }

        /// <summary>
        /// The index range in the attribute value.
        /// </summary>
        public virtual string IndexRange { get; set; }

        /// <summary>
        /// The original value of the attribute.
        /// </summary>
        public virtual Variant OldValue { get; set; }

        /// <summary>
        /// The new value of the attribute.
        /// </summary>
        public virtual Variant NewValue { get; set; }

        #endregion
    }
    #endregion

      #region AuditHistoryUpdateEventType Class
    /// <summary>
    /// A base type for an audit event generated a HistoryUpdate operation.
    /// </summary>
    [ObjectType("i=2104")]
    public abstract class AuditHistoryUpdateEventType : AuditUpdateEventType
    {
        #region AuditHistoryUpdateEventType Properties

        /// <summary>
        /// The parameter data type.
        /// </summary>
        public virtual NodeId ParameterDataTypeId { get; set; }

        #endregion
    }
    #endregion
}
