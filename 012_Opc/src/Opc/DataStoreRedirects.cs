/*
 * Exposes nodes of another store under alias ids in this store's own namespace. m_links maps each
 * alias to its target id. Retrieve, update, read and write translate aliases to targets and
 * forward the work to m_masterstore, and reads and writes then copy the results back onto the
 * caller's values. Alias mappings change under the lock, while calls into the master store run
 * after it is released. Deleting an alias removes only the mapping.
 */
using System;
using System.Collections.Generic;
using Opc;
using Opc.Types;

namespace Opc
{
	public class DataStoreRedirects : DataStoreBase
	{
		/// <summary>
		/// Maps alias id to target id. Aliases are created only by this class, in this store's
		/// namespace.
		/// </summary>
		private Dictionary<NodeId, NodeId> m_links = new Dictionary<NodeId, NodeId>();
		/// <summary>
		/// Last alias number issued; the first alias is 1.
		/// </summary>
		private uint m_maxNummeric = 0;

		public DataStoreRedirects(string _namespace, ushort _namespaceIndex) : base(_namespace, _namespaceIndex)
		{
		}

		#region DataStoreBase
		public override void Initialize()
		{
		}


		public override uint GetNewNummericId()
		{
			return ++m_maxNummeric;
		}

		/// <summary>
		/// Returns aliases aligned with the input: res[i] points to nodeIds[i]. On a fresh store,
		/// two ids get aliases numbered 1 and 2.
		/// </summary>
		public NodeId[] RegisterNodes(NodeId[] nodeIds)
		{
			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{
				NodeId[] res = new Types.NodeId[nodeIds.Length];
				for (int i = 0; i < nodeIds.Length; i++)
				{
					NodeId n = new NodeId(GetNewNummericId(), m_namespace);
					m_links.Add(n, nodeIds[i]);
					res[i] = n;
				}
				return res;
			}

		}

		public override void CreateNodes(ICollection<INode> nodes)
		{
			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{
				LinkedList<INode> links = new LinkedList<INode>();
				foreach (INode node in nodes)
				{
					NodeId n = new NodeId(GetNewNummericId(), m_namespace);
					// Each node's current id becomes the target of a new alias.
					m_links.Add(n, node.NodeId);

					INode n2 = new Node();
					n2.NodeId = n;
					links.AddLast(n2);
				}
			}
		}

		public override ICollection<INode> RetrieveNodes(ICollection<NodeId> nodeIds)
		{
			LinkedList<NodeId> links = new LinkedList<NodeId>();
			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{
				foreach (NodeId n in nodeIds)
				{
					// The Dictionary indexer throws KeyNotFoundException for an id that is not a
					// registered alias.
					links.AddLast(m_links[n]);
				}
			}

			return m_masterstore.RetrieveNodes(links);
		}

		public override void OverrideAttribute(INode node, Opc.Types.AttributeIds att)
		{
		}

		public override void UpdateNodes(ICollection<INode> nodes)
		{

			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{
				foreach (INode node in nodes)
				{
					// Each node's id is rewritten in place from alias to target before forwarding,
					// so the caller's node objects keep the target ids afterwards.
					node.NodeId = m_links[node.NodeId];
				}
			}
			m_masterstore.UpdateNodes(nodes);
		}

		public override void DeleteNodes(ICollection<NodeId> nodeIds, bool deletereferences)
		{
			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{
				LinkedList<NodeId> res = new LinkedList<NodeId>();
				foreach (NodeId node in nodeIds)
				{
					if (m_links.ContainsKey(node))
					{
						// Only the mapping is dropped; the target node in the master store is not
						// touched.
						m_links.Remove(node);
					}
				}
			}
		}

		public override ICollection<NodeId> GetHistorizedNodes()
		{
			return null;
		}

		public override Opc.Types.Variant[] Call(NodeId objectNodeIdentifier, NodeId methodNodeIdentifier, Opc.Types.Variant[] arguments)
		{
			return null;
		}

		public override void ReadNodeValues(ICollection<DataValueEx> values, int maxageInMilliseconds)
		{

			// Holds proxy values keyed by alias id, each carrying the target id, so master-store
			// results can be matched back to the caller's entries.
			Dictionary<NodeId, Opc.DataValueEx> lookup = new Dictionary<NodeId, Opc.DataValueEx>();
			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{
				if (values == null || values.Count == 0)
				{
					return;
				}
				foreach (DataValueEx ds in values)
				{
					if (m_links.ContainsKey(ds.NodeId))
					{
						DataValueEx dex = new DataValueEx(m_links[ds.NodeId],ds.Attribute, ds.Value, Opc.Types.StatusCodes.Good, ds.SourceTimestamp);
						dex.ServerTimestamp = ds.ServerTimestamp;
						dex.StatusCode = ds.StatusCode;
						// Add throws on a repeated alias, so each alias may appear only once per
						// call.
						lookup.Add(ds.NodeId, dex);
					}
				}
			}
			m_masterstore.ReadNodeAttributes(lookup.Values, maxageInMilliseconds);
			foreach (DataValueEx ds in values)
			{
				// A value whose id is not an alias gets BadNodeIdInvalid and the current time.
				if (!lookup.ContainsKey(ds.NodeId))
				{
					ds.SourceTimestamp = DateTime.UtcNow;
					ds.StatusCode = Types.StatusCodes.BadNodeIdInvalid;
					continue;
				}
				DataValueEx ss = lookup[ds.NodeId];
				ds.ServerTimestamp = ss.ServerTimestamp;
				ds.SourceTimestamp = ss.SourceTimestamp;
				ds.StatusCode = ss.StatusCode;
				ds.Value = ss.Value;
			}
		}


		public override void WriteNodeValues(ICollection<DataValueEx> values)
		{
			Dictionary<NodeId, Opc.DataValueEx> lookup = new Dictionary<NodeId, DataValueEx>();
			using (TimedLock lck = TimedLock.Lock(m_lockObject))
			{

				if (values == null || values.Count == 0)
				{
					return;
				}
				foreach (DataValueEx ds in values)
				{
					if (m_links.ContainsKey(ds.NodeId))
					{
						DataValueEx dex = new DataValueEx(m_links[ds.NodeId], ds.Attribute, ds.Value, Opc.Types.StatusCodes.Good, ds.SourceTimestamp);
						dex.ServerTimestamp = ds.ServerTimestamp;
						lookup.Add(ds.NodeId, dex);
					}
				}
			}
			// The master store writes the proxies; their resulting status, timestamps and value
			// are then copied back to the caller's entries.
			m_masterstore.WriteNodeAttributes(lookup.Values);
			foreach (DataValueEx ds in values)
			{
				if (lookup.ContainsKey(ds.NodeId))
				{
					DataValueEx ss = lookup[ds.NodeId];
					ds.ServerTimestamp = ss.ServerTimestamp;
					ds.SourceTimestamp = ss.SourceTimestamp;
					ds.StatusCode = ss.StatusCode;
					ds.Value = ss.Value;
				}
				else
				{
					ds.SourceTimestamp = DateTime.UtcNow;
					ds.StatusCode = Types.StatusCodes.BadNodeIdInvalid;
				}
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
		}
		#endregion

	}
}
