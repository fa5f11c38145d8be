/*
 * Routes address-space operations to data stores kept per namespace index, choosing the store by
 * the namespace of each NodeId, and keeps a reference-type hierarchy used to filter references by
 * type. The constructor registers three built-in stores and then builds the hierarchy from the
 * reference-type nodes they return; Initialize must run afterwards to initialize every store and
 * collect historized nodes. Batch calls split their input by namespace and hand each group to its
 * store. Attribute reads and writes handle every attribute except Value on node objects here,
 * while Value goes to the owning store. Browsing, path translation and parent lookup walk node
 * references through the hierarchy, and session and subscription calls are forwarded to the
 * stores.
 */
using System;
using System.Collections.Generic;
using Opc.Types;
using System.Diagnostics;

namespace Opc
{
    /// <summary>
    /// Datastore for all nodes
    /// </summary>
    public class MasterDataStore : IDisposable
    {
        /// <summary>
        /// Set only at the end of Initialize. Until then AddDataStore only registers a store;
        /// afterwards it also initializes the store and merges its historized nodes, so a store
        /// added late is not left uninitialized.
        /// </summary>
        private bool m_isInitialized;

        /// <summary>
		/// Context for the events.
		/// </summary>
        private IEventPoster m_event_manager;

        /// <summary>
        /// Exposes the event poster given to the constructor; the setter replaces it for anyone who
        /// reads this property afterwards.
        /// </summary>
        public IEventPoster Events
        {
            get { return m_event_manager; }
            set { m_event_manager = value; }
        }

        public DataStoreRedirects Redirects
        {
            // Reads whichever store sits under namespace key 2 and casts it, so the redirect store
            // must stay registered there: a missing key throws KeyNotFoundException and a store of
            // another type throws InvalidCastException.
            get { return (DataStoreRedirects)m_datastores[0x02]; }
        }
        
        /// <summary>
		/// A table of all datastores
		/// </summary>
        private Dictionary<ushort, IDataStore> m_datastores = new Dictionary<ushort, IDataStore>();
        /// <summary>
        /// Returns the live dictionary, not a copy, so entries added or removed through it bypass
        /// AddDataStore's initialization and historized-node bookkeeping.
        /// </summary>
        public Dictionary<ushort, IDataStore> Datastores
        {
            get { return m_datastores; }
        }

        /// <summary>
        /// A table of all open sessions
        /// </summary>
        private HashSet<NodeId> m_activeSessions = new HashSet<NodeId>();
        /// <summary>
        /// Returns the live set; CreateClientSession and CloseClientSession lock on this same
        /// object while changing it.
        /// </summary>
        public HashSet<NodeId> ActiveSessions
        {
            get { return m_activeSessions; }
        }

        /// <summary>
        /// All nodes which are historized by the datastores
        /// </summary>
        private HashSet<NodeId> m_historizedNodes = new HashSet<NodeId>();

        /// <summary>
        /// It knows which references are subtypes and supertypes of the base types
        /// </summary>
        protected class ReferenceHierarchi
        {
            /// <summary>
            /// Reference type this entry describes, matching the key under which
            /// BuildReferenceHierachi stores it. Supertype holds a single direct parent taken from
            /// an inverse HasSubtype reference.
            /// </summary>
            public ReferenceTypeIds Type;
            public ReferenceTypeIds Supertype;
            /// <summary>
            /// Direct subtypes only, taken from forward HasSubtype references; deeper descendants
            /// are reached by IsRelatedTo recursing through their own entries.
            /// </summary>
            public List<ReferenceTypeIds> Subtypes = new List<ReferenceTypeIds>();

            # region details

            /// <summary>
            /// Is the referenceType 'r' subtype or supertype (useful for filtering addresspace)
            /// </summary>
            public bool IsRelatedTo(ReferenceTypeIds r, BrowseDirection direction, Dictionary<ReferenceTypeIds, ReferenceHierarchi> referenceHierarchi)
            {
                // Forward asks whether r is Type or any descendant of it, recursing depth-first
                // into each subtype's entry, which must exist as a key in referenceHierarchi.
                // Inverse looks only one level up, matching Type or its direct Supertype. Both
                // accepts either answer. Example: if A lists B as a subtype and B lists C, then
                // Forward from A matches A, B and C, while Inverse from B matches only B and A.
                switch (direction)
                {
                    case BrowseDirection.Forward:
                        if (r == Type)
                        {
                            return true;
                        }

                        foreach (ReferenceTypeIds subtype in Subtypes)
                        {
                            if (referenceHierarchi[subtype].IsRelatedTo(r, direction, referenceHierarchi))
                            {
                                return true;
                            }
                        }

                        return false;
                    case BrowseDirection.Inverse:
                        return r == Type || r == Supertype;
                    case BrowseDirection.Both:
                        return IsRelatedTo(r, BrowseDirection.Inverse, referenceHierarchi) || IsRelatedTo(r, BrowseDirection.Forward, referenceHierarchi);
                }

                // Reached only for a direction value outside the three handled cases.
                return false;
            }

            #endregion
        }

        /// <summary>
        /// Representation of the reference hierarchi
        /// </summary>
        Dictionary<ReferenceTypeIds, ReferenceHierarchi> m_ReferenceHierarchi = new Dictionary<ReferenceTypeIds, ReferenceHierarchi>();

        /// <summary>
        /// Initialized the datastore
        /// </summary>
        public MasterDataStore(IEventPoster event_manager, string sqlite_db_path)
        {
            m_event_manager = event_manager;
            // The stores are added before BuildReferenceHierachi runs because that step fetches
            // reference-type nodes through RetrieveNode, which finds a store by namespace.
            // Initialize is not called here, so m_isInitialized stays false and AddDataStore does
            // not initialize these stores yet.
            this.AddDataStore(new DataStoreSqlite("http://opcfoundation.org/UA/", 0, sqlite_db_path));
            this.AddDataStore(new DataStoreMemory("http://nodeserver.example/memory", 1));
            // The Redirects property reads key 2, so this store has to end up registered under
            // that namespace.
            this.AddDataStore(new DataStoreRedirects("http://nodeserver.example/redirects", 2));
            // Reference types whose nodes cannot be retrieved at this point still get entries,
            // only without a supertype or subtypes.
            this.BuildReferenceHierachi();
        }

        /// <summary>
        /// Only checks that a store is registered under ns; it says nothing about whether
        /// Initialize has run.
        /// </summary>
        public Boolean ContainsNamespace(ushort ns)
        {
            return m_datastores.ContainsKey(ns);
        }

        public int MaxBuiltinNamespace
        {
            get
            {
                // Highest namespace index taken by the built-in stores. GetNamespaces subtracts it
                // when numbering placeholder entries, so the first gap after the built-ins gets
                // suffix 1.
                return 2;
            }
        }

        /// <summary>
        /// Gets the namespaces in a formate which can be accepted by opc
        /// </summary>
        public string[] GetNamespaces()
        {
            List<string> list = new List<string>();
            List<IDataStore> m_list = new List<IDataStore>(this.m_datastores.Values);
            // Stores are sorted by namespace index so that each name's position in the returned
            // array equals its namespace index.
            m_list.Sort(delegate(IDataStore x, IDataStore y) { return x.Namespace.CompareTo(y.Namespace); });
            ushort namespaceIndex = 0;
            foreach (IDataStore ds in m_list)
            {
                // Fills gaps with placeholder names. Example: stores at 0, 1, 2 and 5. After store
                // 2, namespaceIndex is 2. For store 5 the loop adds placeholders for 3 and 4 with
                // suffixes 1 and 2 (3-2 and 4-2), and the store's name then lands at position 5.
                while (namespaceIndex + 1 < ds.Namespace)
                {
                    namespaceIndex++;
                    list.Add("http://nodeserver.example/unused" + (namespaceIndex - MaxBuiltinNamespace));
                }

                list.Add(ds.Name);
                // Tracks the last filled index. Dictionary keys are unique, so two stores never
                // claim the same position.
                namespaceIndex = ds.Namespace;
            }

            return list.ToArray();
        }

        /// <summary>
        /// Adds a new datastore
        /// </summary>
        /// <param name="datastore"></param>
        public void AddDataStore(IDataStore datastore)
        {
            
            // The back-reference is set before registration. Dictionary.Add throws
            // ArgumentException when the namespace is already taken, and the store already
            // registered there stays in place.
            datastore.MasterDataStore = this;
            m_datastores.Add(datastore.Namespace, datastore);
            // Late registration: once Initialize has run, the new store is initialized and its
            // historized nodes are merged at once, because Initialize will not be called again for
            // it. A null list from GetHistorizedNodes counts as no nodes.
            if (m_isInitialized)
            {
                datastore.Initialize();
                IEnumerable<NodeId> nodes = datastore.GetHistorizedNodes();
                if (nodes != null)
                {
                    this.m_historizedNodes.UnionWith(nodes);
                }
            }
        }

        /// <summary>
        /// Removes a datastore
        /// </summary>
        public void RemoveDataStore(IDataStore ds)
        {
            // Removes only the dictionary entry for the store's namespace key; the store is not
            // disposed here, so its cleanup stays with the caller.
            this.m_datastores.Remove(ds.Namespace);
        }

        public void Initialize()
        {
            // Two passes: every store is initialized before any GetHistorizedNodes call, so no
            // store is queried while another one is still uninitialized.
            foreach (IDataStore ds in this.m_datastores.Values)
            {
                ds.Initialize();
            }

            foreach (IDataStore ds in this.m_datastores.Values)
            {
                IEnumerable<NodeId> nodes = ds.GetHistorizedNodes();
                if (nodes != null)
                {
                    m_historizedNodes.UnionWith(nodes);
                }
            }

            // Set only after both passes finish. If a store throws, the flag stays false and
            // AddDataStore keeps deferring initialization.
            m_isInitialized = true;
        }

        #region Path traversal helper functions

        /// <summary>
        /// Get a related Node to a given node via e.g. HasProperty or other references
        /// </summary>
        public INode GetRelatedNode(INode node, string relatedNodeBrowseName, ReferenceTypeIds referenceType, BrowseDirection relation)
        {
            // The key must exist in m_ReferenceHierarchi or the indexer throws. A reference
            // matches when its type is referenceType or any descendant of it. The first matching
            // target whose browse name equals relatedNodeBrowseName, ignoring case under the
            // invariant culture, is returned. Targets in unregistered namespaces come back null
            // from RetrieveNode and are skipped.
            ReferenceHierarchi baseReferenceType = m_ReferenceHierarchi[referenceType];            
            foreach (ReferenceNode reference in node.References)
            {
                if (baseReferenceType.IsRelatedTo((ReferenceTypeIds)reference.ReferenceTypeId.Numeric, BrowseDirection.Forward, m_ReferenceHierarchi))
                {
                    INode relatedNode = RetrieveNode((NodeId)reference.TargetId);
                    if (relatedNode != null && String.Equals(relatedNode.BrowseName.Name, relatedNodeBrowseName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return relatedNode;
                    }
                }
            }
            // Null when no reference of a fitting type leads to a node with that name.
            return null;
        }

        /// <summary>
        /// Translates a relative path in the address space to a NodeId between source node and a related node
        /// </summary>
        public NodeId TranslatePath(NodeId rootId, String path)
        {
            // Example: "/a/b/" trims to "a/b" and splits into two segments, each resolved from the
            // node found for the one before. A path made only of slashes trims to empty and splits
            // into one empty segment, which matches only a child whose browse name is empty.
            path = path.Trim(new char[] { '/' }); // deleting '/' at the beginning and at the end
            string[] splittedPath = path.Split(new char[] { '/' });
            // Null when the root is not found, including a root in an unregistered namespace.
            INode currentNode = RetrieveNode(rootId);
            if (currentNode == null)
            {
                return null;
            }

            foreach (String currentNodeBrowsename in splittedPath)
            {
                // Each segment follows hierarchical references or their subtypes, such as
                // Organizes, HasComponent and HasProperty. The walk stops with null at the first
                // segment that cannot be resolved.
                currentNode = GetRelatedNode(currentNode, currentNodeBrowsename, ReferenceTypeIds.HierarchicalReferences, BrowseDirection.Forward);
                if (currentNode == null)
                {
                    return null;
                }
            }
            // Returns the id stored on the last resolved node.
            return currentNode.NodeId;
        }

        #endregion

        /// <summary>
        /// Initializes the ReferenceHierarchi
        /// </summary>
        private void BuildReferenceHierachi()
        {
            // Cleared first so a rebuild starts empty; otherwise the Add calls below would throw
            // on existing keys.
            m_ReferenceHierarchi.Clear();
            // Every enum value gets an entry even when its node cannot be found, so lookups by
            // enum value here and in the callers do not fail for lack of a key.
            foreach (ReferenceTypeIds type in Enum.GetValues(typeof(ReferenceTypeIds)))
            {
                INode node = RetrieveNode(new NodeId(type));
                ReferenceHierarchi hierarchi = new ReferenceHierarchi();
                hierarchi.Type = type;
                if (node != null)
                {
                    foreach (ReferenceNode referenceNode in node.References)
                    {
                        // Only HasSubtype references shape the hierarchy: an inverse one points to
                        // the supertype, a forward one to a subtype. If a node has several inverse
                        // HasSubtype references, the last one seen is kept.
                        if (referenceNode.ReferenceTypeId == new NodeId(ReferenceTypeIds.HasSubtype))
                        {
                            if (referenceNode.IsInverse)
                            {
                                hierarchi.Supertype = (ReferenceTypeIds)((NodeId)referenceNode.TargetId).Numeric;
                            }
                            else
                            {
                                hierarchi.Subtypes.Add((ReferenceTypeIds)(uint)((NodeId)referenceNode.TargetId).Numeric);
                            }
                        }
                    }
                }

                m_ReferenceHierarchi.Add(type, hierarchi);
            }

            // This entry sits under key 0, outside the enum loop, so BrowseNode can look up
            // referencetype 0 before its own check that lets 0 pass every reference.
            m_ReferenceHierarchi.Add(0, new ReferenceHierarchi()); // everythign is related!!
        }

        #region Namespace Handling

        /// <summary>
        /// Groups all the given node identifiers by their namespace and at same time checks if the namespace is known
        /// </summary>
        private Dictionary<ushort, LinkedList<NodeId>> GroupNodeIds(ICollection<NodeId> nodeIds)
        {
            // Capacity is the store count, the most distinct groups possible. Example: ids in
            // namespaces 1, 0, 1 give two groups, 1 holding the first and third ids in input order
            // and 0 holding the second.
            Dictionary<ushort, LinkedList<NodeId>> result = new Dictionary<ushort, LinkedList<NodeId>>(m_datastores.Count);
            foreach (NodeId nodeId in nodeIds)
            {
                // Throws OpcException on the first id whose namespace has no store, so a batch
                // with any unknown namespace is not grouped at all and callers pass nothing to the
                // stores.
                if (!m_datastores.ContainsKey(nodeId.Namespace))
                {
                    throw new OpcException("Namespace " + nodeId.Namespace + " is not a valid", StatusCodes.BadNodeIdExists);
                }
                if (!result.ContainsKey(nodeId.Namespace))
                {
                    result.Add(nodeId.Namespace, new LinkedList<NodeId>());
                }
                result[nodeId.Namespace].AddLast(nodeId);
            }
            return result;
        }

        /// <summary>
        /// Groups all the given nodes by their namespace and at same time checks if the namespace is known
        /// </summary>
        private Dictionary<ushort, ICollection<INode>> GroupNodes(ICollection<INode> nodes)
        {
            Dictionary<ushort, ICollection<INode>> result = null;
            // A single node skips list building: the foreach only takes the one element of an
            // ICollection and returns it as a one-element array under its namespace. The
            // registered-namespace check is made only in the multi-node branch.
            if (nodes.Count == 1)
            {
                foreach (INode node in nodes)
                {
                    result = new Dictionary<ushort, ICollection<INode>>(1);
                    result.Add(node.NodeId.Namespace, new INode[] { node });
                    return result;
                }
            }
            else
            {
                // Zero nodes also land here and produce an empty dictionary, so callers then do
                // nothing.
                result = new Dictionary<ushort, ICollection<INode>>(m_datastores.Count);
                foreach (INode node in nodes)
                {
                    if (!m_datastores.ContainsKey(node.NodeId.Namespace))
                    {
                        throw new OpcException("Namespace " + node.NodeId.Namespace + " is not a valid", StatusCodes.BadNodeIdExists);
                    }

                    ICollection<INode> nodelist;
                    // TryGetValue finds or creates the group with one lookup; nodes keep their
                    // input order within each group.
                    if (!result.TryGetValue(node.NodeId.Namespace, out nodelist))
                    {
                        nodelist = new LinkedList<INode>();
                        result.Add(node.NodeId.Namespace, nodelist);
                    }

                    nodelist.Add(node);
                }
            }
            return result;
        }

        /// <summary>
        /// Groups all the given node values by their namespace and at same time checks if the namespace is known
        /// </summary>
        private Dictionary<ushort, LinkedList<DataValueEx>> GroupNodeValues(ICollection<DataValueEx> values)
        {
            // Same grouping and namespace check as GroupNodeIds, applied to the NodeId carried by
            // each value.
            Dictionary<ushort, LinkedList<DataValueEx>> result = new Dictionary<ushort, LinkedList<DataValueEx>>(m_datastores.Count);
            foreach (DataValueEx value in values)
            {
                if (!m_datastores.ContainsKey(value.NodeId.Namespace))
                {
                    throw new OpcException("Namespace " + value.NodeId.Namespace + " is not a valid", StatusCodes.BadNodeIdExists);
                }
                if (!result.ContainsKey(value.NodeId.Namespace))
                {
                    result.Add(value.NodeId.Namespace, new LinkedList<DataValueEx>());
                }
                result[value.NodeId.Namespace].AddLast(value);
            }
            return result;
        }

        #endregion

        #region Nodespace configuration

        /// <summary>
        /// Adds a new node to the address space.
        /// </summary>
        public void CreateNode(INode node)
        {
            CreateNodes(new INode[] { node });
        }

        /// <summary>
        /// Adds a set of new nodes to the address space.
        /// </summary>
        public void CreateNodes(ICollection<INode> nodes)
        {
            // Groups are handed to their stores one after another. An exception from one store
            // stops the loop, and groups already handed over stay created.
            Dictionary<ushort, ICollection<INode>> namespaceGroups = GroupNodes(nodes);

            foreach (KeyValuePair<ushort, ICollection<INode>> pair in namespaceGroups)
            {
                m_datastores[pair.Key].CreateNodes(pair.Value);
            }
        }

        /// <summary>
        /// Gets the parent node for the specified node id.
        /// </summary>
        public INode RetrieveParentNode(NodeId id)
        {
            INode node = RetrieveNode(id);
            // Null for a missing node or for one with no references.
            if (node == null || node.References == null || node.References.Count == 0)
            {
                return null;
            }

            // Looks for the first inverse reference whose type is Aggregates or one of its
            // descendants in the hierarchy and returns that reference's target. Hierarchical
            // references whose type is not under Aggregates are not followed.
            ReferenceHierarchi baseReferenceType = m_ReferenceHierarchi[ReferenceTypeIds.Aggregates];

            foreach (ReferenceNode reference in node.References)
            {
                if ((reference.IsInverse) && (baseReferenceType.IsRelatedTo((ReferenceTypeIds)reference.ReferenceTypeId.Numeric, BrowseDirection.Forward, m_ReferenceHierarchi)))
                { 
                    return RetrieveNode(reference.TargetId);
                }
            }
            return null;
        }

        /// <summary>
        /// Retrieves the node
        /// </summary>
        /// <param name="id">The identifier of the node to retrieve.</param>
        public INode RetrieveNode(NodeId id)
        {
            IDataStore datastore;
            // An unregistered namespace only logs a warning and returns null, unlike the batch
            // paths, which throw OpcException through the grouping helpers.
            if (!m_datastores.TryGetValue(id.Namespace, out datastore))
            {
                Trace.TraceWarning("Namespace " + id.Namespace + " is not a valid");
                return null;
            }

            // Asks the store for a one-element batch and returns its first item, or null for a
            // null or empty result.
            ICollection<INode> result = datastore.RetrieveNodes(new NodeId[] { id });
            if (result == null || result.Count == 0)
            {
                return null;
            }

            foreach (INode item in result)
            {
                return item;
            }

            return null;
        }

        /// <summary>
        /// Retrieves multiple nodes
        /// </summary>
        public ICollection<INode> RetrieveNodes(ICollection<NodeId> nodeIds)
        {
            LinkedList<INode> result = new LinkedList<INode>();

           // Throws OpcException for any unregistered namespace before any store is queried.
           Dictionary<ushort, LinkedList<NodeId>> namespaceGroups = GroupNodeIds(nodeIds);
            foreach (KeyValuePair<ushort, LinkedList<NodeId>> pair in namespaceGroups)
            {
                ICollection<INode> nodes = m_datastores[pair.Key].RetrieveNodes(pair.Value);
                if (nodes != null)
                {
                    // With one namespace group, the store's own collection is returned directly.
                    // With several groups, results are appended group by group, so the output
                    // follows the namespace grouping rather than input order. A store returning
                    // null adds nothing, and an empty input yields the empty result list.
                    if (namespaceGroups.Count == 1)
                    {
                        return nodes;
                    }

                    foreach (INode node in nodes)
                    {
                        result.AddLast(node);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Updates the address space node.
        /// <param name="nodes">The list of nodes to update.</param>
        /// </summary>
        public void UpdateNodes(ICollection<INode> nodes)
        {
            // Same routing as CreateNodes: grouped by namespace, one UpdateNodes call per store,
            // stopping at the first store that throws.
            Dictionary<ushort, ICollection<INode>> namespaceGroups = GroupNodes(nodes);
            
            foreach (KeyValuePair<ushort, ICollection<INode>> pair in namespaceGroups)
            {
                m_datastores[pair.Key].UpdateNodes(pair.Value);
            }
        }

        /// <summary>
        /// Deletes a group of nodes from the address space.
        /// </summary>
        public void DeleteNodes(ICollection<NodeId> nodeIds, bool deletereferences)
        {
            // deletereferences is passed unchanged to each store, which decides what it covers.
            Dictionary<ushort, LinkedList<NodeId>> namespaceGroups = GroupNodeIds(nodeIds);

            foreach (KeyValuePair<ushort, LinkedList<NodeId>> pair in namespaceGroups)
            {
                m_datastores[pair.Key].DeleteNodes(pair.Value, deletereferences);
            }
        }

        /// <summary>
        /// Deletes a node
        /// </summary>
        public void DeleteNode(NodeId nodeId, bool deletereferences)
        {
            // Bypasses grouping, so an unregistered namespace makes the dictionary indexer throw
            // KeyNotFoundException rather than OpcException.
            m_datastores[nodeId.Namespace].DeleteNodes(new NodeId[] { nodeId }, deletereferences);
        }

        //writes an attribute directly without checking for attribute rights
        internal void WriteNodeAttribute_no_validation<TYPE>(NodeId id, TYPE value, AttributeIds att)
        {
            Variant varValue = null;
            // A Variant argument goes through Convert.ChangeType instead of being wrapped, so it
            // is not nested inside another Variant; values of other types are wrapped.
            if (typeof(TYPE) == typeof(Variant))
            {
                varValue = (Variant)Convert.ChangeType(value, typeof(Variant));
            }
            else
            {
                varValue = new Variant(value);
            }

            // DateTime.MinValue is the timestamp handed in. For non-Value attributes,
            // WriteNodeAttributes replaces it with the current time. The resulting status is not
            // inspected here, unlike in WriteNodeAttribute.
            DataValueEx[] purevalues = new DataValueEx[] { 
            new DataValueEx(id, att, varValue, StatusCodes.Good, DateTime.MinValue)};
            WriteNodeAttributes(purevalues);
        }

        /// <summary>
        /// Writes a node attribute
        /// </summary>
        public void WriteNodeAttribute<TYPE>(NodeId nodeId, AttributeIds attribute, TYPE value)
        {
            // The status starts as Good. WriteNodeAttributes overwrites it for non-Value
            // attributes, while for Value the store's WriteNodeValues decides whether it changes.
            DataValueEx purevalue = new DataValueEx(nodeId, attribute, new Variant(value), StatusCodes.Good, DateTime.UtcNow);
            WriteNodeAttributes(new DataValueEx[] { purevalue });
            // Any result other than Good becomes a plain Exception naming the node id.
            if (purevalue.StatusCode != StatusCodes.Good)
            {
                throw new Exception("Couldn't write value: " + nodeId);
            }
        }

        /// <summary>
        /// Writes the node attributes
        /// </summary>
        public void WriteNodeAttributes(ICollection<DataValueEx> values)
        {
            // A null collection is ignored; an empty one passes through and does nothing.
            if (values == null)
            {
                return;
            }

            // Partitions the batch. Every attribute except Value is applied here to the node
            // object and saved later with UpdateNodes, while Value writes are grouped by namespace
            // for the owning store. The HashSet makes several attributes of one node fetch that
            // node only once.
            HashSet<NodeId> purenodeids = new HashSet<NodeId>();
            LinkedList<DataValueEx> purevalues = new LinkedList<DataValueEx>();
            Dictionary<ushort, ICollection<DataValueEx>> subscribedvalues = new Dictionary<ushort, ICollection<DataValueEx>>();

            //sort values based on nodeId
            foreach (DataValueEx value in values)
            {
                //values defined by datastore itself
                if (value.Attribute != AttributeIds.Value)
                {
                    purenodeids.Add(value.NodeId);
                    // Preset to BadNodeIdExists so the entry keeps a failure status if no node is
                    // retrieved and the block below is skipped.
                    value.StatusCode = StatusCodes.BadNodeIdExists;
                    purevalues.AddLast(value);
                }
                //nontrivial case which must be written in respective datastore
                else
                {
                    if (!subscribedvalues.ContainsKey(value.NodeId.Namespace))
                    {
                        subscribedvalues.Add(value.NodeId.Namespace, new LinkedList<DataValueEx>());
                    }
                    subscribedvalues[value.NodeId.Namespace].Add(value);
                }
            }

            // One retrieval covers all nodes. It throws OpcException if any id sits in an
            // unregistered namespace, before anything is written.
            ICollection<INode> nodes = this.RetrieveNodes(purenodeids);
            if (nodes != null && nodes.Count > 0)
            {
                // Indexes the retrieved nodes by id. Each pure value then looks up its node here,
                // so every requested node has to be among those returned.
                Dictionary<NodeId, INode> nodedic = new Dictionary<NodeId, INode>();
                foreach (INode node in nodes)
                {
                    nodedic.Add(node.NodeId, node);
                }

                foreach (DataValueEx value in purevalues)
                {
                    INode node = nodedic[value.NodeId];
                    // Status and timestamp are reset before the switch. Cases that reject the
                    // attribute for this node class replace the status with
                    // BadNodeAttributesInvalid.
                    value.StatusCode = StatusCodes.Good;
                    value.SourceTimestamp = DateTime.UtcNow;

                    switch (value.Attribute)
                    {
                        case 0:
                            value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            break;
                        case AttributeIds.NodeId:
                            // Changes the id on the node object itself; UpdateNodes later receives
                            // the node carrying the new id.
                            node.NodeId = (NodeId)value.Value;
                            break;
                        case AttributeIds.NodeClass:
                            // The Variant is cast through Enum to reach the NodeClass enum.
                            node.NodeClass = (NodeClass)(Enum)value.Value;
                            break;
                        case AttributeIds.BrowseName:
                            // BrowseName accepts either a QualifiedName or a string, which is cast
                            // to QualifiedName; DisplayName and Description below do the same with
                            // LocalizedText.
                            if (value.Value.VariantType == BuiltInType.QualifiedName)
                            {
                                node.BrowseName = (QualifiedName)value.Value;
                            }
                            else
                            {
                                node.BrowseName = (QualifiedName)(string)value.Value;
                            }
                            break;
                        case AttributeIds.DisplayName:
                            if (value.Value.VariantType == BuiltInType.LocalizedText)
                            {
                                node.DisplayName = (LocalizedText)value.Value;
                            }
                            else
                            {
                                node.DisplayName = (LocalizedText)(string)value.Value;
                            }
                            break;
                        case AttributeIds.Description:
                            if (value.Value.VariantType == BuiltInType.LocalizedText)
                            {
                                node.Description = (LocalizedText)value.Value;
                            }
                            else
                            {
                                node.Description = (LocalizedText)(string)value.Value;
                            }
                            break;
                        case AttributeIds.WriteMask:
                            node.WriteMask = (uint)value.Value;
                            break;
                        case AttributeIds.UserWriteMask:
                            node.UserWriteMask = (uint)value.Value;
                            break;
                        case AttributeIds.IsAbstract:
                            // IsAbstract exists only on the four type node classes; any other node
                            // class is rejected.
                            if (node is VariableTypeNode)
                            {
                                ((VariableTypeNode)node).IsAbstract = (bool)value.Value;
                            }
                            else if (node is ObjectTypeNode)
                            {
                                ((ObjectTypeNode)node).IsAbstract = (bool)value.Value;
                            }
                            else if (node is ReferenceTypeNode)
                            {
                                ((ReferenceTypeNode)node).IsAbstract = (bool)value.Value;
                            }
                            else if (node is DataTypeNode)
                            {
                                ((DataTypeNode)node).IsAbstract = (bool)value.Value;
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            }
                            break;
                        case AttributeIds.Symmetric:
                            if (node is ReferenceTypeNode)
                            {
                                ((ReferenceTypeNode)node).Symmetric = (bool)value.Value;
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            }
                            break;
                        case AttributeIds.InverseName:
                            if (node is ReferenceTypeNode)
                            {
                                ((ReferenceTypeNode)node).InverseName = (LocalizedText)value.Value;
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            }
                            break;
                        case AttributeIds.ContainsNoLoops:
                            if (node is ViewNode)
                            {
                                ((ViewNode)node).ContainsNoLoops = (bool)value.Value;
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            }
                            break;
                        case AttributeIds.EventNotifier:
                            // EventNotifier is accepted only on views and objects.
                            if (node is ViewNode)
                            {
                                ((ViewNode)node).EventNotifier = (byte)value.Value;
                            }
                            else if (node is ObjectNode)
                            {
                                ((ObjectNode)node).EventNotifier = (byte)value.Value;
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            }
                            break;
                        case AttributeIds.DataType:
                            if (node is VariableNode)
                            {
                                ((VariableNode)node).DataType = (NodeId)value.Value;
                            }
                            else if (node is VariableTypeNode)
                            {
                                ((VariableTypeNode)node).DataType = (NodeId)value.Value;
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            }
                            break;
                        case AttributeIds.ValueRank:
                            // ValueRank here, and AccessLevel, UserAccessLevel and
                            // MinimumSamplingInterval below, go through Convert.ChangeType to
                            // reach int, byte or double, while the other attributes use direct
                            // casts on the Variant.
                            if (node is VariableNode)
                            {
                                ((VariableNode)node).ValueRank = (int)Convert.ChangeType(value.Value, typeof(int));
                            }
                            else if (node is VariableTypeNode)
                            {
                                ((VariableTypeNode)node).ValueRank = (int)Convert.ChangeType(value.Value, typeof(int));
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            }
                            break;
                        case AttributeIds.ArrayDimensions:
                            if (node is VariableNode)
                            {
                                ((VariableNode)node).ArrayDimensions = (uint[])value.Value;
                            }
                            else if (node is VariableTypeNode)
                            {
                                ((VariableTypeNode)node).ArrayDimensions = (uint[])value.Value;
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            }
                            break;
                        case AttributeIds.AccessLevel:
                            if (node is VariableNode)
                            {
                                ((VariableNode)node).AccessLevel = (byte)Convert.ChangeType(value.Value, typeof(byte));
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            }
                            break;
                        case AttributeIds.UserAccessLevel:
                            if (node is VariableNode)
                            {
                                ((VariableNode)node).UserAccessLevel = (byte)Convert.ChangeType(value.Value, typeof(byte));
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            }
                            break;
                        case AttributeIds.MinimumSamplingInterval:
                            if (node is VariableNode)
                            {
                                ((VariableNode)node).MinimumSamplingInterval = (double)Convert.ChangeType(value.Value, typeof(double));
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            }
                            break;
                        case AttributeIds.Historizing:
                            if (node is VariableNode)
                            {
                                ((VariableNode)node).Historizing = (bool)value.Value;
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            }
                            break;
                        case AttributeIds.Executable:
                            if (node is MethodNode)
                            {
                                ((MethodNode)node).Executable = (bool)value.Value;
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            }
                            break;
                        case AttributeIds.UserExecutable:
                            if (node is MethodNode)
                            {
                                ((MethodNode)node).UserExecutable = (bool)value.Value;
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadNodeAttributesInvalid;
                            }
                            break;
                    }
                }
            }

            // All retrieved nodes are saved together, including those whose attributes were all
            // rejected. If saving throws, every non-Value entry is marked BadUnexpectedError and
            // the method returns before any Value write reaches a store.
            try
            {
                if (nodes != null && nodes.Count > 0)
                {
                    UpdateNodes(nodes);
                }
            }
            catch (Exception)
            {
                foreach (DataValueEx value in purevalues)
                {
                    value.StatusCode = StatusCodes.BadUnexpectedError;
                }
                return;
            }

            // Value writes go to the owning stores last. A namespace without a store is skipped,
            // and its entries keep whatever status they already had.
            if (subscribedvalues.Count > 0)
            {
                foreach (KeyValuePair<ushort, ICollection<DataValueEx>> pair in subscribedvalues)
                {
                    IDataStore ds;
                    if (m_datastores.TryGetValue(pair.Key, out ds))
                    {
                        ds.WriteNodeValues(pair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a node attribute
        /// </summary>
        public TYPE ReadNodeAttribute<TYPE>(NodeId id, AttributeIds att)
        {
            // A single request carrying a null value; maxAge 0 is passed on for a Value read.
            DataValueEx[] purevalues = new DataValueEx[] { 
            new DataValueEx(id, att, null, StatusCodes.Good, DateTime.MinValue)};

            ReadNodeAttributes(purevalues, 0);
            // The status is not checked. A failed read leaves Value null and yields default(TYPE),
            // for example 0 for int or null for a reference type. Otherwise the Variant is
            // converted with Convert.ChangeType.
            if (purevalues[0].Value == null || purevalues[0].Value.IsNull)
            {
                return default(TYPE);
            }
            return (TYPE)Convert.ChangeType(purevalues[0].Value, typeof(TYPE));
        }

        /// <summary>
        /// Reads the node attributes
        /// </summary>
        public void ReadNodeAttributes(ICollection<DataValueEx> values, int maxAgeInMilliseconds)
        {
            // Null or empty input returns at once.
            if (values == null || values.Count == 0)
            {
                return;
            }            

            // Same partition as WriteNodeAttributes. Non-Value attributes are answered from node
            // objects here, each preset to BadNodeIdExists. Value reads are grouped by namespace
            // and sent to the stores together with maxAgeInMilliseconds.
            HashSet<NodeId> purenodeids = new HashSet<NodeId>();
            LinkedList<DataValueEx> purevalues = new LinkedList<DataValueEx>();
            Dictionary<ushort, ICollection<DataValueEx>> subscribedvalues = new Dictionary<ushort, ICollection<DataValueEx>>();

            //sort values based on nodeId
            foreach (DataValueEx value in values)
            {
                //values defined by datastore itself
                if (value.Attribute != AttributeIds.Value)
                {
                    purenodeids.Add(value.NodeId);
                    value.StatusCode = StatusCodes.BadNodeIdExists;
                    purevalues.AddLast(value);
                }
                //nontrivial case which must be read in respective datastore
                else
                {
                    if (!subscribedvalues.ContainsKey(value.NodeId.Namespace))
                    {
                        subscribedvalues.Add(value.NodeId.Namespace, new LinkedList<DataValueEx>());
                    }
                    subscribedvalues[value.NodeId.Namespace].Add(value);
                }
            }

            // RetrieveNodes throws OpcException for an unregistered namespace. If no node at all
            // is found, the block is skipped and every non-Value entry keeps BadNodeIdExists with
            // no timestamp set.
            ICollection<INode> nodes = this.RetrieveNodes(purenodeids);
            if (nodes != null && nodes.Count > 0)
            {
                Dictionary<NodeId, INode> nodedic = new Dictionary<NodeId, INode>();
                foreach (INode node in nodes)
                {
                    // Null entries returned by a store are skipped when building the lookup.
                    if (node != null)
                    {
                        nodedic.Add(node.NodeId, node);
                    }
                }

                foreach (DataValueEx value in purevalues)
                {
                    value.SourceTimestamp = DateTime.Now;
                    INode node;
                    // A node missing from the result gets BadNodeIdExists and a trace warning, and
                    // the batch continues.
                    if (!nodedic.TryGetValue(value.NodeId, out node))
                    {
                        value.StatusCode = StatusCodes.BadNodeIdExists;
                        Trace.TraceWarning("Reading non existing node: " + value.NodeId);
                    }
                    else
                    {
                        value.StatusCode = StatusCodes.Good;
                        

                        IDataStore ds;
                         // OverrideAttribute runs before the switch reads the node, so whatever
                         // the store changes on the node object is what this read returns.
                         if (m_datastores.TryGetValue(value.NodeId.Namespace, out ds))
                        {
                            ds.OverrideAttribute(node, value.Attribute);
                        }

                        // Each case ends with continue, moving on to the next value in the outer
                        // loop. Cases that do not apply to the node class set
                        // BadAttributeIdInvalid, the read-side counterpart of the write path's
                        // BadNodeAttributesInvalid.
                        switch (value.Attribute)
                        {
                            case 0:
                                value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                continue;
                            case AttributeIds.NodeId:
                                value.Value = new Variant(node.NodeId);
                                continue;
                            case AttributeIds.NodeClass:
                                value.Value = new Variant(node.NodeClass);
                                continue;
                            case AttributeIds.BrowseName:
                                value.Value = new Variant(node.BrowseName);
                                continue;
                            case AttributeIds.DisplayName:
                                value.Value = new Variant(node.DisplayName);
                                continue;
                            case AttributeIds.Description:
                                value.Value = new Variant(node.Description);
                                continue;
                            case AttributeIds.WriteMask:
                                value.Value = new Variant(node.WriteMask);
                                continue;
                            case AttributeIds.UserWriteMask:
                                value.Value = new Variant(node.UserWriteMask);
                                continue;
                            case AttributeIds.IsAbstract:
                                if (node is VariableTypeNode)
                                {
                                    value.Value = new Variant(((VariableTypeNode)node).IsAbstract);
                                }
                                else if (node is ObjectTypeNode)
                                {
                                    value.Value = new Variant(((ObjectTypeNode)node).IsAbstract);
                                }
                                else if (node is ReferenceTypeNode)
                                {
                                    value.Value = new Variant(((ReferenceTypeNode)node).IsAbstract);
                                }
                                else if (node is DataTypeNode)
                                {
                                    value.Value = new Variant(((DataTypeNode)node).IsAbstract);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.Symmetric:
                                if (node is ReferenceTypeNode)
                                {
                                    value.Value = new Variant(((ReferenceTypeNode)node).Symmetric);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.InverseName:
                                if (node is ReferenceTypeNode)
                                {
                                    value.Value = new Variant(((ReferenceTypeNode)node).InverseName);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.ContainsNoLoops:
                                if (node is ViewNode)
                                {
                                    value.Value = new Variant(((ViewNode)node).ContainsNoLoops);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.EventNotifier:
                                if (node is ViewNode)
                                {
                                    value.Value = new Variant(((ViewNode)node).EventNotifier);
                                }
                                else if (node is ObjectNode)
                                {
                                    value.Value = new Variant(((ObjectNode)node).EventNotifier);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.DataType:
                                if (node is VariableNode)
                                {
                                    value.Value = new Variant(((VariableNode)node).DataType);
                                }
                                else if (node is VariableTypeNode)
                                {
                                    value.Value = new Variant(((VariableTypeNode)node).DataType);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.ValueRank:
                                if (node is VariableNode)
                                {
                                    value.Value = new Variant(((VariableNode)node).ValueRank);
                                }
                                else if (node is VariableTypeNode)
                                {
                                    value.Value = new Variant(((VariableTypeNode)node).ValueRank);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.ArrayDimensions:
                                if (node is VariableNode)
                                {
                                    value.Value = new Variant(((VariableNode)node).ArrayDimensions);
                                }
                                else if (node is VariableTypeNode)
                                {
                                    value.Value = new Variant(((VariableTypeNode)node).ArrayDimensions);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.AccessLevel:
                                if (node is VariableNode)
                                {
                                    value.Value = new Variant(((VariableNode)node).AccessLevel);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.UserAccessLevel:
                                if (node is VariableNode)
                                {
                                    value.Value = new Variant(((VariableNode)node).UserAccessLevel);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.MinimumSamplingInterval:
                                if (node is VariableNode)
                                {
                                    value.Value = new Variant(((VariableNode)node).MinimumSamplingInterval);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.Historizing:
                                if (node is VariableNode)
                                {
                                    value.Value = new Variant(((VariableNode)node).Historizing);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.Executable:
                                if (node is MethodNode)
                                {
                                    value.Value = new Variant(((MethodNode)node).Executable);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.UserExecutable:
                                if (node is MethodNode)
                                {
                                    value.Value = new Variant(((MethodNode)node).UserExecutable);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.DataTypeDefinition:
                                if (node is DataTypeNode)
                                {
                                    // A DataTypeNode without a definition is reported as
                                    // BadAttributeIdInvalid rather than a null value; the inner
                                    // continue skips the assignment below.
                                    if (((DataTypeNode)node).DataTypeDefinition == null)
                                    {
                                        value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                        continue;
                                    }
                                    value.Value = new Variant(((DataTypeNode)node).DataTypeDefinition);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                            case AttributeIds.RolePermissions:
                                // Missing role permissions are returned as an empty
                                // RolePermissionType array instead of null, and
                                // UserRolePermissions below does the same.
                                if (node.RolePermissions == null)
                                {
                                    value.Value = new Variant(new RolePermissionType[0]);
                                }
                                else
                                {
                                    value.Value = new Variant(node.RolePermissions);
                                }
                                continue;
                            case AttributeIds.UserRolePermissions:
                                if (node.UserRolePermissions == null)
                                {
                                    value.Value = new Variant(new RolePermissionType[0]);
                                }
                                else
                                {
                                    value.Value = new Variant(node.UserRolePermissions);
                                }
                                continue;
                            case AttributeIds.AccessRestrictions:
                                // AccessRestrictions is wrapped as stored, with no substitute for
                                // null.
                                value.Value = new Variant(node.AccessRestrictions);
                                continue;
                            case AttributeIds.AccessLevelEx:
                                if (node is VariableNode)
                                {
                                    value.Value = new Variant(((VariableNode)node).AccessLevelEx);
                                }
                                else
                                {
                                    value.StatusCode = StatusCodes.BadAttributeIdInvalid;
                                }
                                continue;
                        }
                    }
                }
            }

            // Value reads run after all non-Value attributes, with one ReadNodeValues call per
            // namespace that has a store. Groups for unknown namespaces are left untouched.
            if (subscribedvalues.Count > 0)
            {
                foreach (KeyValuePair<ushort, ICollection<DataValueEx>> pair in subscribedvalues)
                {
                    if (m_datastores.ContainsKey(pair.Key))
                    {
                        m_datastores[pair.Key].ReadNodeValues(pair.Value, maxAgeInMilliseconds);
                    }
                }
            }
        }

        public Variant[] Call(NodeId objectNodeIdentifier, NodeId methodNodeIdentifier, params Variant[] arguments)
        {
            // Routing uses only the method id's namespace; the object id is passed through to that
            // store whatever its own namespace is.
            if (!m_datastores.ContainsKey(methodNodeIdentifier.Namespace))
            {
                throw new OpcException("Given namespace does not exist", StatusCodes.BadNodeIdInvalid);
            }

            return m_datastores[methodNodeIdentifier.Namespace].Call(objectNodeIdentifier, methodNodeIdentifier, arguments);
        }

        public List<ReferenceDescription> BrowseNode(NodeId identifier, ReferenceTypeIds referencetype, BrowseDirection relation)
        {
            List<ReferenceDescription> result = new List<ReferenceDescription>();
            // A missing node yields an empty list. The hierarchy lookup needs referencetype to be
            // an enum value or 0, the extra key that BuildReferenceHierachi adds.
            INode node = RetrieveNode(identifier);
            if (node != null)
            {
                ReferenceHierarchi baseReferenceType = m_ReferenceHierarchi[referencetype];

                foreach (ReferenceNode referenceNode in node.References)
                {
                    // Type filter: 0 passes every reference; otherwise the reference type must be
                    // referencetype or a descendant of it. The direction filter then compares
                    // relation with IsInverse, and Both accepts either direction.
                    if (referencetype == 0 || baseReferenceType.IsRelatedTo((ReferenceTypeIds)referenceNode.ReferenceTypeId.Numeric, BrowseDirection.Forward, m_ReferenceHierarchi))
                    {
                        if (relation == BrowseDirection.Both
                            || (referenceNode.IsInverse && relation == BrowseDirection.Inverse)
                            || (!referenceNode.IsInverse && relation == BrowseDirection.Forward))
                        {
                            ReferenceDescription desciption = new ReferenceDescription();
                            // References whose target cannot be retrieved are left out of the
                            // result.
                            INode target = RetrieveNode((NodeId)referenceNode.TargetId);

                            if (target != null)
                            {
                                desciption.BrowseName = target.BrowseName;
                                desciption.DisplayName = target.DisplayName;
                                desciption.IsForward = !referenceNode.IsInverse;
                                desciption.NodeClass = target.NodeClass;
                                desciption.NodeId = new ExpandedNodeId(target.NodeId);
                                desciption.ReferenceTypeId = referenceNode.ReferenceTypeId;
                                if (target.References != null)
                                {
                                    // TypeDefinition comes from the target's first
                                    // HasTypeDefinition reference; without one it stays unset.
                                    foreach (ReferenceNode reference in target.References)
                                    {
                                        if (reference.ReferenceTypeId == new NodeId(ReferenceTypeIds.HasTypeDefinition))
                                        {
                                            desciption.TypeDefinition = reference.TargetId;
                                            break;
                                        }
                                    }
                                }
                                result.Add(desciption);

                            }
                        }
                    }
                }
            }
            return result;
        }

        public static void AddReference(INode sourceNode, NodeId targetNodeIdentifier, ReferenceTypeIds referenceType, bool isForward)
        {
            // Builds the reference on the source node only; no matching reference is added on the
            // target.
            ReferenceNode reference = new ReferenceNode();
            reference.IsInverse = !isForward;
            reference.ReferenceTypeId = new NodeId(referenceType);
            reference.TargetId = new ExpandedNodeId(targetNodeIdentifier);

            if (sourceNode.References != null)
            { //check noChange necessary
                // Duplicate check: an existing reference with the same direction, type and target,
                // with targets compared as NodeId, makes the call return without change, so
                // repeated calls have no further effect.
                foreach (ReferenceNode currentRef in sourceNode.References)
                {
                    if (reference.IsInverse == currentRef.IsInverse && reference.ReferenceTypeId == currentRef.ReferenceTypeId && (NodeId)reference.TargetId == (NodeId)currentRef.TargetId)
                    {
                        return; //no change
                    }
                }
            }
            // A null list is created on the first add.
            if (sourceNode.References == null)
            {
                sourceNode.References = new List<ReferenceNode>();
            }
            sourceNode.References.Add(reference);
        }

        public void AddReference(NodeId sourceNodeIdentifier, NodeId targetNodeIdentifier, ReferenceTypeIds referenceType, bool isForward)
        {
            // Fetches the source, adds the reference in memory through the static overload, then
            // saves it through UpdateNodes; the target node is not touched.
            INode sourceNode = RetrieveNode(sourceNodeIdentifier);
            AddReference(sourceNode, targetNodeIdentifier, referenceType, isForward);
            UpdateNodes(new INode[] { sourceNode });
        }


        public void RemoveReference(NodeId sourceNodeIdentifier, NodeId targetNodeIdentifier, ReferenceTypeIds referenceType, bool isForward, bool bidirectional)
        {
            INode sourceNode = RetrieveNode(sourceNodeIdentifier);

            // Matches the type by numeric id, the target, and the direction: IsInverse differing
            // from isForward means the stored direction equals the requested one. Only the first
            // match is removed.
            foreach (ReferenceNode currReference in sourceNode.References)
            {
                if (currReference.ReferenceTypeId.Numeric == (int)referenceType
                    && (NodeId)currReference.TargetId == targetNodeIdentifier
                    && currReference.IsInverse != isForward)
                {
                    if (bidirectional)
                    {
                        // With bidirectional set, the target's reference back to the source is
                        // removed first, with the direction flipped and bidirectional false so the
                        // two calls do not bounce between the nodes. Example: removing a forward
                        // reference of type T from A to B also removes B's inverse T reference to
                        // A.
                        RemoveReference((NodeId)currReference.TargetId, sourceNodeIdentifier, referenceType, !isForward, false);
                    }
                    sourceNode.References.Remove(currReference);
                    UpdateNodes(new INode[] { sourceNode });
                    // Returning right after Remove keeps the foreach from continuing over the list
                    // it just changed, and limits each call to one reference.
                    return;
                }
            }
        }

        public void RemoveReference(NodeId sourceNodeIdentifier, NodeId targetNodeIdentifier, bool bidirectional)
        {
            INode sourceNode = RetrieveNode(sourceNodeIdentifier);

            // Matches the first reference to the target whatever its type or direction. With
            // bidirectional set, the target's first reference back to the source is removed too,
            // without further recursion.
            foreach (ReferenceNode currReference in sourceNode.References)
            {
                if ((NodeId)currReference.TargetId == targetNodeIdentifier)
                {
                    if (bidirectional)
                    {
                        RemoveReference((NodeId)currReference.TargetId, sourceNodeIdentifier, false);
                    }
                    sourceNode.References.Remove(currReference);
                    UpdateNodes(new INode[] { sourceNode });
                    return;
                }
            }
        }

        public bool CreateSubscribedItem(NodeId nodeId, AttributeIds attributeId, out bool is_manuel_handled)
        {
            // The out parameter is set to false first so it is defined on the early return for an
            // unregistered namespace.
            is_manuel_handled = false;
            IDataStore ds;
            if (!m_datastores.TryGetValue(nodeId.Namespace, out ds))
            {
                return false;
            }

            // The store decides, for any attribute, whether the item can be created and, through
            // is_manuel_handled, whether it handles the item itself.
            return ds.CreateSubscribedValue(nodeId, attributeId, out is_manuel_handled);
        }

        public void DeleteSubscribedItem(NodeId nodeId, AttributeIds attributeId)
        {
            if (attributeId != AttributeIds.Value)
            {
                return; // only values can be monitored
            }

            // Unknown namespaces are ignored; the store receives only the node id, since only
            // Value items get this far.
            IDataStore ds;
            if (!m_datastores.TryGetValue(nodeId.Namespace, out ds))
            {
                return;
            }

            ds.DeleteSubscribedValue(nodeId);
        }

        public void CreateClientSession(NodeId sessionId)
        {
            // The lock covers only the set change, and the stores are notified outside it. Each
            // store call is wrapped so that an exception is logged and the remaining stores are
            // still told about the session.
            lock (m_activeSessions)
                m_activeSessions.Add(sessionId);
            foreach (IDataStore ds in m_datastores.Values)
            {
                try
                {
                    ds.CreateClientSession(sessionId);
                }
                catch (Exception e)
                {
                    OpcTcpServer.LogException("Error in CreateClientSession", e, EventLogEntryType.Error);
                }
            }
        }

        public void CloseClientSession(NodeId sessionId)
        {
            // Mirrors CreateClientSession: the session leaves the set under the lock, then every
            // store is told, with failures logged per store.
            lock (m_activeSessions)
                m_activeSessions.Remove(sessionId);
            foreach (IDataStore ds in m_datastores.Values)
            {
                try
                {
                    ds.CloseClientSession(sessionId);
                }
                catch (Exception e)
                {
                    OpcTcpServer.LogException("Error in CloseClientSession", e, EventLogEntryType.Error);
                }
            }
        }


        #endregion

        public void Dispose()
        {
            // Disposes every registered store; the dictionary itself is left as it is.
            foreach (IDataStore ds in m_datastores.Values)
            {
                ds.Dispose();
            }
        }
    }
}
