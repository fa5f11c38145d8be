/*
 * Callback signature receiving a node id together with its node data.
 */
using Opc.Types;
namespace Opc
{
  public delegate void NodeCRUDHandler(NodeId nodeId, INode data);
}
