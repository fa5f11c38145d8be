/*
 * Tracks each client's subscriptions and their monitored items, queues data changes and events per
 * item, and hands them out as notification messages. Values come in through per-namespace
 * ValueSubscriber samplers via Subscriber_ValuesFetched, or through direct calls to
 * PostNotificationsToClients. Events come in through PostEventToClients. Both paths walk every
 * subscription of every client, let each Subscription keep what matches its items, and set
 * WaitQueue once if anything was queued. A caller waiting on WaitQueue then calls GetNotifications
 * per client, which drains one subscription into a NotificationMessage. Creating and removing
 * monitored items keeps the data store registrations and sampler intervals in step with the items
 * that remain.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Opc.Types;
using System.Collections.Generic;

namespace Opc
{
    internal class SubscriptionManager : IDisposable, IEventPoster
    {
        /// <summary>
        /// Data store used to register and unregister subscribed node attributes; it is also handed
        /// to every ValueSubscriber created here.
        /// </summary>
        MasterDataStore m_datastore;

        /// <summary>
        /// Backed by an AutoResetEvent: each Set releases one waiting thread and the event then
        /// resets itself, so one Set covers a whole batch of queued data.
        /// </summary>
        public WaitHandle WaitQueue { get; private set; }

        /// <summary>
        /// Outer key is the client id, inner key the subscription id that CreateSubscription picks
        /// per client, so ids only need to be unique within one client.
        /// </summary>
        ConcurrentDictionary<NodeId, ConcurrentDictionary<uint, Subscription>> m_Subscriptions =
            new ConcurrentDictionary<NodeId, ConcurrentDictionary<uint, Subscription>>();

        /// <summary>
        /// One sampler per node namespace index, created lazily in CreateMonitoredItem the first
        /// time a Value item in that namespace is registered, and disposed in Dispose.
        /// </summary>
        ConcurrentDictionary<ushort, ValueSubscriber> m_valueSubscribers =
            new ConcurrentDictionary<ushort, ValueSubscriber>();

        public SubscriptionManager(MasterDataStore datastore)
        {
            // Starts unsignalled, so a waiter blocks until the first post queues something.
            WaitQueue = new AutoResetEvent(false);
            m_datastore = datastore;
        }

        /// <summary>
        /// Handler for ValueSubscriber.ValuesFetched; the sampled batch is forwarded unchanged, so
        /// sampled values follow the same path as values posted directly.
        /// </summary>
        void Subscriber_ValuesFetched (object sender, ICollection<DataValueEx> items)
        {
            PostNotificationsToClients (items);
        }

        /// <summary>
        /// Every subscription of every client is offered the whole batch, and each queues only
        /// values for node and attribute pairs it monitors that pass the item's trigger. The
        /// lifetime check runs here, and only on a subscription that has just accepted a value.
        /// </summary>
        public void PostNotificationsToClients(IEnumerable<DataValueEx> values)
        {
            bool signal_queue = false;

            foreach (KeyValuePair<NodeId, ConcurrentDictionary<uint, Subscription>> clientSubData in m_Subscriptions)
            {
                if (clientSubData.Value != null)
                {
                    foreach (Subscription sub in clientSubData.Value.Values)
                    {
                        // AddNotifications returns true only when at least one value was actually
                        // queued, so batches that match nothing do not wake the publisher.
                        if (sub.AddNotifications (values)) {
                            signal_queue = true;
                            // With a publishing interval of 500 ms and a lifetime count of 60, a
                            // subscription that has not been dequeued for over 30000 ms is dropped
                            // here.
                            if (sub.LifeTimePassed) {
                                Trace.TraceWarning ("Subscription lifetime passed");
                                // Removal happens inside the enumeration; ConcurrentDictionary
                                // enumerators allow entries to be removed while the loop runs.
                                RemoveSubscription (clientSubData.Key, sub.SubscriptionId);
                            }
                        }
                    }
                }
            }

            // Signalled once for the whole batch, after all subscriptions have been offered the
            // values.
            if (signal_queue) {
                ((AutoResetEvent)WaitQueue).Set ();
            }
        }

        /// <summary>
        /// Each subscription queues the event only on an EventNotifier item for the event's source
        /// node, or on one for the Server node; see Subscription.AddEvent.
        /// </summary>
        public void PostEventToClients (BaseEventType ev)
        {
            bool signal_queue = false;

            foreach (KeyValuePair<NodeId, ConcurrentDictionary<uint, Subscription>> clientSubData in m_Subscriptions) {
                if (clientSubData.Value != null) {
                    foreach (Subscription sub in clientSubData.Value.Values) {
                        if (sub.AddEvent (ev)) {
                            signal_queue = true;
                        }
                    }
                }
            }

            if (signal_queue) {
                ((AutoResetEvent)WaitQueue).Set ();
            }
        }

        /// <summary>
        /// Builds a model change event that carries a single change entry with the Server node as
        /// its source, then broadcasts it like any other event.
        /// </summary>
        public void PostModelChangeEvent (string message, NodeId affected_node, NodeId affected_type_definition, ModelChangeStructureVerbMask action_type)
        {
            var change_event = new GeneralModelChangeEventType ();
            // A fresh Guid's bytes give every posted event its own EventId.
            change_event.EventId = Guid.NewGuid ().ToByteArray ();
            change_event.EventType = new NodeId (ObjectTypeIds.GeneralModelChangeEventType);
            // Event times are local time, whereas GetNotifications stamps PublishTime in UTC.
            change_event.Time = DateTime.Now;
            change_event.ReceiveTime = DateTime.Now;
            change_event.Severity = (ushort)500;
            change_event.Message = message;
            // Because the source is the Server node, only subscriptions with an EventNotifier item
            // on the Server node receive this event.
            change_event.SourceNode = new NodeId (NodeIds.Server);
            change_event.SourceName = "Server";

            var changes = new ModelChangeStructureDataType ();
            changes.Affected = affected_node;
            changes.AffectedType = affected_type_definition;
            // The verb mask is stored as its byte value, so the flags are carried in the low eight
            // bits.
            changes.Verb = (byte)action_type;

            change_event.Changes = new ModelChangeStructureDataType[] { changes };

            PostEventToClients (change_event);
        }

        /// <summary>
        /// Same construction as PostModelChangeEvent, but as a SystemEventType with no change list.
        /// </summary>
        public void PostSystemEvent (string message)
        {
            SystemEventType change_event = new SystemEventType ();
            change_event.EventId = Guid.NewGuid ().ToByteArray ();
            change_event.EventType = new NodeId (ObjectTypeIds.SystemEventType);
            change_event.Time = DateTime.Now;
            change_event.ReceiveTime = DateTime.Now;
            change_event.Severity = (ushort)500;
            change_event.Message = message;
            change_event.SourceNode = new NodeId (NodeIds.Server);
            change_event.SourceName = "Server";

            PostEventToClients (change_event);
        }

        /// <summary>
        /// Picks at most one of the client's subscriptions, either one with queued data or one
        /// whose keep-alive period has expired, and drains it into one message. hasMore is set when
        /// a second qualifying subscription is seen, so the caller can call again. When nothing
        /// qualifies or the client is unknown, notifies stays null and subscriptionId stays 0.
        /// </summary>
        public void GetNotifications(NodeId clientId, out uint subscriptionId, out NotificationMessage notifies, out bool hasMore)
        {
            hasMore = false;
            subscriptionId = 0;
            notifies = null;

            Subscription candidate = null;
            ConcurrentDictionary<uint, Subscription> clientSubs;

            // An unknown client leaves all outputs at the defaults set above.
            if (m_Subscriptions.TryGetValue(clientId, out clientSubs))
            {
                foreach (Subscription subscription in clientSubs.Values)
                {
                    // Order follows the dictionary's enumeration, so the first qualifying
                    // subscription wins and the rest wait for a later call.
                    if (subscription.HasNotifications)
                    {
                        if (candidate == null)
                            candidate = subscription;
                        else
                        {
                            // The loop stops at the second qualifying subscription because only
                            // its existence matters for hasMore.
                            hasMore = true;
                            break;
                        }
                    }
                    else if (subscription.KeepAliveTimePassed)
                    {
                        // A subscription chosen here only because its keep-alive expired usually
                        // has nothing queued, so the resulting message becomes a keep-alive
                        // without NotificationData.
                        if (candidate == null)
                        {
                            candidate = subscription;
                        }
                        else
                        {
                            hasMore = true;
                            break;
                        }
                    }
                }
            }

            if (candidate != null)
            {
                subscriptionId = candidate.SubscriptionId;

                notifies = new NotificationMessage();
                // Post-increment: the message takes the current number and the counter moves on.
                // For example, the first message gets 1 and the counter becomes 2.
                notifies.SequenceNumber = candidate.LastNotificationMessageSequenceNumber++;
                notifies.PublishTime = DateTime.UtcNow;

                DataChangeNotification dc_notify = new DataChangeNotification();
                EventNotification evt_notify = new EventNotification();

                LinkedList<MonitoredItemNotification> item_notify = new LinkedList<MonitoredItemNotification>();
                LinkedList<EventFieldList> event_notify = new LinkedList<EventFieldList>();

                // Both dequeue calls reset the subscription's keep-alive and lifetime clock, even
                // when they return nothing. Each call rechecks the notification flag, so values
                // that are still queued after the events have been drained keep the flag set for
                // the second call.
                ICollection<KeyValuePair<MonitoredItem, IEnumerable<BaseEventType>>> pending_events = candidate.DequeueEvents();
                ICollection<KeyValuePair<MonitoredItem, IEnumerable<DataValue>>> pending_notifications = candidate.DequeueNotifications ();

                if (pending_events != null && pending_events.Count > 0)
                {
                    foreach (KeyValuePair<MonitoredItem, IEnumerable<BaseEventType>> item in pending_events)
                    {
                        foreach (BaseEventType ev in item.Value)
                        {
                            EventFieldList elist = new EventFieldList ();
                            elist.ClientHandle = item.Key.ClientHandle;
                            // GetFields picks the event's fields as selected by the item's
                            // EventFilter, and they are sent in that order.
                            var variant_list = ev.GetFields (item.Key.EventFilter);
                            elist.EventFields = variant_list.ToArray ();
                            event_notify.AddLast (elist);

                             // Traces every event sent, with its type, subscription and client
                             // handle.
                             Trace.WriteLine(string.Format("Event: {0} sub: {1} itm: {2}", ev.EventType, candidate.SubscriptionId, elist.ClientHandle));
                        }
                    }
                }

                if (pending_notifications != null && pending_notifications.Count > 0)
                {
                    foreach (KeyValuePair<MonitoredItem, IEnumerable<DataValue>> item in pending_notifications) {
                        foreach (DataValue value in item.Value) {
                            var notification = new MonitoredItemNotification ();
                            notification.ClientHandle = item.Key.ClientHandle;
                            notification.Value = value;
                            item_notify.AddLast (notification);
                        }
                    }
                }

                // Both arrays are built even when empty, since both notification kinds go into the
                // message together.
                dc_notify.MonitoredItems = item_notify.ToArray ();
                evt_notify.Events = event_notify.ToArray ();

                // Both extension objects are sent whenever either list is non-empty, so a message
                // with only events still carries an empty DataChangeNotification.
                if (item_notify.Count > 0 || event_notify.Count > 0)
                {
                    notifies.NotificationData = new ExtensionObject[2] {
                        new ExtensionObject (dc_notify),
                        new ExtensionObject (evt_notify)
                    };
                }
                else
                {
                    // Nothing was drained, so this is a keep-alive. The pre-decrement gives back
                    // the number taken above: with the counter at 5, the message took 5 and the
                    // counter went to 6; it now returns to 5, and the next message with data
                    // reuses 5.
                    notifies.SequenceNumber = --candidate.LastNotificationMessageSequenceNumber;
                }
            }
        }

        /// <summary>
        /// Checks the subscription and the attribute, asks the data store to register the node
        /// attribute, adds the item to the subscription, and starts background sampling for a Value
        /// attribute the store had not registered before. Failures come back as a status code on
        /// the result rather than as exceptions.
        /// </summary>
        public MonitoredItemCreateResult CreateMonitoredItem(NodeId clientId, uint subscriptionId, MonitoredItemCreateRequest request)
        {
            MonitoredItemCreateResult result = new MonitoredItemCreateResult();

            Subscription sub = GetSubscription(clientId, subscriptionId);

            if (sub == null)
            {
                result.StatusCode = StatusCodes.BadSubscriptionIdInvalid;
                return result;
            }

            // Any attribute other than Value or EventNotifier is refused before the data store is
            // touched.
            if (request.ItemToMonitor.AttributeId != (uint)AttributeIds.Value &&
                request.ItemToMonitor.AttributeId != (uint)AttributeIds.EventNotifier)
            {
                // only value and events supported.
                result.StatusCode = StatusCodes.BadNotSupported;
                return result;
            }

            // Set by the data store to say whether the node attribute was already registered; only
            // a new registration starts sampling below.
            bool alreadyExists;
            // When the data store rejects the node, the result reports an unknown node and
            // carries no item id.
            if (!m_datastore.CreateSubscribedItem(request.ItemToMonitor.NodeId, (AttributeIds)request.ItemToMonitor.AttributeId, out alreadyExists))
            {
                result.StatusCode = StatusCodes.BadNodeIdUnknown;
                return result;
            }

            // The constructor applies the requested parameters and their defaults through Modify.
            MonitoredItem item = new MonitoredItem(request, sub);
            // AddMonitoredItem replaces any item for the same node and attribute in this
            // subscription and assigns a fresh process-wide ItemId. For a null NodeId it stores
            // nothing and the ItemId stays 0.
            sub.AddMonitoredItem(item);
            if (item.Attribute == AttributeIds.Value && !alreadyExists)
            {
                // start a background sampler
                m_valueSubscribers.GetOrAdd (item.NodeId.Namespace, delegate(ushort key) {
                  var subscriber = new ValueSubscriber(m_datastore);
                  subscriber.ValuesFetched += Subscriber_ValuesFetched;
                  return subscriber;
                }).AddItem(item.NodeId, item.SamplingInterval);
            }

            // The revised values echo what Modify settled on, such as a default queue size or the
            // publishing interval in place of -1.
            result.MonitoredItemId = item.ItemId;
            result.RevisedQueueSize = item.QueueCapacity;
            result.RevisedSamplingInterval = item.SamplingInterval;

            return result;
        }

        /// <summary>
        /// Returns null when the subscription or the item cannot be found. Otherwise it applies the
        /// new parameters and, if the sampling interval changed, retunes the node's sampler.
        /// </summary>
        public MonitoredItemModifyResult ModifyMonitoredItem(NodeId clientId, uint subscriptionId, uint itemId, MonitoringParameters request)
        {
            // lookup subscription
            Subscription sub = GetSubscription(clientId, subscriptionId);
            if (sub == null)
                return null;

            // lookup monitored item
            MonitoredItem item = sub.GetItem(itemId);
            if (item == null)
                return null;

            // Captured before Modify so the change can be detected afterwards.
            double oldSamplingInterval = item.SamplingInterval;
            item.Modify(request, sub);

            MonitoredItemModifyResult result = new MonitoredItemModifyResult();
            result.RevisedQueueSize = item.QueueCapacity;
            result.RevisedSamplingInterval = item.SamplingInterval;

            ValueSubscriber subscriber;
            // The sampler is retuned only when the interval actually changed, and it takes the
            // fastest interval any client asked for on this node.
            if (oldSamplingInterval != item.SamplingInterval && m_valueSubscribers.TryGetValue(item.NodeId.Namespace, out subscriber)) {
                // The minimum is taken over all clients, and it includes this item again through
                // GetItem. For example, a new interval of 1000 ms with another client at 250 ms
                // gives 250.
                double fastest = item.SamplingInterval;
                foreach (ConcurrentDictionary<uint, Subscription> clientData in m_Subscriptions.Values) {
                    if (clientData == null) {
                        continue;
                    }
                    foreach (var subscription in clientData.Values) {
                        MonitoredItem found = subscription.GetItem(item.NodeId, item.Attribute);
                        if (found != null) {
                            fastest = Math.Min(fastest, found.SamplingInterval);
                        }
                    }
                }
                subscriber.SetFrequence (item.NodeId, fastest);
            }

            return result;
        }

        /// <summary>
        /// True when any subscription of any client still monitors this node and attribute;
        /// RemoveMonitoredItem calls it after taking the item out of its own subscription.
        /// </summary>
        bool ContainsMonitoredItem(NodeId nodeId, AttributeIds attribute) {
            foreach (ConcurrentDictionary<uint, Subscription> clientData in m_Subscriptions.Values) {
                if (clientData == null) {
                    continue;
                }
                foreach (var subscription in clientData.Values) {
                    if (subscription.GetItem(nodeId, attribute) != null) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the item from its subscription, then either stops sampling the node or retunes
        /// it to the fastest remaining interval, and finally unregisters it from the data store.
        /// Returns false when the subscription or the item is unknown; otherwise it returns the
        /// subscription's removal result.
        /// </summary>
        public bool RemoveMonitoredItem(NodeId clientId, uint subscriptionId, uint itemId)
        {
            Subscription sub = GetSubscription(clientId, subscriptionId);
            if (sub == null)
            {
                return false;
            }

            MonitoredItem item = sub.GetItem(itemId);
            if (item == null)
            {
                return false;
            }

            // The item is removed first, so ContainsMonitoredItem below only sees other items on
            // the same node.
            bool result = sub.RemoveItem(item);

            if (item.Attribute == AttributeIds.Value)
            {
                ValueSubscriber subscriber;
                // When no sampler exists for the namespace, this returns before
                // DeleteSubscribedItem runs.
                if (!m_valueSubscribers.TryGetValue (item.NodeId.Namespace, out subscriber)) {
                    return result;
                }

                // With no monitors left, the sampler drops the node. Otherwise it keeps sampling
                // at the smallest remaining interval; for example, remaining items at 1000 ms and
                // 200 ms give 200.
                if (!ContainsMonitoredItem(item.NodeId, item.Attribute)) {
                    subscriber.RemoveItem(item.NodeId);
                } else {
                    // determine the highest sampling rate sampling rate for the items that remain
                    double highestFrequence = Double.MaxValue;
                    foreach (var clientData in m_Subscriptions)
                    {
                        foreach (var subscription in clientData.Value.Values)
                        {
                            MonitoredItem remainingItem = subscription.GetItem(item.NodeId, item.Attribute);
                            if (remainingItem != null) {
                                highestFrequence = Math.Min(highestFrequence, remainingItem.SamplingInterval);
                            }
                        }
                    }

                    // The interval is only set when the loop found at least one remaining item.
                    if (highestFrequence < Double.MaxValue) { 
                        subscriber.SetFrequence(item.NodeId, highestFrequence);
                    }
                }
            }
            // Reached for Value and EventNotifier items alike, pairing with the
            // CreateSubscribedItem call in CreateMonitoredItem.
            m_datastore.DeleteSubscribedItem (item.NodeId, item.Attribute);

            return result;
        }

        /// <summary>
        /// Creates a subscription with defaults applied, stores it under a per-client id, and
        /// reports the parameters it will use.
        /// </summary>
        public uint CreateSubscription(NodeId clientId, CreateSubscriptionRequest request, out uint revisedLifetimeCount, out double revisedPublishingInterval, out uint revisedMaxKeepAliveCount)
        {
            Subscription subscription = new Subscription(request);
            // The client's table is created on its first subscription.
            ConcurrentDictionary<uint, Subscription> clientSubs = m_Subscriptions.GetOrAdd(clientId, delegate(NodeId key) {
                return new ConcurrentDictionary<uint, Subscription>();
            });

            // The id starts at count+1 and probes upward until TryAdd succeeds. For example, with
            // ids 1 and 3 in use the count is 2, so 3 is tried, it is taken, and 4 is used.
            uint next = (uint)(clientSubs.Count + 1);
            while (!clientSubs.TryAdd(next, subscription)) {
                next += 1;
            }

            // The id is written onto the subscription only after the insert succeeds.
            subscription.SubscriptionId = next;

            // These are the request values after the Subscription constructor has filled in zero
            // or non-positive fields.
            revisedLifetimeCount = subscription.Parameters.RequestedLifetimeCount;
            revisedPublishingInterval = subscription.Parameters.RequestedPublishingInterval;
            revisedMaxKeepAliveCount = subscription.Parameters.RequestedMaxKeepAliveCount;

            return subscription.SubscriptionId;
        }

        /// <summary>
        /// The outputs report the parameters stored when the subscription was created; for an
        /// unknown id they are 60, 500 and 20.
        /// </summary>
        public void ModifySubscription(
                          NodeId clientId,
                          uint subscriptionId,
                          ModifySubscriptionRequest request,
                          out uint revisedLifetimeCount,
                          out double revisedPublishingInterval,
                          out uint revisedMaxKeepAliveCount)
        {
            Subscription subscription = GetSubscription(clientId, subscriptionId);

            if (subscription != null)
            {
                revisedLifetimeCount = subscription.Parameters.RequestedLifetimeCount;
                revisedPublishingInterval = subscription.Parameters.RequestedPublishingInterval;
                revisedMaxKeepAliveCount = subscription.Parameters.RequestedMaxKeepAliveCount;
            }
            else
            {
                revisedLifetimeCount = 60;
                revisedPublishingInterval = 500;
                revisedMaxKeepAliveCount = 20;
            }
        }

        public bool ContainsSubscription(NodeId clientId, uint subscriptionId)
        {
            ConcurrentDictionary<uint, Subscription> clientSubs;
            if (!m_Subscriptions.TryGetValue(clientId, out clientSubs))
                return false;

            return clientSubs.ContainsKey(subscriptionId);
        }

        /// <summary>
        /// Returns null when either the client or the subscription id is missing.
        /// </summary>
        Subscription GetSubscription(NodeId clientId, uint subscriptionId)
        {
            ConcurrentDictionary<uint, Subscription> clientSubs;
            if (!m_Subscriptions.TryGetValue(clientId, out clientSubs))
                return null;

            Subscription sub;
            if (!clientSubs.TryGetValue(subscriptionId, out sub))
                return null;

            return sub;
        }

        /// <summary>
        /// Removes every item through RemoveMonitoredItem, so sampler and data store cleanup run
        /// for each one, and then drops the subscription itself. Returns false if any step failed.
        /// </summary>
        public bool RemoveSubscription(NodeId clientId, uint subscriptionId)
        {
            ConcurrentDictionary<uint, Subscription> clientSubs;
            if (!m_Subscriptions.TryGetValue(clientId, out clientSubs))
                return false;

            Subscription sub;
            if (!clientSubs.TryGetValue(subscriptionId, out sub))
                return false;

            // GetMonitoredItems returns a separate list, so removing items does not disturb this
            // loop.
            ICollection<MonitoredItem> items = sub.GetMonitoredItems();
            bool success = true;
            foreach (MonitoredItem item in items)
            {
                success &= RemoveMonitoredItem(clientId, subscriptionId, item.ItemId);
            }

            // The non-short-circuit & makes TryRemove run even when an item removal failed.
            return success & clientSubs.TryRemove(subscriptionId, out sub);
        }

        /// <summary>
        /// Removes all of a client's subscriptions with full item cleanup, then the client's entry
        /// itself.
        /// </summary>
        public void ClearSubscriptions(NodeId clientId)
        {
            ConcurrentDictionary<uint, Subscription> clientSubs;
            if (!m_Subscriptions.TryGetValue(clientId, out clientSubs))
                return;

            // The ids are copied first so that RemoveSubscription can change the dictionary while
            // they are processed.
            uint[] ids = new uint[clientSubs.Count];
            int i = 0;
            foreach (uint id in clientSubs.Keys)
                ids[i++] = id;

            foreach (uint subid in ids)
                RemoveSubscription(clientId, subid);

            m_Subscriptions.TryRemove(clientId, out clientSubs);
        }

        /// <summary>
        /// Disposes every sampler and empties the table; an exception is logged rather than thrown.
        /// </summary>
        public void Dispose() {
            try {
                foreach (var subscriber in m_valueSubscribers) {
                    subscriber.Value.Dispose ();
                }
                m_valueSubscribers.Clear ();
            }
            catch (Exception ex) {
                OpcTcpServer.LogException ("Error during SubscriptionManager dispose", ex, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Holds one monitored node attribute's settings and its bounded queues of pending values
        /// and events. Equality is by node and attribute only.
        /// </summary>
        class MonitoredItem
        {
            /// <summary>
            /// Assigned by Subscription.AddMonitoredItem from a counter shared by all
            /// subscriptions.
            /// </summary>
            public uint ItemId { get; set; }

            public NodeId NodeId { get; private set; }

            public AttributeIds Attribute { get; private set; }

            public bool DiscardOldest { get; private set; }

            public uint QueueCapacity { get; private set; }

            /// <summary>
            /// The dequeue methods replace these queues wholesale rather than draining them.
            /// </summary>
            ConcurrentQueue<DataValue> WaitingNotifications { get; set; }
            ConcurrentQueue<BaseEventType> WaitingEvents { get; set; }

            public uint ClientHandle { get; private set; }

            public double SamplingInterval { get; private set; }

            public DataChangeTrigger Trigger { get; private set; }

            public EventFilter EventFilter { get; private set; }

            /// <summary>
            /// The last value actually queued; Subscription.AddNotifications compares new samples
            /// against it according to Trigger.
            /// </summary>
            public DataValue LastSample { get; set;}

            public MonitoredItem(
                MonitoredItemCreateRequest request,
                Subscription subscription)
            {
                WaitingNotifications = new ConcurrentQueue<DataValue>();
                WaitingEvents = new ConcurrentQueue<BaseEventType> ();
                NodeId = request.ItemToMonitor.NodeId;
                Attribute = (AttributeIds)request.ItemToMonitor.AttributeId;
                // Modify sets every remaining property, so the constructor and later changes share
                // one code path.
                Modify(request.RequestedParameters, subscription);
            }

            public bool HasWaitingData
            {
                get {
                    // The non-short-circuit | evaluates both counts, with the same result as ||.
                    return WaitingNotifications.Count > 0 | WaitingEvents.Count > 0;
                }
            }

            /// <summary>
            /// Hands the current queue to the caller and puts a new empty one in its place. Returns
            /// null when nothing is waiting, so callers skip the item.
            /// </summary>
            public IEnumerable<DataValue> DequeueWaitingNotifications()
            {
                if (WaitingNotifications.Count > 0)
                {
                    ConcurrentQueue<DataValue> waiting = WaitingNotifications;
                    WaitingNotifications = new ConcurrentQueue<DataValue>();
                    return waiting;
                }

                return null;
            }

            /// <summary>
            /// Same swap as DequeueWaitingNotifications, for events.
            /// </summary>
            public IEnumerable<BaseEventType> DequeueWaitingEvents () 
            {
                if (WaitingEvents.Count > 0) {

                    ConcurrentQueue<BaseEventType> waiting = WaitingEvents;
                    WaitingEvents = new ConcurrentQueue<BaseEventType> ();
                    return waiting;

                }

                return null;
            }

            /// <summary>
            /// When the queue is full, DiscardOldest drops the head and the event is still added;
            /// otherwise the event is refused and false is returned. For example, with
            /// QueueCapacity 1 and DiscardOldest true, only the newest event is held.
            /// </summary>
            public bool AddEvent (BaseEventType ev)
            {
                bool queueable = true;
                if (WaitingEvents.Count >= QueueCapacity)
                {
                    if (DiscardOldest == false)
                    {
                        queueable = false;
                    }
                    else
                    {
                        BaseEventType unused;
                        WaitingEvents.TryDequeue(out unused);
                    }
                }

                if (queueable)
                {
                    WaitingEvents.Enqueue(ev);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Same capacity rule as AddEvent, applied to values.
            /// </summary>
            public bool AddNotification(DataValue n)
            {
                bool queueable = true;
                if (WaitingNotifications.Count >= QueueCapacity)
                {
                    if (DiscardOldest == false)
                    {
                        queueable = false;
                    }
                    else
                    {
                        DataValue unused;
                        WaitingNotifications.TryDequeue(out unused);
                    }
                }

                if (queueable)
                {
                    WaitingNotifications.Enqueue(n);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Writes the defaulted queue size back into the request object itself.
            /// </summary>
            public void Modify(MonitoringParameters request, Subscription subscription)
            {
                DiscardOldest = request.DiscardOldest;

                // For example, a QueueSize of 0 becomes 1 for a Value item, and Int32.MaxValue for
                // an EventNotifier item.
                if (request.QueueSize < 1)
                {
                    // spec says for value attribute defaults to 1
                    // all others to infinity (or max allowed)
                    if (Attribute == AttributeIds.Value)
                    {
                        request.QueueSize = 1;
                    }
                    else
                    {
                        request.QueueSize = Int32.MaxValue;
                    }
                }

                // The size is capped at Int32.MaxValue before it is stored as QueueCapacity.
                if (request.QueueSize > Int32.MaxValue)
                {
                    request.QueueSize = Int32.MaxValue;
                }

                QueueCapacity = (uint)request.QueueSize;

                ClientHandle = request.ClientHandle;
                SamplingInterval = request.SamplingInterval;

                // -1 selects the subscription's publishing interval, which is 500 ms by default.
                if (SamplingInterval == -1)
                {
                    SamplingInterval = subscription.Parameters.RequestedPublishingInterval;
                }

                // A DataChangeFilter supplies the trigger, and any other filter or no filter gives
                // StatusValue. EventFilter is only overwritten when one is supplied, so a Modify
                // without one keeps the earlier filter.
                if (request.Filter != null && request.Filter.GetObject() != null)
                {
                    object obj = request.Filter.GetObject();
                    DataChangeFilter changeFilter = obj as DataChangeFilter;
                    EventFilter evFilter = obj as EventFilter;
                    if (changeFilter != null)
                    {
                        Trigger = changeFilter.Trigger;
                    }
                    else
                    {
                        Trigger = DataChangeTrigger.StatusValue;
                    }

                    if (evFilter != null) {
                        EventFilter = evFilter;
                    }
                }
                else
                {
                    Trigger = DataChangeTrigger.StatusValue;
                }
            }

            /// <summary>
            /// ItemId is ignored here, so items on the same node and attribute in different
            /// subscriptions compare equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null || obj.GetType() != typeof(MonitoredItem))
                {
                    return false;
                }

                MonitoredItem item = (MonitoredItem)obj;
                return item.NodeId == NodeId && item.Attribute == Attribute;
            }

            /// <summary>
            /// ReferenceEquals and the object casts keep this operator from calling itself.
            /// </summary>
            public static bool operator ==(MonitoredItem a, MonitoredItem b)
            {
                // If both are null, or both are same instance, return true.
                if (ReferenceEquals(a, b))
                {
                    return true;
                }

                // If one is null, but not both, return false.
                if (((object)a == null) || ((object)b == null))
                {
                    return false;
                }

                return a.Equals(b);
            }

            public static bool operator !=(MonitoredItem a, MonitoredItem b)
            {
                return !(a == b);
            }

            /// <summary>
            /// Derived from the same node and attribute that Equals compares.
            /// </summary>
            public override int GetHashCode()
            {
                return this.ToString().GetHashCode();
            }

            public override string ToString()
            {
                return NodeId.ToString() + ";" + Attribute.ToString();
            }
        }

        /// <summary>
        /// One client subscription. Its items are keyed by node, then by attribute, so it holds at
        /// most one item per pair. A flag records whether anything is queued, and the time of the
        /// last dequeue drives the keep-alive and lifetime checks.
        /// </summary>
        class Subscription
        {
            public uint SubscriptionId;

            public CreateSubscriptionRequest Parameters { get; set; }

            bool m_hasNotifications;
            public bool HasNotifications
            {
                get { return m_hasNotifications; }
            }

            /// <summary>
            /// Starts at 1; GetNotifications post-increments it for each message and steps it back
            /// for keep-alives.
            /// </summary>
            public uint LastNotificationMessageSequenceNumber = 1;

            ConcurrentDictionary<NodeId, ConcurrentDictionary<AttributeIds, MonitoredItem>> m_MonitoredItems =
                new ConcurrentDictionary<NodeId, ConcurrentDictionary<AttributeIds, MonitoredItem>>();
            /// <summary>
            /// The year-1 date marks a subscription that has never been dequeued.
            /// </summary>
            DateTime m_lastNotificationDequeue = new DateTime(1, 1, 1);
            /// <summary>
            /// Shared by the add and dequeue methods so that queue swaps and enqueues do not
            /// interleave.
            /// </summary>
            object m_notification_lock = new object();
            /// <summary>
            /// Static, so item ids are unique across all subscriptions in the process; it is
            /// incremented with Interlocked.
            /// </summary>
            static int g_next_monitor_item_id;

            /// <summary>
            /// Fills in defaults on the request object itself, which CreateSubscription then
            /// reports back.
            /// </summary>
            public Subscription(CreateSubscriptionRequest request)
            {
                Parameters = request;

                if (Parameters.RequestedPublishingInterval <= 0)
                {
                    Parameters.RequestedPublishingInterval = 500;
                }

                if (Parameters.RequestedMaxKeepAliveCount == 0)
                {
                    Parameters.RequestedMaxKeepAliveCount = 20;
                }

                if (Parameters.RequestedLifetimeCount == 0)
                {
                    // The keep-alive default is applied first, so a request with both counts at 0
                    // ends with 20 and 60.
                    Parameters.RequestedLifetimeCount = 3 * Parameters.RequestedMaxKeepAliveCount;
                }
            }

            /// <summary>
            /// Has the max keepalive time passed?
            /// </summary>
            public bool KeepAliveTimePassed
            {
                // Never dequeued counts as expired, so the first GetNotifications can send a
                // keep-alive straight away. Otherwise the limit is keep-alive count times
                // publishing interval, for example 20 × 500 = 10000 ms.
                get {
                    if (m_lastNotificationDequeue == new DateTime(1,1,1)) {
                        return true;
                    } else {
                        double msSinceLastDequeue = (DateTime.UtcNow - m_lastNotificationDequeue).TotalMilliseconds;
                        return msSinceLastDequeue > Parameters.RequestedMaxKeepAliveCount * Parameters.RequestedPublishingInterval;
                    }
                }
            }

            /// <summary>
            /// Has the subscription lifetime passed. There is no further
            /// interaction from the client and can be removed.
            /// </summary>
            public bool LifeTimePassed
            {
                // Never dequeued counts as alive, so a subscription cannot expire before its first
                // publish.
                get {
                    if (m_lastNotificationDequeue == new DateTime(1,1,1)) {
                        return false;
                    } else {
                        double msSinceLastDequeue = (DateTime.UtcNow - m_lastNotificationDequeue).TotalMilliseconds;
                        return msSinceLastDequeue > Parameters.RequestedLifetimeCount * Parameters.RequestedPublishingInterval;
                    }
                }
            }

            /// <summary>
            /// For a null node id, returns 0 without storing anything. Otherwise AddOrUpdate
            /// replaces an existing item for the same attribute, and the item gets a new id on
            /// every call.
            /// </summary>
            public uint AddMonitoredItem(MonitoredItem item)
            {
                if (item.NodeId == null) {
                    return 0;
                }

                ConcurrentDictionary<AttributeIds, MonitoredItem> itemForNodeId =
                    m_MonitoredItems.GetOrAdd(item.NodeId, delegate(NodeId key) {
                        return new ConcurrentDictionary<AttributeIds, MonitoredItem>();
                    });

                itemForNodeId.AddOrUpdate(item.Attribute, item, (key, old_value) => item);

                item.ItemId = (uint)Interlocked.Increment(ref g_next_monitor_item_id);

                return item.ItemId;
            }

            /// <summary>
            /// Returns a separate list, so callers can remove items while walking it.
            /// </summary>
            public ICollection<MonitoredItem> GetMonitoredItems()
            {
                LinkedList<MonitoredItem> items = new LinkedList<MonitoredItem>();
                foreach (var clientData in m_MonitoredItems.Values)
                {
                    foreach (var itemId in clientData.Values)
                    {
                        items.AddLast(itemId);
                    }
                }

                return items;
            }

            /// <summary>
            /// Only called inside the notification lock, from the dequeue methods.
            /// </summary>
            void _recalculateHasNotifications()
            {
                foreach (var clientData in m_MonitoredItems.Values)
                {
                    foreach (var itemId in clientData.Values)
                    {
                        if (itemId.HasWaitingData)
                        {
                            m_hasNotifications = true;
                            return;
                        }
                    }
                }

                m_hasNotifications = false;
            }

            public ICollection<KeyValuePair<MonitoredItem, IEnumerable<DataValue>>> DequeueNotifications()
            {
                // Stamped before the flag check, so even an empty dequeue counts as client
                // activity for the keep-alive and lifetime checks.
                m_lastNotificationDequeue = DateTime.UtcNow;

                if (!m_hasNotifications)
                {
                    return null;
                }

                LinkedList<KeyValuePair<MonitoredItem, IEnumerable<DataValue>>> pending =
                    new LinkedList<KeyValuePair<MonitoredItem, IEnumerable<DataValue>>>();

                // Taken together with AddNotifications, so values are not enqueued into a queue
                // that is being swapped out.
                lock (m_notification_lock)
                {
                    foreach (var clientData in m_MonitoredItems.Values) {
                        foreach (var itemData in clientData.Values) {
                            IEnumerable<DataValue> values = itemData.DequeueWaitingNotifications();
                            if (values != null) {
                                pending.AddLast (new KeyValuePair<MonitoredItem, IEnumerable<DataValue>>(itemData, values));
                            }
                        }
                    }

                    // update flag
                    _recalculateHasNotifications();
                }

                return pending;
            }

            public ICollection<KeyValuePair<MonitoredItem, IEnumerable<BaseEventType>>> DequeueEvents()
            {
                m_lastNotificationDequeue = DateTime.UtcNow;

                if (!m_hasNotifications)
                {
                    return null;
                }

                LinkedList<KeyValuePair<MonitoredItem, IEnumerable<BaseEventType>>> pending =
                    new LinkedList<KeyValuePair<MonitoredItem, IEnumerable<BaseEventType>>>();

                // Taken together with AddEvent, so events are not enqueued into a queue that is
                // being swapped out.
                lock (m_notification_lock)
                {
                    foreach (var clientData in m_MonitoredItems.Values)
                    {
                        foreach (var itemData in clientData.Values)
                        {
                            IEnumerable<BaseEventType> events = itemData.DequeueWaitingEvents();
                            if (events != null)
                            {
                                pending.AddLast(new KeyValuePair<MonitoredItem, IEnumerable<BaseEventType>>(itemData, events));
                            }
                        }
                    }

                    _recalculateHasNotifications();
                }

                return pending;
            }

            /// <summary>
            /// Linear scan over all items, since the table is keyed by node and attribute, not by
            /// id.
            /// </summary>
            public MonitoredItem GetItem(uint itemId)
            {
                foreach (var clientData in m_MonitoredItems.Values)
                {
                    foreach (var item in clientData.Values)
                    {
                        if (item.ItemId == itemId)
                        {
                            return item;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Direct two-level lookup; returns null when either the node or the attribute is not
            /// monitored.
            /// </summary>
            public MonitoredItem GetItem(NodeId nodeId, AttributeIds attribute)
            {
                ConcurrentDictionary<AttributeIds, MonitoredItem> itemTable;
                if (m_MonitoredItems.TryGetValue(nodeId, out itemTable))
                {
                    MonitoredItem item;
                    if (itemTable.TryGetValue(attribute, out item)) {
                        return item;
                    }
                }

                return null;
            }

            /// <summary>
            /// Returns true only when the attribute entry was actually removed.
            /// </summary>
            public bool RemoveItem(MonitoredItem item)
            {
                if (item == null)
                {
                    return false;
                }

                ConcurrentDictionary<AttributeIds, MonitoredItem> itemsForNode;
                if (m_MonitoredItems.TryGetValue(item.NodeId, out itemsForNode))
                {
                    MonitoredItem unused;
                    bool result = itemsForNode.TryRemove(item.Attribute, out unused);

                    // remove empty node entries to free space in Subscription
                    if (itemsForNode.IsEmpty)
                    {
                        m_MonitoredItems.TryRemove(item.NodeId, out itemsForNode);
                    }

                    return result;
                }
                else
                    return false;
            }

            public bool AddEvent (BaseEventType ev) {
                bool result = false;

                // check that the node itself is an event source / notifier,
                // has the attribute EventNotifier and that at least one subscription exists.
                lock (m_notification_lock) {
                var item = GetItem (ev.SourceNode, AttributeIds.EventNotifier);
                if (item != null && item.AddEvent (ev)) {
                    result = true;
                    m_hasNotifications = true;
                }

                // check wether this is the tree root node and forward to that one as well if present
                if (ev.SourceNode.Numeric != (uint)NodeIds.Server) {
                    item = GetItem (new NodeId (NodeIds.Server), AttributeIds.EventNotifier);
                    if (item != null && item.AddEvent (ev)) {
                        result = true;
                        m_hasNotifications = true;
                    }
                }
                }

                return result;
            }

            /// <summary>
            /// Runs under the notification lock. Each value whose node and attribute this
            /// subscription monitors is queued when it passes the item's trigger. Returns true when
            /// anything was queued.
            /// </summary>
            public bool AddNotifications (IEnumerable<DataValueEx> values)
            {
                bool result = false;

                lock (m_notification_lock) {
                    foreach (DataValueEx v in values) {
                        MonitoredItem item = GetItem (v.NodeId, v.Attribute);
                        if (item != null) {
                            bool queueNotification = false;

                            switch (item.Trigger) {
                            // Status only: a change of value alone is not queued.
                            case DataChangeTrigger.Status:
                                if (item.LastSample == null
                                    || item.LastSample.StatusCode != v.StatusCode) {
                                    queueNotification = true;
                                }
                                break;

                            case DataChangeTrigger.StatusValue:
                                if (item.LastSample == null
                                    || item.LastSample.StatusCode != v.StatusCode
                                    || item.LastSample.Value != v.Value) {
                                    queueNotification = true;
                                }
                                break;

                            // Also queues when only the source timestamp changed.
                            case DataChangeTrigger.StatusValueTimestamp:
                                if (item.LastSample == null
                                    || item.LastSample.SourceTimestamp != v.SourceTimestamp
                                    || item.LastSample.StatusCode != v.StatusCode
                                    || item.LastSample.Value != v.Value) {
                                    queueNotification = true;
                                }
                                break;
                            }

                            if (queueNotification) {
                                // Copies the value, both timestamps and the status; the node and
                                // attribute stay behind on the DataValueEx.
                                DataValue dv = new DataValue (v.Value, v.ServerTimestamp, v.SourceTimestamp, v.StatusCode);
                                // A value refused by a full queue without DiscardOldest leaves
                                // LastSample unchanged, so the same change is offered again with
                                // the next sample.
                                if (item.AddNotification (dv)) {
                                    item.LastSample = dv;
                                    result = true;
                                    m_hasNotifications = true;
                                }
                            }
                        }
                   }
                }

                return result;
            }
        }
    }
}
