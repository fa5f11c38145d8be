/*
 * Keeps the nodes of one namespace in an in-memory dictionary keyed by NodeId, and serves create,
 * retrieve, update, delete, method-call and value read/write requests against it. Dictionary
 * lookups and changes happen under the lock in m_lockObject. Dispose nulls the dictionary, and the
 * other operations treat that as the out-of-service signal. Value reads and writes first pair each
 * request with its node under the lock, then run node handlers or copy plain values after
 * releasing it. Nodes given without an id receive numeric ids from a counter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Opc;
using Opc.Types;
using System.Diagnostics;

namespace Opc
{
    public class DataStoreMemory : DataStoreBase
    {
		/// <summary>
		/// Holds each stored node by its id; set to null by Dispose, after which the store's
		/// operations throw or report BadOutOfService.
		/// </summary>
		protected Dictionary<NodeId, INode> m_cachedNodes = new Dictionary<NodeId, Opc.Types.INode>();
		/// <summary>
		/// Last numeric id handed out; it starts at 0, so the first generated id is 1.
		/// </summary>
		protected int m_NodeNummericCount = 0;

		public DataStoreMemory(string name, ushort namespaceIndex) : base(name, namespaceIndex)
        {
        }

		#region DataStoreBase
		public override void Initialize()
		{
		}


        public override uint GetNewNummericId() 
		{
			// Interlocked.Increment keeps ids unique across concurrent callers without taking the
			// lock; two racing callers get 1 and 2, never both 1.
			return (uint) Interlocked.Increment(ref m_NodeNummericCount);
		}

		public override void CreateNodes(ICollection<INode> nodes)
		{
			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{
				if (m_cachedNodes == null) throw new OpcException("Connection disposed", StatusCodes.BadOutOfService);
				foreach (INode node in nodes)
				{
					// A node with no id or a null id gets a fresh numeric id in this store's
					// namespace, written back onto the node object itself.
					if (node.NodeId == null || node.NodeId.IsNull)
					{
						node.NodeId = new NodeId(GetNewNummericId(), m_namespace);
					}

					// A duplicate is skipped with a warning, so the node already stored stays and
					// the new one is dropped.
					if (m_cachedNodes.ContainsKey(node.NodeId))
					{
						Trace.TraceWarning("Node with id " + node.NodeId.ToString() + " already exists in memory storage. Skipping new add");
					}
					else
					{
						m_cachedNodes.Add(node.NodeId, node);
					}
				}
			}
		}

		public override ICollection<INode> RetrieveNodes(ICollection<NodeId> nodeIds)
		{
			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{
				if (m_cachedNodes == null) throw new OpcException("Connection disposed", StatusCodes.BadOutOfService);
				LinkedList<INode> res = new LinkedList<INode>();
				foreach (NodeId c in nodeIds)
				{
					INode node;
					// A missing id leaves node null, and that null is still added, so the result
					// has one entry per requested id in the same order.
					m_cachedNodes.TryGetValue(c, out node);
					res.AddLast(node);
				}
				return res;
			}
		}


		public override void UpdateNodes(ICollection<INode> nodes)
		{
			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{
				if (m_cachedNodes == null) throw new OpcException("Connection disposed", StatusCodes.BadOutOfService);
				foreach (INode node in nodes)
				{
					// The indexer adds the node if its id is new and replaces the stored node
					// otherwise.
					m_cachedNodes[node.NodeId] = node;
				}
			}
		}


		public override void DeleteNodes(ICollection<NodeId> nodeIds, bool deletereferences)
		{
			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{
				if (m_cachedNodes == null) throw new OpcException("Connection disposed", StatusCodes.BadOutOfService);
				foreach (NodeId node in nodeIds)
				{
					// Removing an id that is not stored does nothing.
					m_cachedNodes.Remove(node);
				}
			}
		}


		public override ICollection<NodeId> GetHistorizedNodes()
		{
			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{
				if (m_cachedNodes == null) throw new OpcException("Connection disposed", StatusCodes.BadOutOfService);

				LinkedList<NodeId> res = new LinkedList<NodeId>();
				foreach (INode node in m_cachedNodes.Values)
				{
					// Only variable nodes whose Historizing flag is set are reported.
					if (node is VariableNode && ((VariableNode)node).Historizing)
					{
						res.AddLast(node.NodeId);
					}
				}
				return res;
			}
		}

		public override Opc.Types.Variant[] Call(NodeId objectNodeIdentifier, NodeId methodNodeIdentifier, Opc.Types.Variant[] arguments)
		{
			if (m_cachedNodes == null) throw new OpcException("Connection disposed", StatusCodes.BadOutOfService);

			// A missing node, a node that is not a MethodNodeExecuteable, or one without a handler
			// gives null; otherwise the handler's result is returned.
			INode node = RetrieveNode(methodNodeIdentifier);
			if (node == null) return null;
			if (node is MethodNodeExecuteable && ((MethodNodeExecuteable)node).Method != null)
			{
				return ((MethodNodeExecuteable)node).Method(arguments);
			}
			return null;
		}

		public override void OverrideAttribute(INode node, Opc.Types.AttributeIds att)
		{
		}

		public override void ReadNodeValues(ICollection<DataValueEx> values, int maxageInMilliseconds)
        {
			// Request and node pairs are collected under the lock, so the handlers below run after
			// it is released.
			LinkedList<KeyValuePair<DataValueEx, INode>> op = new LinkedList<KeyValuePair<DataValueEx, INode>>();
			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{
				// Null or empty input returns with no changes; when the store is disposed,
				// verify_dispose marks every value BadOutOfService first.
				if (values == null || values.Count == 0) return;
				else if (!verify_dispose(values)) return;
				foreach (DataValueEx val in values)
				{
					INode n;

					if(m_cachedNodes.TryGetValue(val.NodeId,out n))
					{
						op.AddLast(new KeyValuePair<DataValueEx, INode>(val,n));
					}
					else
					{
						// Unknown ids are answered here and left out of the second pass.
						val.StatusCode = Opc.Types.StatusCodes.BadNodeIdUnknown;
					}
				}
			}

			// One dictionary is shared by all GetMethod calls of this read, so handlers can pass
			// state to one another within a single batch.
			Dictionary<string, object> handler_storage = new Dictionary<string, object>();
			foreach(KeyValuePair<DataValueEx, INode> kp in op)
			{
				// These defaults are set first: Good and the current time. A handler's returned
				// value overwrites them.
				kp.Key.StatusCode = StatusCodes.Good;
				kp.Key.SourceTimestamp = DateTime.UtcNow;
				if (kp.Value is VariableNodeExecuteable && ((VariableNodeExecuteable)kp.Value).GetMethod != null)
                {
					try
					{
						DataValue res = ((VariableNodeExecuteable)kp.Value).GetMethod(handler_storage);
						if(res != null)
						{
							// If a handler left SourceTimestamp at default(DateTime), it gets the
							// current UTC time instead.
							if (res.SourceTimestamp == new DateTime(1, 1, 1))
							{
								res.SourceTimestamp = DateTime.UtcNow;
							}
							kp.Key.ServerPicoseconds = res.ServerPicoseconds;
							kp.Key.ServerTimestamp = res.ServerTimestamp;
							kp.Key.SourcePicoseconds = res.SourcePicoseconds;
							kp.Key.SourceTimestamp = res.SourceTimestamp;
							kp.Key.StatusCode = res.StatusCode;
							kp.Key.Value = res.Value;
						}
					}
					catch(OpcException ee)
                    {
						// An OpcException carries its own status, which becomes the value's
						// status; other exceptions give BadUnexpectedError and are logged with the
						// node's browse name.
						kp.Key.StatusCode = ee.Status;
                    }
					catch(Exception ex)
                    {
						kp.Key.StatusCode = Types.StatusCodes.BadUnexpectedError;
						OpcTcpServer.LogException("ReadNodeValue error at node (" + ((kp.Value != null && kp.Value.BrowseName != null) ? kp.Value.BrowseName.ToString(): "null") + ")", ex, EventLogEntryType.Error);
					}
				}
				else if (kp.Value is IValueNode)
				{
					// A node without a get handler but holding a value returns it as is, with the
					// Good status and timestamp set above.
					kp.Key.Value = ((IValueNode)kp.Value).Value;
				}
				else
				{
					// A node with neither a get handler nor a value is BadNotReadable.
					kp.Key.StatusCode = Types.StatusCodes.BadNotReadable;
				}
			}
        }

		/// <summary>
		/// When the store is disposed, marks every value BadOutOfService and returns false, so
		/// callers can stop without throwing.
		/// </summary>
		private bool verify_dispose(ICollection<DataValueEx> values)
		{
			if (m_cachedNodes == null)
			{
				foreach (DataValueEx val in values)
				{
					val.StatusCode = Opc.Types.StatusCodes.BadOutOfService;
				}
				return false;
			}
			return true;
		}


		public override void WriteNodeValues(ICollection<DataValueEx> values)
        {
			LinkedList<KeyValuePair<DataValueEx, INode>> op = new LinkedList<KeyValuePair<DataValueEx, INode>>();
			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{
				if (values == null || values.Count == 0) return;
				else if (!verify_dispose(values)) return;
				foreach (DataValueEx val in values)
				{
					INode n;
					if (m_cachedNodes.TryGetValue(val.NodeId, out n))
					{
						op.AddLast(new KeyValuePair<DataValueEx, INode>(val, n));
					}
					else
					{
						val.StatusCode = Opc.Types.StatusCodes.BadNodeIdUnknown;
					}
				}
			}
			// Shared by all SetMethod calls in this write batch.
			Dictionary< string,object> handler_storage = new Dictionary<string,object>();
			foreach (KeyValuePair<DataValueEx, INode> kp in op)
			{
				kp.Key.StatusCode = StatusCodes.Good;
				if ((kp.Value is VariableNodeExecuteable && ((VariableNodeExecuteable)kp.Value).SetMethod != null))
                {
					try
					{
						((VariableNodeExecuteable)kp.Value).SetMethod(kp.Key.Value, handler_storage);
					}
					catch (OpcException ee)
                    {
						// An OpcException from the handler sets its status; otherwise the status
						// stays Good.
						kp.Key.StatusCode = ee.Status;
                    }
				}
				else if (kp.Value is IValueNode)
				{
					((IValueNode)kp.Value).Value = kp.Key.Value;
				}
				else
				{
					// A node with neither a set handler nor a value is answered
					// BadAttributeIdInvalid.
					kp.Key.StatusCode = Types.StatusCodes.BadAttributeIdInvalid;
				}
				// Every paired value is stamped with the current time, whatever the outcome.
				kp.Key.SourceTimestamp = DateTime.UtcNow;
			}
			
		}

		/// <summary>
		/// When the datastore implements subscription based change notification, this method will be invoked when a subscriber subscribes to a specific node attribute.
		/// The value returned indicaties wether or not to create a notify when he is changed (false= is handled manually).
		/// </summary>
		public override bool CreateSubscribedValue(NodeId nodeId, Opc.Types.AttributeIds att, out bool is_manuel_handled)
		{
			is_manuel_handled = false;
			return true; // changes based
		}

		public override void DeleteSubscribedValue(NodeId nodeId)
		{ 
		}


		public override void Dispose()
		{
			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{
				// The other methods check for this null to detect disposal.
				m_cachedNodes = null;
				// cleanup datastore variables
				m_masterstore = null;
				m_name = null;
				m_namespace = 0;
				m_NodeNummericCount = 0;
			}
		}
		#endregion
	}
}
