using Opc.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc
{
    /// <summary>
    /// A namespace-specific node store; all stores share one MasterDataStore for the full address
    /// space.
    /// </summary>
    public interface IDataStore : IDisposable
    {
      ushort Namespace { get; set; }

        /// <summary>
        /// local store name
        /// </summary>
      string Name { get; set; }

        /// <summary>
        /// link of the among datastores shared mastore
        /// </summary>
      MasterDataStore MasterDataStore { get; set; }

      bool CreateClientSession(NodeId sessionId);
      bool CloseClientSession(NodeId sessionId);

      /// <summary>
      /// called when subscribled for values to get the node
      /// </summary>
      /// <param name="id">id of the node</param>
      /// <returns>the default node</returns>
      INode RetrieveNode(NodeId id);

      /// <summary>
      /// called when subscribled for values to get the node
      /// </summary>
      /// <param name="id">id of the node</param>
      /// <returns> the nodes</returns>
      ICollection<INode> RetrieveNodes(ICollection<DataValueEx> ids);

      void Initialize();

      void CreateNodes(ICollection<INode> nodes);


      #region Node methods
      ICollection<INode> RetrieveNodes(ICollection<NodeId> nodeIds);
      void UpdateNodes(ICollection<INode> nodes);
      void DeleteNodes(ICollection<NodeId> nodeIds, bool deletereferences);
      /// <summary>
      /// Source of numeric ids that the node helpers combine with Namespace when no id is given.
      /// </summary>
      uint GetNewNummericId();
      ICollection<NodeId> GetHistorizedNodes();

      #endregion

      #region Read and Write Methods
      /// <summary>
      /// reads a attribute from a node
      /// </summary>
      /// <param name="values"></param>
      /// <param name="maxageInMilliseconds"></param>
      void ReadNodeValues(ICollection<DataValueEx> values, int maxageInMilliseconds);
      void WriteNodeValues(ICollection<DataValueEx> values);
      #endregion

      /// <summary>
      /// Invokes the method node on the object node; argument and result arrays are in
      /// method-argument order.
      /// </summary>
      Variant[] Call(NodeId objectNodeIdentifier, NodeId methodNodeIdentifier, Variant[] arguments);

      /// <summary>
      /// Creates a subscribed value for a given node
      /// </summary>
      /// <param name="nodeId"></param>
      /// <param name="att"></param>
      /// <param name="is_manuel_handled">indicates whether the sampling is done by a client or the server</param>
      /// <returns></returns>
      bool CreateSubscribedValue(NodeId nodeId, AttributeIds att, out bool is_manuel_handled);

      /// <summary>
      /// Removes a subscribted value
      /// </summary>
      /// <param name="nodeId"></param>
      void DeleteSubscribedValue(NodeId nodeId);

      /// <summary>
      /// enables a delegation of hand over a node to a datastore
      /// </summary>
      /// <param name="node"></param>
      /// <param name="att"></param>
      void OverrideAttribute(INode node, AttributeIds att);

    }

}
