namespace Opc.Types
{
    /// <summary>
    /// The ObjectType attribute binds this class to its node identifier in namespace 0; changing
    /// the string breaks the mapping between instances and their type definition.
    /// </summary>
    [ObjectType("i=2999")]
    public abstract class AuditHistoryEventUpdateEventType : AuditHistoryUpdateEventType
    {
        // OpcProperty
        public virtual NodeId UpdatedNode
        { get; set; }

        // OpcProperty
        public virtual HistoryUpdateMode PerformInsertReplace
        { get; set; }

        // OpcProperty
        public virtual EventFilter Filter
        { get; set; }

        // OpcProperty
        public virtual HistoryEventFieldList NewValues
        { get; set; }

        // OpcProperty
        public virtual HistoryEventFieldList OldValues
        { get; set; }

    }

    /// <summary>
    /// NewValues and OldValues are typed here as a single DataValue, while the event-based
    /// counterpart uses HistoryEventFieldList for the same property names.
    /// </summary>
    [ObjectType("i=3006")]
    public abstract class AuditHistoryValueUpdateEventType : AuditHistoryUpdateEventType
    {
        // OpcProperty
        public virtual NodeId UpdatedNode
        { get; set; }

        // OpcProperty
        public virtual HistoryUpdateMode PerformInsertReplace
        { get; set; }

        // OpcProperty
        public virtual DataValue NewValues
        { get; set; }

        // OpcProperty
        public virtual DataValue OldValues
        { get; set; }

    }

    /// <summary>
    /// Base for the history delete audit events; UpdatedNode is inherited by the raw, at-time and
    /// event delete variants below.
    /// </summary>
    [ObjectType("i=3012")]
    public abstract class AuditHistoryDeleteEventType : AuditHistoryUpdateEventType
    {
        // OpcProperty
        public virtual NodeId UpdatedNode
        { get; set; }

    }

    /// <summary>
    /// StartTime and EndTime bound the deleted range; IsDeleteModified selects whether modified
    /// values are the target instead of raw ones.
    /// </summary>
    [ObjectType("i=3014")]
    public abstract class AuditHistoryRawModifyDeleteEventType : AuditHistoryDeleteEventType
    {
        // OpcProperty
        public virtual bool IsDeleteModified
        { get; set; }

        // OpcProperty
        public virtual System.DateTime StartTime
        { get; set; }

        // OpcProperty
        public virtual System.DateTime EndTime
        { get; set; }

        // OpcProperty
        public virtual DataValue OldValues
        { get; set; }

    }

    /// <summary>
    /// ReqTimes is typed as a single DateTime, so only one requested timestamp can be carried by
    /// this property.
    /// </summary>
    [ObjectType("i=3019")]
    public abstract class AuditHistoryAtTimeDeleteEventType : AuditHistoryDeleteEventType
    {
        // OpcProperty
        public virtual System.DateTime ReqTimes
        { get; set; }

        // OpcProperty
        public virtual DataValue OldValues
        { get; set; }

    }

    /// <summary>
    /// EventIds is typed as one ByteString and OldValues as one HistoryEventFieldList.
    /// </summary>
    [ObjectType("i=3022")]
    public abstract class AuditHistoryEventDeleteEventType : AuditHistoryDeleteEventType
    {
        // OpcProperty
        public virtual ByteString EventIds
        { get; set; }

        // OpcProperty
        public virtual HistoryEventFieldList OldValues
        { get; set; }

    }

    /// <summary>
    /// OldStateId and NewStateId are Variants so any state identifier type, such as a NodeId or a
    /// number, can be carried.
    /// </summary>
    [ObjectType("i=2315")]
    public abstract class AuditUpdateStateEventType : AuditUpdateMethodEventType
    {
        // OpcProperty
        public virtual Variant OldStateId
        { get; set; }

        // OpcProperty
        public virtual Variant NewStateId
        { get; set; }

    }

    /// <summary>
    /// Adds no members; serves as the common base so condition audit events can be filtered by this
    /// type.
    /// </summary>
    [ObjectType("i=2790")]
    public class AuditConditionEventType : AuditUpdateStateEventType
    {
    }

    /// <summary>
    /// Transition names the transition variable that caused the program state change reported by
    /// this audit event.
    /// </summary>
    [ObjectType("i=3806")]
    public class ProgramTransitionAuditEventType : AuditUpdateStateEventType
    {
        // OpcProperty
        public virtual FiniteTransitionVariableType Transition
        { get; set; }

    }

    /// <summary>
    /// Marker subtype with no members; its identity alone distinguishes enable and disable audits.
    /// </summary>
    [ObjectType("i=2803")]
    public class AuditConditionEnableEventType : AuditConditionEventType
    {
    }

    /// <summary>
    /// Marker subtype with no members for comment audits.
    /// </summary>
    [ObjectType("i=2829")]
    public class AuditConditionCommentEventType : AuditConditionEventType
    {
    }

    /// <summary>
    /// Marker subtype with no members for dialog response audits.
    /// </summary>
    [ObjectType("i=2844")]
    public class AuditConditionDialogEventType : AuditConditionEventType
    {
    }

    /// <summary>
    /// Marker subtype with no members for acknowledge audits.
    /// </summary>
    [ObjectType("i=2891")]
    public class AuditAcknowledgeEventType : AuditConditionEventType
    {
    }

    /// <summary>
    /// Marker subtype with no members for shelving audits.
    /// </summary>
    [ObjectType("i=2928")]
    public class ShelvedAuditEventType : AuditConditionEventType
    {
    }

    /// <summary>
    /// <para>Events: Events are part of the AddressSpace. More so, they are usually generated on the Server where the source of the event is located. Event0 shows the base EventType which other EventTypes have to subtype. An event is an instance of an EventType.</para>
    /// <para>For general rules of Events and a discussion on Event Types please see [UA Part 3] Clause 6.4.</para>
    /// <para>Event Types can be instantiated in the AddressSpace and referenced with the HasEvent ReferenceType, for example under a file system object. The HasEvent References point to specific events. These event instances are similar to normal Object instances in the AddressSpace with a TypeDefinition Reference, Property components and other attributes. The instances of an Event-Type differ from the definition by their actual content. In this way, instances of an EventTypes can describe different Events.</para>
    /// <para>EventTypes can also be instances of other ObjectTypes, for example, instances of the FileDirectoryType as different directories for file systems. As instances of ObjectTypes, EventTypes are the TypeDefinition of an EventType instance.</para>
    /// <para> <para>[OPC Unified Architecture, Part 5 - 1.02]</para></para>
    /// </summary>
    [ObjectType("i=2131")]
    public abstract class DeviceFailureEventType : SystemEventType
    {
    }

    /// <summary>
    /// <para>The RefreshStart event notifies the client that the Server is starting a refresh cycle.</para>
    /// <para>Description for view/table.</para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [ObjectType("i=2787")]
    public class RefreshStartEventType : SystemEventType
    {
    }

    /// <summary>
    /// <para>The RefreshEnd event notifies the client that the Server has finished sending the initial data used to refresh the client cache. </para>
    /// <para>Description for view/table.</para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [ObjectType("i=2788")]
    public class RefreshEndEventType : SystemEventType
    {
    }

    /// <summary>
    /// Marker subtype with no members; distinguished from the refresh start and end events only by
    /// its type identifier.
    /// </summary>
    [ObjectType("i=2789")]
    public class RefreshRequiredEventType : SystemEventType
    {
    }

    /// <summary>
    /// Changes holds a list of model change structures; GetValue is overridden so an event filter
    /// can select that list by name.
    /// </summary>
    [ObjectType("i=2133")]
    public class GeneralModelChangeEventType : BaseModelChangeEventType
    {
        // OpcProperty
        public virtual ModelChangeStructureDataType[] Changes
        { get; set; }

        /// <summary>
        /// Extracts the value from the event.
        /// </summary>
        public override Variant GetValue(SimpleAttributeOperand select)
        {
            // A missing operand, browse path or empty path cannot name a field of this type, so
            // the base type resolves it and supplies its own default.
            if (select == null || select.BrowsePath == null || select.BrowsePath.Length == 0)
            {
                return base.GetValue(select);
            }
    
            // Only the first browse path element is matched; deeper elements are not examined
            // here, so a path starting with "Changes" always yields the whole array.
            string fieldName = select.BrowsePath[0].Name;
    
            if (fieldName == "Changes")
            {
                if (this.Changes != null)
                {
                        // Each change structure is wrapped in an ExtensionObject so the result is
                        // an array of a single encodable kind; the output has the same length and
                        // order as Changes, and an empty Changes array gives an empty array rather
                        // than a null Variant.
                        ExtensionObject[] values = new ExtensionObject[this.Changes.Length];
                        for (int ii = 0; ii < this.Changes.Length; ii++)
                        {
                            values[ii] = new ExtensionObject(this.Changes[ii]);
                        }
                        return new Variant(values);
                }
                // A null Changes array is reported as a null Variant instead of falling through to
                // the base type, so a base member with the same name is never consulted.
                return new Variant(null);
            }
    
            // Any field name other than "Changes" is resolved by the base event type.
            return base.GetValue(select);
        }

    }

    /// <summary>
    /// <para>The SemanticChangeEvent is used to notify clients of modification to parts of the Address Space that have no formal access defined. An Event notification is generated after one or more semantic changes have been completed in the Address Space.</para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [ObjectType("i=2738")]
    public abstract class SemanticChangeEventType : BaseModelChangeEventType
    {
        // OpcProperty
        public virtual SemanticChangeStructureDataType Changes
        { get; set; }

    }

    [ObjectType("i=2378")]
    public class ProgramTransitionEventType : TransitionEventType
    {
        // OpcProperty
        public virtual Variant IntermediateResult
        { get; set; }

    }

    /// <summary>
    /// <para>Conditions: The ConditionType provides a mechanism to represent a condition in the AddressSpace of an OPC UA Server.</para>
    /// <para>A condition, or AddressSpace condition, is an instantiation of the ConditionType that represents a certain situation, such as the situation when the operator must change a paper filter because the quality of the paper has dropped below a certain threshold.</para>
    /// <para>Operators can be notified of important situations by sending event notifications. The specific type of event used to notify operators of important new situations is a condition event, which specializes the BaseEventType. [UA Part 9] uses condition events to report a change in a condition state.</para>
    /// <para>A condition instance represents a specific instance, with its current condition state, of a condition definition for a source in the system. <para>[Base UA Specification Part 3 - Address Space Model, v1.02]</para></para>
    /// </summary>
    [ObjectType("i=2782")]
    public class ConditionType : BaseConditionType
    {
        // OpcProperty
        public virtual ConditionStateMachineType State
        { get; set; }

        // OpcProperty
        public virtual NodeId GroupingId
        { get; set; }

    }

    /// <summary>
    /// <para>Conditions: The ConditionType provides a mechanism to represent a condition in the AddressSpace of an OPC UA Server.</para>
    /// <para>A condition, or AddressSpace condition, is an instantiation of the ConditionType that represents a certain situation, such as the situation when the operator must change a paper filter because the quality of the paper has dropped below a certain threshold.</para>
    /// <para>Operators can be notified of important situations by sending event notifications. The specific type of event used to notify operators of important new situations is a condition event, which specializes the BaseEventType. [UA Part 9] uses condition events to report a change in a condition state.</para>
    /// <para>A condition instance represents a specific instance, with its current condition state, of a condition definition for a source in the system. <para>[Base UA Specification Part 3 - Address Space Model, v1.02]</para></para>
    /// </summary>
    [ObjectType("i=2830")]
    public class DialogConditionType : ConditionType
    {
        // OpcProperty
        public virtual new DialogStateMachineType State
        { get { return (DialogStateMachineType)base.State; } set { base.State = value; } }

        // OpcProperty
        public virtual LocalizedText Prompt
        { get; set; }

        // OpcProperty
        public virtual uint ResponseChoices
        { get; set; }

    }

    /// <summary>
    /// <para>Conditions: The ConditionType provides a mechanism to represent a condition in the AddressSpace of an OPC UA Server.</para>
    /// <para>A condition, or AddressSpace condition, is an instantiation of the ConditionType that represents a certain situation, such as the situation when the operator must change a paper filter because the quality of the paper has dropped below a certain threshold.</para>
    /// <para>Operators can be notified of important situations by sending event notifications. The specific type of event used to notify operators of important new situations is a condition event, which specializes the BaseEventType. [UA Part 9] uses condition events to report a change in a condition state.</para>
    /// <para>A condition instance represents a specific instance, with its current condition state, of a condition definition for a source in the system. <para>[Base UA Specification Part 3 - Address Space Model, v1.02]</para></para>
    /// </summary>
    [ObjectType("i=2881")]
    public class AcknowledgeableConditionType : ConditionType
    {
        // OpcProperty
        public virtual new AcknowledgeableConditionStateMachineType State
        { get { return (AcknowledgeableConditionStateMachineType)base.State; } set { base.State = value; } }

    }

    /// <summary>
    /// <para>Conditions: The ConditionType provides a mechanism to represent a condition in the AddressSpace of an OPC UA Server.</para>
    /// <para>A condition, or AddressSpace condition, is an instantiation of the ConditionType that represents a certain situation, such as the situation when the operator must change a paper filter because the quality of the paper has dropped below a certain threshold.</para>
    /// <para>Operators can be notified of important situations by sending event notifications. The specific type of event used to notify operators of important new situations is a condition event, which specializes the BaseEventType. [UA Part 9] uses condition events to report a change in a condition state.</para>
    /// <para>A condition instance represents a specific instance, with its current condition state, of a condition definition for a source in the system. <para>[Base UA Specification Part 3 - Address Space Model, v1.02]</para></para>
    /// </summary>
    [ObjectType("i=2915")]
    public class AlarmConditionType : AcknowledgeableConditionType
    {
        // OpcProperty
        public virtual new AlarmConditionStateMachineType State
        { get { return (AlarmConditionStateMachineType)base.State; } set { base.State = value; } }

        // OpcProperty
        public virtual bool SuppressedOrShelved
        { get; set; }

        // OpcProperty
        public virtual int MaxTimeShelved
        { get; set; }

    }

    /// <summary>
    /// <para>Alarms: The AlarmConditionType specializes the AcknowledgeableConditionType and defines additional properties that can be used to give the Client additional information about the Event.</para>
    /// <para>Alarm0 shows the ObjectType hierarchy of the AlarmConditionType, which contains partially detailed View/Table information for the definitions of the components and properties.</para>
    /// <para>Important aspects of AlarmConditionType are:</para>
    /// <para>1.   Temporary Suppression: shelving of an alarm is typically done by plant operations and maintenance staff for a temporary measure to get back to a normal state. Shelving is always on a per-AlarmCondition basis; i.e. the user is only shelving one object and not the entire subsystem.</para>
    /// <para>2.   Permanent Suppression: suppression has the natural implication that nobody wants to see this event and is mostly done by engineering when the system is put together initially.</para>
    /// <para>3.   Latching Mode: To implement alarms with a latching behavior, a method shall be used to reset a condition that is in an alarm state.</para>
    /// <para>4.   Automatic Actions: Sometimes alarm conditions are cleared, and the return to normal state should be recorded automatically by the system without any necessary response by the operator. In this case, the system will move from the Unacknowledged-Active state to the Unacknowledged-Inactive state, and, after an operator acknowledges it, to the Acknowledged-Inactive state.</para>
    /// <para>A typical example is the activation of a Plant Emergency Off function: it may be an operator input that does not have a true transition back to a ‘off’ state but only a reset message. The alarm requires acknowledgment even after the reset because the reset may have been caused by somebody other than the person who can acknowledge for the operations area. If the alarm did not return to the Inactive state automatically after the reset, it would never latch in UaANSI even after the proper Event had been raised. Also, when the EmergencyOff alarm is triggered, the system does not need nor expect an input from the operator to trigger an on state.</para>
    /// <para>5.   Direct Maintenance of AlarmState Transitions: If a Server wants to maintain special control and detailed logic in the Disable and Enable Method calls, the Server should allow the alarm instance to make the State transition into Disabled directly under a method call out to the underlying system. </para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [ObjectType("i=2955")]
    public abstract class ProcessAlarmType : AlarmConditionType
    {
    }

    /// <summary>
    /// <para>Alarms: The AlarmConditionType specializes the AcknowledgeableConditionType and defines additional properties that can be used to give the Client additional information about the Event.</para>
    /// <para>Alarm0 shows the ObjectType hierarchy of the AlarmConditionType, which contains partially detailed View/Table information for the definitions of the components and properties.</para>
    /// <para>Important aspects of AlarmConditionType are:</para>
    /// <para>1.   Temporary Suppression: shelving of an alarm is typically done by plant operations and maintenance staff for a temporary measure to get back to a normal state. Shelving is always on a per-AlarmCondition basis; i.e. the user is only shelving one object and not the entire subsystem.</para>
    /// <para>2.   Permanent Suppression: suppression has the natural implication that nobody wants to see this event and is mostly done by engineering when the system is put together initially.</para>
    /// <para>3.   Latching Mode: To implement alarms with a latching behavior, a method shall be used to reset a condition that is in an alarm state.</para>
    /// <para>4.   Automatic Actions: Sometimes alarm conditions are cleared, and the return to normal state should be recorded automatically by the system without any necessary response by the operator. In this case, the system will move from the Unacknowledged-Active state to the Unacknowledged-Inactive state, and, after an operator acknowledges it, to the Acknowledged-Inactive state.</para>
    /// <para>A typical example is the activation of a Plant Emergency Off function: it may be an operator input that does not have a true transition back to a ‘off’ state but only a reset message. The alarm requires acknowledgment even after the reset because the reset may have been caused by somebody other than the person who can acknowledge for the operations area. If the alarm did not return to the Inactive state automatically after the reset, it would never latch in UaANSI even after the proper Event had been raised. Also, when the EmergencyOff alarm is triggered, the system does not need nor expect an input from the operator to trigger an on state.</para>
    /// <para>5.   Direct Maintenance of AlarmState Transitions: If a Server wants to maintain special control and detailed logic in the Disable and Enable Method calls, the Server should allow the alarm instance to make the State transition into Disabled directly under a method call out to the underlying system. </para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [ObjectType("i=2956")]
    public abstract class LevelAlarmType : ProcessAlarmType
    {
    }

    /// <summary>
    /// <para>Alarms: The AlarmConditionType specializes the AcknowledgeableConditionType and defines additional properties that can be used to give the Client additional information about the Event.</para>
    /// <para>Alarm0 shows the ObjectType hierarchy of the AlarmConditionType, which contains partially detailed View/Table information for the definitions of the components and properties.</para>
    /// <para>Important aspects of AlarmConditionType are:</para>
    /// <para>1.   Temporary Suppression: shelving of an alarm is typically done by plant operations and maintenance staff for a temporary measure to get back to a normal state. Shelving is always on a per-AlarmCondition basis; i.e. the user is only shelving one object and not the entire subsystem.</para>
    /// <para>2.   Permanent Suppression: suppression has the natural implication that nobody wants to see this event and is mostly done by engineering when the system is put together initially.</para>
    /// <para>3.   Latching Mode: To implement alarms with a latching behavior, a method shall be used to reset a condition that is in an alarm state.</para>
    /// <para>4.   Automatic Actions: Sometimes alarm conditions are cleared, and the return to normal state should be recorded automatically by the system without any necessary response by the operator. In this case, the system will move from the Unacknowledged-Active state to the Unacknowledged-Inactive state, and, after an operator acknowledges it, to the Acknowledged-Inactive state.</para>
    /// <para>A typical example is the activation of a Plant Emergency Off function: it may be an operator input that does not have a true transition back to a ‘off’ state but only a reset message. The alarm requires acknowledgment even after the reset because the reset may have been caused by somebody other than the person who can acknowledge for the operations area. If the alarm did not return to the Inactive state automatically after the reset, it would never latch in UaANSI even after the proper Event had been raised. Also, when the EmergencyOff alarm is triggered, the system does not need nor expect an input from the operator to trigger an on state.</para>
    /// <para>5.   Direct Maintenance of AlarmState Transitions: If a Server wants to maintain special control and detailed logic in the Disable and Enable Method calls, the Server should allow the alarm instance to make the State transition into Disabled directly under a method call out to the underlying system. </para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [ObjectType("i=2957")]
    public abstract class SingleLevelAlarmType : LevelAlarmType
    {
        // OpcProperty
        [Optional]
        public virtual AlarmLimitType Limit
        { get; set; }

    }

    /// <summary>
    /// <para>Alarms: The AlarmConditionType specializes the AcknowledgeableConditionType and defines additional properties that can be used to give the Client additional information about the Event.</para>
    /// <para>Alarm0 shows the ObjectType hierarchy of the AlarmConditionType, which contains partially detailed View/Table information for the definitions of the components and properties.</para>
    /// <para>Important aspects of AlarmConditionType are:</para>
    /// <para>1.   Temporary Suppression: shelving of an alarm is typically done by plant operations and maintenance staff for a temporary measure to get back to a normal state. Shelving is always on a per-AlarmCondition basis; i.e. the user is only shelving one object and not the entire subsystem.</para>
    /// <para>2.   Permanent Suppression: suppression has the natural implication that nobody wants to see this event and is mostly done by engineering when the system is put together initially.</para>
    /// <para>3.   Latching Mode: To implement alarms with a latching behavior, a method shall be used to reset a condition that is in an alarm state.</para>
    /// <para>4.   Automatic Actions: Sometimes alarm conditions are cleared, and the return to normal state should be recorded automatically by the system without any necessary response by the operator. In this case, the system will move from the Unacknowledged-Active state to the Unacknowledged-Inactive state, and, after an operator acknowledges it, to the Acknowledged-Inactive state.</para>
    /// <para>A typical example is the activation of a Plant Emergency Off function: it may be an operator input that does not have a true transition back to a ‘off’ state but only a reset message. The alarm requires acknowledgment even after the reset because the reset may have been caused by somebody other than the person who can acknowledge for the operations area. If the alarm did not return to the Inactive state automatically after the reset, it would never latch in UaANSI even after the proper Event had been raised. Also, when the EmergencyOff alarm is triggered, the system does not need nor expect an input from the operator to trigger an on state.</para>
    /// <para>5.   Direct Maintenance of AlarmState Transitions: If a Server wants to maintain special control and detailed logic in the Disable and Enable Method calls, the Server should allow the alarm instance to make the State transition into Disabled directly under a method call out to the underlying system. </para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [ObjectType("i=2959")]
    public abstract class MultiLevelAlarmType : LevelAlarmType
    {
        // OpcProperty
        public virtual new MultiLevelAlarmConditionStateMachineType State
        { get { return (MultiLevelAlarmConditionStateMachineType)base.State; } set { base.State = value; } }

        // OpcProperty
        [Optional]
        public virtual AlarmLimitType HighHighLimit
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual AlarmLimitType HighLimit
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual AlarmLimitType LowLimit
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual AlarmLimitType LowLowLimit
        { get; set; }

    }

    /// <summary>
    /// <para>State machines are a common tool to describe the behaviour of objects as well as the possible interactions with these objects. To describe the state machines, only those state changes should be modelled which are outside the control of the object or which are significant for the client. State changes can be caused by a variety of sources. The typically considered state changes are those that are triggered:</para>
    /// <para> • By method calls.</para>
    /// <para> • By a change in a property value.</para>
    /// <para> • By Events (including Conditions).</para>
    /// <para></para>
    /// <para> • By a variety of other internal or external reasons.</para>
    /// <para></para>
    /// <para>The common StateMachine Type, FiniteStateMachineType, describes a state machine with distinct States and Transitions between these states. Furthermore, Transitions are triggered through clearly defined Events. These machines are expected to be created within an object, and then be used by a client to identify current and subsequent states. Every FiniteStateMachine Type has a mandatory bi-directional hierarchical aggregate reference to a FiniteStateVariableType and an optional hierarchical aggregate reference to a FiniteTransitionVariableType object.</para>
    /// <para>For more information on State Machines, please see [UA Part 3].</para>
    /// <para> <para>[UA Part 3]</para></para>
    /// </summary>
    [ObjectType("i=2771")]
    public class FiniteStateMachineType : StateMachineType
    {
        // OpcProperty
        public virtual new FiniteStateVariableType CurrentState
        { get { return (FiniteStateVariableType)base.CurrentState; } set { base.CurrentState = value; } }

        // OpcProperty
        [Optional]
        public virtual new FiniteTransitionVariableType LastTransition
        { get { return (FiniteTransitionVariableType)base.LastTransition; } set { base.LastTransition = value; } }
    }

    /// <summary>
    /// <para>State machines are a common tool to describe the behaviour of objects as well as the possible interactions with these objects. To describe the state machines, only those state changes should be modelled which are outside the control of the object or which are significant for the client. State changes can be caused by a variety of sources. The typically considered state changes are those that are triggered:</para>
    /// <para> • By method calls.</para>
    /// <para> • By a change in a property value.</para>
    /// <para> • By Events (including Conditions).</para>
    /// <para></para>
    /// <para> • By a variety of other internal or external reasons.</para>
    /// <para></para>
    /// <para>The common StateMachine Type, FiniteStateMachineType, describes a state machine with distinct States and Transitions between these states. Furthermore, Transitions are triggered through clearly defined Events. These machines are expected to be created within an object, and then be used by a client to identify current and subsequent states. Every FiniteStateMachine Type has a mandatory bi-directional hierarchical aggregate reference to a FiniteStateVariableType and an optional hierarchical aggregate reference to a FiniteTransitionVariableType object.</para>
    /// <para>For more information on State Machines, please see [UA Part 3].</para>
    /// <para> <para>[UA Part 3]</para></para>
    /// </summary>
    [ObjectType("i=2804")]
    public class StatusStateMachineType : StateMachineType
    {
        // OpcProperty
        public virtual new StatusStateVariableType CurrentState
        { get { return (StatusStateVariableType)base.CurrentState; } set { base.CurrentState = value; } }

    }

    /// <summary>
    /// <para>State machines are a common tool to describe the behaviour of objects as well as the possible interactions with these objects. To describe the state machines, only those state changes should be modelled which are outside the control of the object or which are significant for the client. State changes can be caused by a variety of sources. The typically considered state changes are those that are triggered:</para>
    /// <para> • By method calls.</para>
    /// <para> • By a change in a property value.</para>
    /// <para> • By Events (including Conditions).</para>
    /// <para></para>
    /// <para> • By a variety of other internal or external reasons.</para>
    /// <para></para>
    /// <para>The common StateMachine Type, FiniteStateMachineType, describes a state machine with distinct States and Transitions between these states. Furthermore, Transitions are triggered through clearly defined Events. These machines are expected to be created within an object, and then be used by a client to identify current and subsequent states. Every FiniteStateMachine Type has a mandatory bi-directional hierarchical aggregate reference to a FiniteStateVariableType and an optional hierarchical aggregate reference to a FiniteTransitionVariableType object.</para>
    /// <para>For more information on State Machines, please see [UA Part 3].</para>
    /// <para> <para>[UA Part 3]</para></para>
    /// </summary>
    [ObjectType("i=2808")]
    public class SeverityStateMachineType : StateMachineType
    {
        // OpcProperty
        public virtual new SeverityStateVariableType CurrentState
        { get { return (SeverityStateVariableType)base.CurrentState; } set { base.CurrentState = value; } }

    }

    /// <summary>
    /// <para>State machines are a common tool to describe the behaviour of objects as well as the possible interactions with these objects. To describe the state machines, only those state changes should be modelled which are outside the control of the object or which are significant for the client. State changes can be caused by a variety of sources. The typically considered state changes are those that are triggered:</para>
    /// <para> • By method calls.</para>
    /// <para> • By a change in a property value.</para>
    /// <para> • By Events (including Conditions).</para>
    /// <para></para>
    /// <para> • By a variety of other internal or external reasons.</para>
    /// <para></para>
    /// <para>The common StateMachine Type, FiniteStateMachineType, describes a state machine with distinct States and Transitions between these states. Furthermore, Transitions are triggered through clearly defined Events. These machines are expected to be created within an object, and then be used by a client to identify current and subsequent states. Every FiniteStateMachine Type has a mandatory bi-directional hierarchical aggregate reference to a FiniteStateVariableType and an optional hierarchical aggregate reference to a FiniteTransitionVariableType object.</para>
    /// <para>For more information on State Machines, please see [UA Part 3].</para>
    /// <para> <para>[UA Part 3]</para></para>
    /// </summary>
    [ObjectType("i=2812")]
    public class CommentStateMachineType : StateMachineType
    {
        // OpcProperty
        public new virtual StateVariableType CurrentState
        { get { return base.CurrentState; } set { base.CurrentState = value; } }

        // OpcProperty
        public virtual string ClientUserId
        { get; set; }

        /// <summary>
        /// Empty virtual hook; a subclass must override it for a comment to have any effect.
        /// </summary>
        public virtual void AddComment(LocalizedText Comment)
        {
        }

    }

    /// <summary>
    /// <para>State machines are a common tool to describe the behaviour of objects as well as the possible interactions with these objects. To describe the state machines, only those state changes should be modelled which are outside the control of the object or which are significant for the client. State changes can be caused by a variety of sources. The typically considered state changes are those that are triggered:</para>
    /// <para> • By method calls.</para>
    /// <para> • By a change in a property value.</para>
    /// <para> • By Events (including Conditions).</para>
    /// <para></para>
    /// <para> • By a variety of other internal or external reasons.</para>
    /// <para></para>
    /// <para>The common StateMachine Type, FiniteStateMachineType, describes a state machine with distinct States and Transitions between these states. Furthermore, Transitions are triggered through clearly defined Events. These machines are expected to be created within an object, and then be used by a client to identify current and subsequent states. Every FiniteStateMachine Type has a mandatory bi-directional hierarchical aggregate reference to a FiniteStateVariableType and an optional hierarchical aggregate reference to a FiniteTransitionVariableType object.</para>
    /// <para>For more information on State Machines, please see [UA Part 3].</para>
    /// <para> <para>[UA Part 3]</para></para>
    /// </summary>
    [ObjectType("i=2909")]
    public class AckPreviousStateMachineType : StateMachineType
    {
        // OpcProperty
        public virtual new AckPreviousStateVariableType CurrentState
        { get { return (AckPreviousStateVariableType)base.CurrentState; } set { base.CurrentState = value; } }

    }

    /// <summary>
    /// <para>State machines are a common tool to describe the behaviour of objects as well as the possible interactions with these objects. To describe the state machines, only those state changes should be modelled which are outside the control of the object or which are significant for the client. State changes can be caused by a variety of sources. The typically considered state changes are those that are triggered:</para>
    /// <para> • By method calls.</para>
    /// <para> • By a change in a property value.</para>
    /// <para> • By Events (including Conditions).</para>
    /// <para></para>
    /// <para> • By a variety of other internal or external reasons.</para>
    /// <para></para>
    /// <para>The common StateMachine Type, FiniteStateMachineType, describes a state machine with distinct States and Transitions between these states. Furthermore, Transitions are triggered through clearly defined Events. These machines are expected to be created within an object, and then be used by a client to identify current and subsequent states. Every FiniteStateMachine Type has a mandatory bi-directional hierarchical aggregate reference to a FiniteStateVariableType and an optional hierarchical aggregate reference to a FiniteTransitionVariableType object.</para>
    /// <para>For more information on State Machines, please see [UA Part 3].</para>
    /// <para> <para>[UA Part 3]</para></para>
    /// </summary>
    [ObjectType("i=2791")]
    public class BaseConditionStateMachineType : FiniteStateMachineType
    {
    }

    /// <summary>
    /// <para>Programs are recognized instances of Programs that can be managed by the Server and\or invoked and controlled by Clients. Normally the term \746eprogram" is used by developers to explain code being written to solve some problem, but ProgramStateMachine is much more narrowly defined. ProgramStateMachine is the execution of a function(s) that a server is aware of and expects to be able to participate in its execution. This includes things like starting the program, stopping the program, and knowing about its termination.</para>
    /// <para>ProgramStateMachineType inherits the FiniteStateMachineType and specializes the Programs as far as needed. This includes specialisation of the ObjectType itself, CurrentState, StartTime and the ProgramDiagnosticType. The Deletable, AutoDelete and RecycleCount properties are specialisations of basic Attributes for the CurrentState. The Deletable Property is added to the Model because many Programs on current systems can be Deleted and want a Server to be able to infer this from the Program State Machine. The AutoDelete property defines whether a program if the Deletable property is set will automatically get deleted after the final transition, if this is valid for the Program and this instance. The RecycleCount property is used to track how many times the Program has been restarted. A Reset (see below) sets this back to zero.</para>
    /// <para>[UA Part 7] defines the state definition and transitions for the CurrentState component </para>
    /// <para>This ObjectType specializes FiniteStateMachineType by renaming the generic State names of the FiniteStateMachineType to domain specific names, specifying the underlying States, and by defining the Methods that are supported by the ProgramStateMachine. Figure 2 shows the additional \called methods 8221 Start, Suspend, Resume, Halt and Reset. As the Methods are called, the underlying Program moves through its life cycle of possible states. The defined method calls cause the Program to attempt to transition into one of the five states defined by the state machine model. There are six transitions associated with the six arcs shown in Figure 1. There is one arc that causes no transition. </para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [ObjectType("i=2391")]
    public class ProgramStateMachineType : FiniteStateMachineType
    {
        // OpcProperty
        public new virtual FiniteStateVariableType CurrentState
        { get { return base.CurrentState; } set { base.CurrentState = value; } }

        // OpcProperty
        public new virtual FiniteTransitionVariableType LastTransition
        { get { return base.LastTransition; } set { base.LastTransition = value; } }

        // OpcProperty
        public virtual bool Deletable
        { get; set; }

        // OpcProperty
        public virtual bool AutoDelete
        { get; set; }

        // OpcProperty
        public virtual int RecycleCount
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual ProgramDiagnosticType ProgramDiagnostics
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual BaseObjectType FinalResultData
        { get; set; }

        /// <summary>
        /// Empty virtual hooks for the program methods; until overridden, calling any of them
        /// changes no state and does not update RecycleCount.
        /// </summary>
        public virtual void Start()
        {
        }

        /// <summary>
        /// Empty until overridden.
        /// </summary>
        public virtual void Suspend()
        {
        }

        /// <summary>
        /// Empty until overridden.
        /// </summary>
        public virtual void Resume()
        {
        }

        /// <summary>
        /// Empty until overridden.
        /// </summary>
        public virtual void Halt()
        {
        }

        /// <summary>
        /// Empty until overridden; RecycleCount is not touched here.
        /// </summary>
        public virtual void Reset()
        {
        }

    }

    /// <summary>
    /// <para>Conditions: The ConditionType provides a mechanism to represent a condition in the AddressSpace of an OPC UA Server.</para>
    /// <para>A condition, or AddressSpace condition, is an instantiation of the ConditionType that represents a certain situation, such as the situation when the operator must change a paper filter because the quality of the paper has dropped below a certain threshold.</para>
    /// <para>Operators can be notified of important situations by sending event notifications. The specific type of event used to notify operators of important new situations is a condition event, which specializes the BaseEventType. [UA Part 9] uses condition events to report a change in a condition state.</para>
    /// <para>A condition instance represents a specific instance, with its current condition state, of a condition definition for a source in the system. <para>[Base UA Specification Part 3 - Address Space Model, v1.02]</para></para>
    /// </summary>
    [ObjectType("i=2792")]
    public class ConditionStateMachineType : BaseConditionStateMachineType
    {
        /// <summary>
        /// Empty virtual hooks; enabling and disabling take effect only in an overriding class.
        /// </summary>
        public virtual void Enable()
        {
        }

        /// <summary>
        /// Empty until overridden.
        /// </summary>
        public virtual void Disable()
        {
        }

        // OpcProperty
        public virtual StatusStateMachineType Status
        { get; set; }

        // OpcProperty
        public virtual SeverityStateMachineType Severity
        { get; set; }

        // OpcProperty
        public virtual CommentStateMachineType Comment
        { get; set; }

    }

    /// <summary>
    /// <para>Conditions: The ConditionType provides a mechanism to represent a condition in the AddressSpace of an OPC UA Server.</para>
    /// <para>A condition, or AddressSpace condition, is an instantiation of the ConditionType that represents a certain situation, such as the situation when the operator must change a paper filter because the quality of the paper has dropped below a certain threshold.</para>
    /// <para>Operators can be notified of important situations by sending event notifications. The specific type of event used to notify operators of important new situations is a condition event, which specializes the BaseEventType. [UA Part 9] uses condition events to report a change in a condition state.</para>
    /// <para>A condition instance represents a specific instance, with its current condition state, of a condition definition for a source in the system. <para>[Base UA Specification Part 3 - Address Space Model, v1.02]</para></para>
    /// </summary>
    [ObjectType("i=2892")]
    public class AcknowledgeStateMachineType : BaseConditionStateMachineType
    {
        /// <summary>
        /// Empty virtual hook; the comment argument is ignored unless a subclass overrides it.
        /// </summary>
        public virtual void Acknowledge(LocalizedText Comment)
        {
        }

    }

    /// <summary>
    /// <para>Conditions: The ConditionType provides a mechanism to represent a condition in the AddressSpace of an OPC UA Server.</para>
    /// <para>A condition, or AddressSpace condition, is an instantiation of the ConditionType that represents a certain situation, such as the situation when the operator must change a paper filter because the quality of the paper has dropped below a certain threshold.</para>
    /// <para>Operators can be notified of important situations by sending event notifications. The specific type of event used to notify operators of important new situations is a condition event, which specializes the BaseEventType. [UA Part 9] uses condition events to report a change in a condition state.</para>
    /// <para>A condition instance represents a specific instance, with its current condition state, of a condition definition for a source in the system. <para>[Base UA Specification Part 3 - Address Space Model, v1.02]</para></para>
    /// </summary>
    [ObjectType("i=2900")]
    public class ConfirmedStateMachineType : BaseConditionStateMachineType
    {
        /// <summary>
        /// Empty virtual hook; the comment argument is ignored unless overridden.
        /// </summary>
        public virtual void Confirm(LocalizedText Comment)
        {
        }

    }

    /// <summary>
    /// <para>Conditions: The ConditionType provides a mechanism to represent a condition in the AddressSpace of an OPC UA Server.</para>
    /// <para>A condition, or AddressSpace condition, is an instantiation of the ConditionType that represents a certain situation, such as the situation when the operator must change a paper filter because the quality of the paper has dropped below a certain threshold.</para>
    /// <para>Operators can be notified of important situations by sending event notifications. The specific type of event used to notify operators of important new situations is a condition event, which specializes the BaseEventType. [UA Part 9] uses condition events to report a change in a condition state.</para>
    /// <para>A condition instance represents a specific instance, with its current condition state, of a condition definition for a source in the system. <para>[Base UA Specification Part 3 - Address Space Model, v1.02]</para></para>
    /// </summary>
    [ObjectType("i=2923")]
    public class AlarmStateMachineType : BaseConditionStateMachineType
    {
    }

    /// <summary>
    /// <para>Conditions: The ConditionType provides a mechanism to represent a condition in the AddressSpace of an OPC UA Server.</para>
    /// <para>A condition, or AddressSpace condition, is an instantiation of the ConditionType that represents a certain situation, such as the situation when the operator must change a paper filter because the quality of the paper has dropped below a certain threshold.</para>
    /// <para>Operators can be notified of important situations by sending event notifications. The specific type of event used to notify operators of important new situations is a condition event, which specializes the BaseEventType. [UA Part 9] uses condition events to report a change in a condition state.</para>
    /// <para>A condition instance represents a specific instance, with its current condition state, of a condition definition for a source in the system. <para>[Base UA Specification Part 3 - Address Space Model, v1.02]</para></para>
    /// </summary>
    [ObjectType("i=2929")]
    public class ShelvedStateMachineType : BaseConditionStateMachineType
    {
        /// <summary>
        /// The shelving methods are empty virtual hooks and change no shelving state until
        /// overridden.
        /// </summary>
        public virtual void ManualShelve()
        {
        }

        /// <summary>
        /// Empty until overridden.
        /// </summary>
        public virtual void Unshelve()
        {
        }

        /// <summary>
        /// Empty until overridden.
        /// </summary>
        public virtual void OneShotShelve()
        {
        }

        /// <summary>
        /// Empty until overridden; Time is passed through as an int with no range check here.
        /// </summary>
        public virtual void TimedShelve(int Time)
        {
        }

    }

    /// <summary>
    /// Marker subtype with no members of its own.
    /// </summary>
    [ObjectType("i=2950")]
    public class SuppressedStateMachineType : BaseConditionStateMachineType
    {
    }

    /// <summary>
    /// <para>Conditions: The ConditionType provides a mechanism to represent a condition in the AddressSpace of an OPC UA Server.</para>
    /// <para>A condition, or AddressSpace condition, is an instantiation of the ConditionType that represents a certain situation, such as the situation when the operator must change a paper filter because the quality of the paper has dropped below a certain threshold.</para>
    /// <para>Operators can be notified of important situations by sending event notifications. The specific type of event used to notify operators of important new situations is a condition event, which specializes the BaseEventType. [UA Part 9] uses condition events to report a change in a condition state.</para>
    /// <para>A condition instance represents a specific instance, with its current condition state, of a condition definition for a source in the system. <para>[Base UA Specification Part 3 - Address Space Model, v1.02]</para></para>
    /// </summary>
    [ObjectType("i=2969")]
    public class MultiLevelAlarmActiveSubStateMachineType : BaseConditionStateMachineType
    {
    }

    /// <summary>
    /// <para>Conditions: The ConditionType provides a mechanism to represent a condition in the AddressSpace of an OPC UA Server.</para>
    /// <para>A condition, or AddressSpace condition, is an instantiation of the ConditionType that represents a certain situation, such as the situation when the operator must change a paper filter because the quality of the paper has dropped below a certain threshold.</para>
    /// <para>Operators can be notified of important situations by sending event notifications. The specific type of event used to notify operators of important new situations is a condition event, which specializes the BaseEventType. [UA Part 9] uses condition events to report a change in a condition state.</para>
    /// <para>A condition instance represents a specific instance, with its current condition state, of a condition definition for a source in the system. <para>[Base UA Specification Part 3 - Address Space Model, v1.02]</para></para>
    /// </summary>
    [ObjectType("i=9049")]
    public class DialogSubStateMachineType : BaseConditionStateMachineType
    {
        /// <summary>
        /// Empty virtual hook; the chosen response is ignored unless overridden.
        /// </summary>
        public virtual void Respond(DialogConditionChoice Response)
        {
        }

    }

    /// <summary>
    /// <para>State machines are a common tool to describe the behaviour of objects as well as the possible interactions with these objects. To describe the state machines, only those state changes should be modelled which are outside the control of the object or which are significant for the client. State changes can be caused by a variety of sources. The typically considered state changes are those that are triggered:</para>
    /// <para> • By method calls.</para>
    /// <para> • By a change in a property value.</para>
    /// <para> • By Events (including Conditions).</para>
    /// <para></para>
    /// <para> • By a variety of other internal or external reasons.</para>
    /// <para></para>
    /// <para>The common StateMachine Type, FiniteStateMachineType, describes a state machine with distinct States and Transitions between these states. Furthermore, Transitions are triggered through clearly defined Events. These machines are expected to be created within an object, and then be used by a client to identify current and subsequent states. Every FiniteStateMachine Type has a mandatory bi-directional hierarchical aggregate reference to a FiniteStateVariableType and an optional hierarchical aggregate reference to a FiniteTransitionVariableType object.</para>
    /// <para>For more information on State Machines, please see [UA Part 3].</para>
    /// <para> <para>[UA Part 3]</para></para>
    /// </summary>
    [ObjectType("i=2886")]
    public class AcknowledgeableConditionStateMachineType : ConditionStateMachineType
    {
        // OpcProperty
        public virtual AcknowledgeStateMachineType Acknowledged
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual AckPreviousStateMachineType AckPreviousRequired
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual ConfirmedStateMachineType Confirm
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual AckPreviousStateMachineType ConfirmPreviousRequired
        { get; set; }

    }

    /// <summary>
    /// This interface is used from Server to Client to inform the client about state transitions and provide means to interact with the Server, e.g. through method calls to alter the Condition state from Client to Server.
    /// </summary>
    [ObjectType("i=8969")]
    public class DialogStateMachineType : ConditionStateMachineType
    {
        // OpcProperty
        public virtual DialogSubStateMachineType Dialog
        { get; set; }

    }

    /// <summary>
    /// <para>Conditions: The ConditionType provides a mechanism to represent a condition in the AddressSpace of an OPC UA Server.</para>
    /// <para>A condition, or AddressSpace condition, is an instantiation of the ConditionType that represents a certain situation, such as the situation when the operator must change a paper filter because the quality of the paper has dropped below a certain threshold.</para>
    /// <para>Operators can be notified of important situations by sending event notifications. The specific type of event used to notify operators of important new situations is a condition event, which specializes the BaseEventType. [UA Part 9] uses condition events to report a change in a condition state.</para>
    /// <para>A condition instance represents a specific instance, with its current condition state, of a condition definition for a source in the system. <para>[Base UA Specification Part 3 - Address Space Model, v1.02]</para></para>
    /// </summary>
    [ObjectType("i=2919")]
    public class AlarmConditionStateMachineType : AcknowledgeableConditionStateMachineType
    {
        // OpcProperty
        public virtual AlarmStateMachineType AlarmActive
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual ShelvedStateMachineType AlarmShelved
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual SuppressedStateMachineType AlarmSuppressed
        { get; set; }

    }

    /// <summary>
    /// <para>State machines are a common tool to describe the behaviour of objects as well as the possible interactions with these objects. To describe the state machines, only those state changes should be modelled which are outside the control of the object or which are significant for the client. State changes can be caused by a variety of sources. The typically considered state changes are those that are triggered:</para>
    /// <para> • By method calls.</para>
    /// <para> • By a change in a property value.</para>
    /// <para> • By Events (including Conditions).</para>
    /// <para></para>
    /// <para> • By a variety of other internal or external reasons.</para>
    /// <para></para>
    /// <para>The common StateMachine Type, FiniteStateMachineType, describes a state machine with distinct States and Transitions between these states. Furthermore, Transitions are triggered through clearly defined Events. These machines are expected to be created within an object, and then be used by a client to identify current and subsequent states. Every FiniteStateMachine Type has a mandatory bi-directional hierarchical aggregate reference to a FiniteStateVariableType and an optional hierarchical aggregate reference to a FiniteTransitionVariableType object.</para>
    /// <para>For more information on State Machines, please see [UA Part 3].</para>
    /// <para> <para>[UA Part 3]</para></para>
    /// </summary>
    [ObjectType("i=2965")]
    public class MultiLevelAlarmConditionStateMachineType : AlarmConditionStateMachineType
    {
        // OpcProperty
        public virtual new MultiLevelAlarmStateMachineType AlarmActive
        { get { return (MultiLevelAlarmStateMachineType)base.AlarmActive; } set { base.AlarmActive = value; } }

    }

    /// <summary>
    /// <para>Alarms: The AlarmConditionType specializes the AcknowledgeableConditionType and defines additional properties that can be used to give the Client additional information about the Event.</para>
    /// <para>Alarm0 shows the ObjectType hierarchy of the AlarmConditionType, which contains partially detailed View/Table information for the definitions of the components and properties.</para>
    /// <para>Important aspects of AlarmConditionType are:</para>
    /// <para>1.   Temporary Suppression: shelving of an alarm is typically done by plant operations and maintenance staff for a temporary measure to get back to a normal state. Shelving is always on a per-AlarmCondition basis; i.e. the user is only shelving one object and not the entire subsystem.</para>
    /// <para>2.   Permanent Suppression: suppression has the natural implication that nobody wants to see this event and is mostly done by engineering when the system is put together initially.</para>
    /// <para>3.   Latching Mode: To implement alarms with a latching behavior, a method shall be used to reset a condition that is in an alarm state.</para>
    /// <para>4.   Automatic Actions: Sometimes alarm conditions are cleared, and the return to normal state should be recorded automatically by the system without any necessary response by the operator. In this case, the system will move from the Unacknowledged-Active state to the Unacknowledged-Inactive state, and, after an operator acknowledges it, to the Acknowledged-Inactive state.</para>
    /// <para>A typical example is the activation of a Plant Emergency Off function: it may be an operator input that does not have a true transition back to a ‘off’ state but only a reset message. The alarm requires acknowledgment even after the reset because the reset may have been caused by somebody other than the person who can acknowledge for the operations area. If the alarm did not return to the Inactive state automatically after the reset, it would never latch in UaANSI even after the proper Event had been raised. Also, when the EmergencyOff alarm is triggered, the system does not need nor expect an input from the operator to trigger an on state.</para>
    /// <para>5.   Direct Maintenance of AlarmState Transitions: If a Server wants to maintain special control and detailed logic in the Disable and Enable Method calls, the Server should allow the alarm instance to make the State transition into Disabled directly under a method call out to the underlying system. </para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [ObjectType("i=2967")]
    public class MultiLevelAlarmStateMachineType : AlarmStateMachineType
    {
        // OpcProperty
        public virtual MultiLevelAlarmActiveSubStateMachineType ActiveSubState
        { get; set; }

    }

    /// <summary>
    /// <para>State machines are a common tool to describe the behaviour of objects as well as the possible interactions with these objects. To describe the state machines, only those state changes should be modelled which are outside the control of the object or which are significant for the client. State changes can be caused by a variety of sources. The typically considered state changes are those that are triggered:</para>
    /// <para> • By method calls.</para>
    /// <para> • By a change in a property value.</para>
    /// <para> • By Events (including Conditions).</para>
    /// <para></para>
    /// <para> • By a variety of other internal or external reasons.</para>
    /// <para></para>
    /// <para>Describing the behaviour of the entire instance of an object type is too complex. Therefore, objects are usually modelled as a composition of individual StateMachines. StateMachines, StateMachine components, and their constituent parts are described in this chapter.</para>
    /// <para>A StateMachine is a component that is made up of an interconnected set of states and transitions. Each state represents an operating situation defined by an application. Each transition represents a change of state from one to another.</para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [ObjectType("i=2309")]
    public class InitialStateType : StateType
    {
    }

    /// <summary>
    /// <para>Base VariableType for other Variables.</para>
    /// <para> <para>[UA Specification]</para></para>
    /// </summary>
    [VariableType("i=62", "i=24")]
    public abstract class BaseVariableType : BaseType
    {
    }

    /// <summary>
    /// The empty second argument means no default data type is fixed by this attribute.
    /// </summary>
    [VariableType("i=63", "")]
    public class BaseDataVariableType : BaseVariableType
    {
    }

    /// <summary>
    /// Marker subtype for property variables; an empty second argument fixes no data type.
    /// </summary>
    [VariableType("i=68", "")]
    public class PropertyType : BaseVariableType
    {
    }

    /// <summary>
    /// <para>Variable to expose dataTypeVersion information of a data type in a dictionary.</para>
    /// <para>The DataTypeDescriptionType VariableType is a SubType of the BaseDataVariableType that is used to expose dataTypeVersion information of a structured DataType in the DataTypeSystem of a Server in a Variable.  In the AddressSpace, the DataTypeDescriptionType is used as the TypeDefinition of a DataTypeDescription VariableInstance, which can be the target Node of a HasDescription Reference from a Node with DataTypeSystemType ObjectType in namespace 0.  The Node which has the DataTypeSystemType may also be referenced using the HasComponent Reference.</para>
    /// <para>Additional information is given in Part 3.</para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [VariableType("i=69", "i=12")]
    public class DataTypeDescriptionType : BaseDataVariableType
    {
        // OpcProperty
        [Optional]
        public virtual string DataTypeVersion
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual ByteString DictionaryFragment
        { get; set; }

    }

    /// <summary>
    /// <para>Variable to expose dictionary information of a data type in a dictionary.</para>
    /// <para>The DataTypeDictionaryType VariableType is a SubType of the BaseDataVariableType that is used to expose information about how a structured DataType is encoded in a DataTypeDictionary on a Server.  In the AddressSpace, the DataTypeDictionaryType is used as the TypeDefinition of a DataTypeDictionary Variable, which is the target Node of a HasComponent Reference from a Node with DictionaryType ObjectType in namespace 0.  The Node which has the DictionaryType may also be referenced using the HasDictionary Reference from the DataTypeSystem.</para>
    /// <para>Additional information is given in Part 3.</para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [VariableType("i=72", "i=15")]
    public class DataTypeDictionaryType : BaseDataVariableType
    {
        // OpcProperty
        [Optional]
        public virtual string DataTypeVersion
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual string NamespaceUri
        { get; set; }

    }

    /// <summary>
    /// <para>VariableType for vendor defined information about server functionality.</para>
    /// <para>The ServerVendorCapabilityType VariableType is used as a Root type by vendors to expose their special capabilities in the AddressSpace of a Server. Vendors usually create subtypes of this type to add Components and Properties with special semantic.</para>
    /// <para>During development of companion standards special semantics can easily be created by using specific instances of certain types in the AddressSpace. Especially the type in conjunction with the BrowseName signifies the semantic of a Node. Based on this mechanism companion standards can create reserved space for vendor defined information in namespace 0 and provide this first level of types to their users (forcing TypeDefinitions to be in namespace 0 is not allowed).</para>
    /// <para>In a second step the type can be referenced as super type of all types for the specific functionality and thus hinting the users which types should be used for this functionality to avoid interoperability problems.</para>
    /// <para>Servers are allowed to expose additional information that follows this pattern. Components should be added to this type or a subtype of it to describe these Servers. Clients may discover these Nodes based on the type definition and the associated semantic if the vendor publishes this information.</para>
    /// <para>Users can create their own subtypes of VendorServerInformationType including subtypes and then instantiate and add these to the Server. This allows users to add their own vendor related information to the AddressSpace of a Server.</para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [VariableType("i=2137", "")]
    public abstract class ServerVendorCapabilityType : BaseDataVariableType
    {
    }

    /// <summary>
    /// Each field is its own variable node, so clients can read or monitor a single part of the
    /// status; BuildInfo hides an inherited member through new.
    /// </summary>
    [VariableType("i=2138", "i=862")]
    public class ServerStatusType : BaseDataVariableType
    {
        // OpcProperty
        public virtual BaseDataVariableType StartTime
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType CurrentTime
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType State
        { get; set; }

        // OpcProperty
        public virtual new BuildInfoType BuildInfo
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType SecondsTillShutdown
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType ShutdownReason
        { get; set; }

    }

    /// <summary>
    /// Every counter is exposed as a separate data variable node rather than a plain number, so
    /// each can be read or subscribed to on its own.
    /// </summary>
    [VariableType("i=2150", "i=859")]
    public class ServerDiagnosticsSummaryType : BaseDataVariableType
    {
        // OpcProperty
        public virtual BaseDataVariableType ServerViewCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType CurrentSessionCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType CumulatedSessionCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType SecurityRejectedSessionCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType RejectedSessionCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType SessionTimeoutCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType SessionAbortCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType CurrentSubscriptionCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType CumulatedSubscriptionCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType PublishingIntervalCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType SecurityRejectedRequestsCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType RejectedRequestsCount
        { get; set; }

    }

    /// <summary>
    /// Array and element types share the same data type argument; the array form is distinguished
    /// only by its type identifier.
    /// </summary>
    [VariableType("i=2164", "i=856")]
    public class SamplingIntervalDiagnosticsArrayType : BaseDataVariableType
    {
    }

    /// <summary>
    /// One sampling interval's counters, each as its own variable node.
    /// </summary>
    [VariableType("i=2165", "i=856")]
    public class SamplingIntervalDiagnosticsType : BaseDataVariableType
    {
        // OpcProperty
        public virtual BaseDataVariableType SamplingInterval
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType MonitoredItemCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType MaxMonitoredItemCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType DisabledMonitoredItemCount
        { get; set; }

    }

    /// <summary>
    /// Array counterpart of the subscription diagnostics type, sharing its data type argument.
    /// </summary>
    [VariableType("i=2171", "i=874")]
    public class SubscriptionDiagnosticsArrayType : BaseDataVariableType
    {
    }

    /// <summary>
    /// Per-subscription counters, each exposed as its own data variable node.
    /// </summary>
    [VariableType("i=2172", "i=874")]
    public class SubscriptionDiagnosticsType : BaseDataVariableType
    {
        // OpcProperty
        public virtual BaseDataVariableType SessionId
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType SubscriptionId
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType Priority
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType PublishingInterval
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType MaxKeepAliveCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType MaxLifetimeCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType MaxNotificationsPerPublish
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType PublishingEnabled
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType ModifyCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType EnableCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType DisableCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType RepublishRequestCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType RepublishMessageRequestCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType RepublishMessageCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType TransferRequestCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType TransferredToAltClientCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType TransferredToSameClientCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType PublishRequestCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType DataChangeNotificationsCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType EventNotificationsCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType NotificationsCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType LatePublishRequestCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType CurrentKeepAliveCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType CurrentLifetimeCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType UnacknowledgedMessageCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType DiscardedMessageCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType MonitoredItemCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType DisabledMonitoredItemCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType MonitoringQueueOverflowCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType NextSequenceNumber
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType EventQueueOverFlowCount
        { get; set; }

    }

    /// <summary>
    /// Array counterpart of the session diagnostics type, sharing its data type argument.
    /// </summary>
    [VariableType("i=2196", "i=865")]
    public class SessionDiagnosticsArrayType : BaseDataVariableType
    {
    }

    /// <summary>
    /// Per-session request counters, each exposed as its own variable node.
    /// </summary>
    [VariableType("i=2197", "i=865")]
    public class SessionDiagnosticsVariableType : BaseDataVariableType
    {
        // OpcProperty
        public virtual BaseDataVariableType SessionId
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType SessionName
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType ClientDescription
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType ServerUri
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType EndpointUrl
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType LocaleIds
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType ActualSessionTimeout
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType MaxResponseMessageSize
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType ClientConnectionTime
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType ClientLastContactTime
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType CurrentSubscriptionsCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType CurrentMonitoredItemsCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType CurrentPublishRequestsInQueue
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType TotalRequestCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType UnauthorizedRequestCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType ReadCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType HistoryReadCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType WriteCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType HistoryUpdateCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType CallCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType CreateMonitoredItemsCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType ModifyMonitoredItemsCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType SetMonitoringModeCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType SetTriggeringCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType DeleteMonitoredItemsCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType CreateSubscriptionCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType ModifySubscriptionCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType SetPublishingModeCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType PublishCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType RepublishCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType TransferSubscriptionsCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType DeleteSubscriptionsCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType AddNodesCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType AddReferencesCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType DeleteNodesCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType DeleteReferencesCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType BrowseCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType BrowseNextCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType TranslateBrowsePathsToNodeIdsCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType QueryFirstCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType QueryNextCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType RegisterNodesCount
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType UnregisterNodesCount
        { get; set; }

    }

    /// <summary>
    /// Array counterpart of the session security diagnostics type, sharing its data type argument.
    /// </summary>
    [VariableType("i=2243", "i=868")]
    public class SessionSecurityDiagnosticsArrayType : BaseDataVariableType
    {
    }

    /// <summary>
    /// SecurityPolicyUri and ClientCertificate are declared with new, so they hide same-named base
    /// members rather than override them.
    /// </summary>
    [VariableType("i=2244", "i=868")]
    public class SessionSecurityDiagnosticsType : BaseDataVariableType
    {
        // OpcProperty
        public virtual BaseDataVariableType SessionId
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType ClientUserIdOfSession
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType ClientUserIdHistory
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType AuthenticationMechanism
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType Encoding
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType TransportProtocol
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType SecurityMode
        { get; set; }

        // OpcProperty
        public new virtual BaseDataVariableType SecurityPolicyUri
        { get; set; }

        // OpcProperty
        public new virtual BaseDataVariableType ClientCertificate
        { get; set; }

    }

    /// <summary>
    /// <para>VariableType for OPC UA data items.</para>
    /// <para>The DataItemType VariableType is defined as a subtype of the OPC UA BaseDataVariableType. It represents a Node in the server's AddressSpace whose value represents the value of a device. Representative examples of data items include temperature sensors, device data, actuator status…</para>
    /// <para>Definition - describes the semantics and content of the data item.</para>
    /// <para>Data item definition will normally be supplied by the server in addition to the browse name. This may be completed by a more formalized description: XML schema, natural language.</para>
    /// <para>ValuePrecision specifies an estimate as to how many digits the CPU can represent. Many systems today offer floating point capabilities. OPC UA Servers should provide the number of significance digits for a floating point-based value. A Client should not automatically assume that a value is accurate to millions of digits after the decimal just because it happens to have a large number of them (e.g., 0.1000000000000023642).</para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [VariableType("i=2365", "")]
    public class DataItemType : BaseDataVariableType
    {
        // OpcProperty
        [Optional]
        public virtual string Definition
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual double ValuePrecision
        { get; set; }

    }

    /// <summary>
    /// Records the creating session and the last method call made on a program, including its
    /// arguments, time and status.
    /// </summary>
    [VariableType("i=2380", "i=894")]
    public class ProgramDiagnosticType : BaseDataVariableType
    {
        // OpcProperty
        public virtual NodeId CreateSessionId
        { get; set; }

        // OpcProperty
        public virtual string CreateClientName
        { get; set; }

        // OpcProperty
        public virtual System.DateTime InvocationCreationTime
        { get; set; }

        // OpcProperty
        public virtual System.DateTime LastTransitionTime
        { get; set; }

        // OpcProperty
        public virtual string LastMethodCall
        { get; set; }

        // OpcProperty
        public virtual NodeId LastMethodSessionId
        { get; set; }

        // OpcProperty
        public virtual Argument LastMethodInputArguments
        { get; set; }

        // OpcProperty
        public virtual Argument LastMethodOutputArguments
        { get; set; }

        // OpcProperty
        public virtual System.DateTime LastMethodCallTime
        { get; set; }

        // OpcProperty
        public virtual StatusResult LastMethodReturnStatus
        { get; set; }

    }

    /// <summary>
    /// <para>Components: A StateMachine is a component that is made up of an interconnected set of states and transitions. State represents an operating situation defined by an application. Each transition represents a change of state from one to another.</para>
    /// <para>Information about the overall Component and the explanation for individual Component types are listed in the below sections. The links for the individual state components within a StateMachineType instance are specified in the table that follows.</para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [VariableType("i=2755", "i=21")]
    public class StateVariableType : BaseDataVariableType
    {
        // OpcProperty
        public virtual new Variant Id
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual QualifiedName Name
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual uint Number
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual LocalizedText EffectiveDisplayName
        { get; set; }

    }

    /// <summary>
    /// Id, Name and Number are declared with new and hide base members of the same name; callers
    /// holding the base type see those instead.
    /// </summary>
    [VariableType("i=2762", "i=21")]
    public class TransitionVariableType : BaseDataVariableType
    {
        // OpcProperty
        public virtual new Variant Id
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual new QualifiedName Name
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual new uint Number
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual System.DateTime TransitionTime
        { get; set; }

    }

    /// <summary>
    /// Each build field is its own variable node rather than a plain string or date.
    /// </summary>
    [VariableType("i=3051", "i=338")]
    public class BuildInfoType : BaseDataVariableType
    {
        // OpcProperty
        public virtual BaseDataVariableType ProductUri
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType ManufacturerName
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType ProductName
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType SoftwareVersion
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType BuildNumber
        { get; set; }

        // OpcProperty
        public virtual BaseDataVariableType BuildDate
        { get; set; }

    }

    /// <summary>
    /// <para>VariableType for analog OPC UA data items.</para>
    /// <para>The AnalogItemType VariableType is described in [UA Part 8], in which it derives from the OPC UA DataItemType defined in [UA Part 1]. It is used to represent continuous process values for variables such as conductivity, absorbance or flow. EURange indicates the maximum sensor range that can be expected under normal operation. The engineering units’ definition is described in [UA Part 8].</para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [VariableType("i=2368", "")]
    public class AnalogItemType : DataItemType
    {
        // OpcProperty
        public virtual Range EURange
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual Range InstrumentRange
        { get; set; }

        // OpcProperty
        [Optional]
        public virtual EUInformation EngineeringUnits
        { get; set; }

    }

    /// <summary>
    /// <para>VariableType for discrete OPC UA data items.</para>
    /// <para>The DiscreteItemType VariableType is a subtype of the DataItemType VariableType, defined in [UA Part 1]. All DiscreteItemTypes should include exactly one of the following variables.</para>
    /// <para>DiscreteAlarms, used for the status of discrete inputs and discrete outputs.</para>
    /// <para>MultiStateDiscrete, contains multiple enumerated values each of which could set the state of the object. </para>
    /// <para>TwoStateDiscrete, treats the value as a Boolean. </para>
    /// <para>It also supports an InstrumentRange property describing (if installed) the maximum sensor range that can be expected under normal operation.</para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [VariableType("i=2372", "")]
    public abstract class DiscreteItemType : DataItemType
    {
    }

    /// <summary>
    /// Marker subtype of the analog item type used for alarm limits; it adds no members.
    /// </summary>
    [VariableType("i=2978", "")]
    public class AlarmLimitType : AnalogItemType
    {
    }

    /// <summary>
    /// FalseState and TrueState give the display text for the two Boolean values.
    /// </summary>
    [VariableType("i=2373", "")]
    public class TwoStateDiscreteType : DiscreteItemType
    {
        // OpcProperty
        public virtual LocalizedText FalseState
        { get; set; }

        // OpcProperty
        public virtual LocalizedText TrueState
        { get; set; }

    }

    /// <summary>
    /// <para>VariableType for multi-state OPC UA data items.</para>
    /// <para>The MultiStateDiscreteType VariableType is a subtype of the DiscreteItemType VariableType, defined in [UA Part 1]. It contains multiple enumerated values, each of which could set the state of the MultiStateDiscreteType. It also supports an InstrumentRange property describing (if installed) the maximum sensor range that can be expected under normal operation.</para>
    /// <para> <para>[Specification]</para></para>
    /// </summary>
    [VariableType("i=2376", "")]
    public class MultiStateDiscreteType : DiscreteItemType
    {
        // OpcProperty
        public virtual LocalizedText EnumStrings
        { get; set; }

    }

    /// <summary>
    /// Narrows Id to a NodeId; reading casts the stored Variant, and writing wraps the value in a
    /// new Variant, so a stored value of another type makes the getter's cast fail.
    /// </summary>
    [VariableType("i=2760", "")]
    public class FiniteStateVariableType : StateVariableType
    {
        // OpcProperty
        public new virtual NodeId Id { get { return (NodeId)base.Id; } set { base.Id = new Variant(value); } }
    }
}
