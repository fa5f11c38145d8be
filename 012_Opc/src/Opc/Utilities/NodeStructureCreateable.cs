/*
 * Base for classes that build nodes in a data store and keep their ids in m_createdNodes, so that
 * the default deletion can remove those ids.
 */
using Opc.Types;
using System.Collections.Generic;

namespace Opc.Utilities
{
    public abstract class NodeStructureCreateable : INodeStructureCreateable
    {
        protected List<NodeId> m_createdNodes;

        public abstract void CreateNodeStructure(IDataStore datastore, NodeId parentNode);

        public virtual void DeleteNodeStructurer(IDataStore datastore)
        {
            if (m_createdNodes == null)
                return;

            // Only ids in the store's namespace are deleted, with their references; ids in other
            // namespaces stay in the list.
            datastore.DeleteNodes(m_createdNodes.FindAll(elements => { return elements.Namespace == datastore.Namespace; }), true);
            m_createdNodes.RemoveAll(elementToRemove => { return elementToRemove.Namespace == datastore.Namespace; });
        }
    }
}
