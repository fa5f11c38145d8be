using System;
using System.Collections.Generic;

using Opc.Types;

namespace Opc
{
    /// <summary>
    /// Base class for all DataStores.
    /// </summary>
    public abstract class DataStoreBase : IDataStore, IDisposable
    {
        #region Protected Members

        /// <summary>
        /// Shared lock object for subclasses to synchronize on. Nothing in this base class takes
        /// it.
        /// </summary>
        protected Object m_lockObject = new Object();

        /// <summary>
        /// The namespace index associated with the DataStore
        /// </summary>
        protected UInt16 m_namespace;

        /// <summary>
        /// The name of the DataStore
        /// </summary>
        protected String m_name;

        /// <summary>
        /// The master store
        /// </summary>
        protected MasterDataStore m_masterstore;
        #endregion
        #region Constructors

	    /// <summary>
        /// Constructor to set namespaceIndex and name
        /// </summary>
        public DataStoreBase(string name, UInt16 namespaceIndex)
        {
            m_namespace = namespaceIndex;
            m_name = name;
        }
        #endregion
        #region IDataStore Methods

        /// <summary>
        /// Create client session
        /// </summary>
        /// <param name="sessionId">The session id</param>
        public virtual bool CreateClientSession(NodeId sessionId)
        {
            // By default every session is accepted. Subclasses override this to reject or track
            // sessions.
            return true;
        }

        /// <summary>
        /// Close client session
        /// </summary>
        /// <param name="sessionId">The session id</param>
        public virtual bool CloseClientSession(NodeId sessionId)
        {
            // By default closing does no bookkeeping and reports success.
            return true;
        }

        /// <summary>
        /// Abstract Initialize DataStore
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Adds a nodes to the DataStore
        /// </summary>
        /// <param name="nodes">Collection of INode objects</param>
        public abstract void CreateNodes(ICollection<INode> nodes);

        /// <summary>
        /// Retrieves a collection of nodes from the DataStore
        /// </summary>
        /// <param name="nodeIds">Collection of NodeId's to retrieve</param>
        /// <returns>Collection of INode objects</returns>
        public abstract ICollection<INode> RetrieveNodes(ICollection<NodeId> nodeIds);

        /// <summary>
        /// Returns a node as specified by a single NodeId
        /// </summary>
        /// <param name="id">The NodeId to retrieve</param>
        /// <returns>An INode interface reference or null</returns>
        public INode RetrieveNode(NodeId id)
        {
            // The single-id lookup goes through the abstract bulk overload, so subclasses
            // implement only one retrieval path.
            IEnumerable<INode> collection = RetrieveNodes(new NodeId[] { id });
            // A null result and an empty result both map to null, so callers check for null.
            if (collection == null) return null;

            // Only the first node is returned. Any further nodes from the bulk call are ignored.
            foreach (INode node in collection)
            {
                return node;
            }

            return null;
        }

        /// <summary>
        /// Retrieves a collection of nodes from the DataStore
        /// </summary>
        /// <param name="ids">Collection of DataValueEx's to retrieve</param>
        /// <returns>Collection of INode objects</returns>
        public ICollection<INode> RetrieveNodes(ICollection<DataValueEx> ids)
        {
            // check the target identifier.
            if (ids == null)
            {
                // The cast selects the NodeId overload, because a bare null would match both
                // RetrieveNodes overloads and not compile. Handling of the null is then up to the
                // subclass.
                return RetrieveNodes((ICollection<NodeId>)null);
            }

            // create list of identifiers.
            LinkedList<NodeId> list = new LinkedList<NodeId>();

            // Input order is kept and duplicate ids are passed through unchanged. Results line up
            // with input positions only if the subclass preserves order.
            foreach (DataValueEx id in ids)
            {
                list.AddLast(id.NodeId);
            }

            return RetrieveNodes(list);
        }

        /// <summary>
        /// Updates nodes in the DataStore
        /// </summary>
        /// <param name="nodes">Collection of INode objects</param>
        public abstract void UpdateNodes(ICollection<INode> nodes);

        /// <summary>
        /// Deletes a collection of nodes in the DataStore
        /// </summary>
        /// <param name="nodeIds">Collection of NodeId's to delete</param>
        /// <param name="deletereferences">Delete references (usually set to true)</param>
        public abstract void DeleteNodes(ICollection<NodeId> nodeIds, bool deletereferences);

        /// <summary>
        /// Retrieves a unique numeric identifier
        /// </summary>
        /// <returns>Integer value</returns>
        public abstract UInt32 GetNewNummericId();

        /// <summary>
        /// Retreives a collection of NodeIds of all nodes that are historized
        /// </summary>
        /// <returns>Collection of NodeId objects</returns>
        public abstract ICollection<NodeId> GetHistorizedNodes();

        /// <summary>
        /// Overrides an attribute of a node. This method is usually used by the ManualNodes
        /// to set an attribute value for a node when it gets subscribed first time. 
        /// This method should not do actual write beacuse the value does not exist yet.
        /// </summary>
        /// <param name="node">The node to manipulate</param>
        /// <param name="att">The newly created attribute</param>
        public abstract void OverrideAttribute(INode node, AttributeIds att);

        /// <summary>
        /// Reads node values from the DataStore. If the requested value is older then the 
        /// supplied age the DataStore shall make a request to the data source to update the cached
        /// value first.
        /// </summary>
        /// <param name="values">Collection of DataValueEx objects</param>
        /// <param name="maxageInMilliseconds">Max age</param>
        public abstract void ReadNodeValues(ICollection<DataValueEx> values, int maxageInMilliseconds);

        /// <summary>
        /// Writes node values to the DataStore. 
        /// </summary>
        /// <param name="values">Collection of DataValueEx objects</param>
        public abstract void WriteNodeValues(ICollection<DataValueEx> values);

        /// <summary>
        /// Invokes a method
        /// </summary>
        /// <param name="objectNodeIdentifier">Node identifier of a method's parent object</param>
        /// <param name="methodNodeIdentifier">Node identifier of method to be invoked</param>
        /// <param name="arguments">Method arguments</param>
        /// <returns>Method results or null</returns>
        public abstract Variant[] Call(NodeId objectNodeIdentifier, NodeId methodNodeIdentifier, Variant[] arguments);

        /// <summary>
        /// Notification from MasterDataStore to UA ConnectionServer that the
        /// attribute of a specific variable is subscribed, so it should be
        /// read by the ISourceProvider and and stored in the background whenever 
        /// it is changed.
        /// </summary>
        /// <param name="nodeId">The NodeId of the variable</param>
        /// <param name="att">The attribute to fetch and store in background</param>
        /// <param name="is_manuel_handled">Indicats if the node value is handled manuel, i.e. requested updates does not need to be forwarded to 
        /// the data source</param>
        /// <returns>True if something changed, false otherwise</returns>
        public abstract bool CreateSubscribedValue(NodeId nodeId, AttributeIds att, out bool is_manuel_handled);

        /// <summary>
        /// Notification from MasterDataStore to UA ConnectionServer that the subscribed 
        /// attribute of the specific variable node should not be longer fetched in the background.
        /// </summary>
        /// <param name="nodeId">The NodeId of the variable</param>
        public abstract void DeleteSubscribedValue(NodeId nodeId);

        /// <summary>
        /// Releases all resources of the DataStore instance
        /// </summary>
        public abstract void Dispose();
    
        /// <summary>
        /// The namespace index associated with the DataStore
        /// </summary>
        public virtual UInt16 Namespace
        {
            // The setter is public, so the namespace index can change after construction.
            get { return m_namespace; }
			set { m_namespace = value; }
        }

        /// <summary>
        /// The name of the DataStore
        /// </summary>
        public virtual String Name
        {
            get { return m_name; }
			set { m_name = value; }
        }

        /// <summary>
        /// The master store
        /// </summary>
        public virtual MasterDataStore MasterDataStore
        {
            get { return m_masterstore; }

            set { m_masterstore = value; }
        }

        #endregion
    }
}
