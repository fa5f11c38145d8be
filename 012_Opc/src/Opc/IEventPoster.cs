/*
 * Contract for sending events, model-change and system messages, and batches of data-value
 * notifications out to clients.
 */
using Opc.Types;
using System.Collections.Generic;

namespace Opc
{
    public interface IEventPoster
    {
        void PostEventToClients(BaseEventType ev);
        void PostModelChangeEvent(string message, NodeId source, NodeId source_type_definition, ModelChangeStructureVerbMask action_type);
        void PostSystemEvent(string message);
        void PostNotificationsToClients(IEnumerable<DataValueEx> values);
    }
}
