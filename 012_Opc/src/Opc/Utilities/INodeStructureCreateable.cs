using System.Linq;
using Opc.Types;

namespace Opc.Utilities
{
    /// <summary>
    /// Interface to add nodes to a datastore
    /// </summary>
    public interface INodeStructureCreateable
    {
        /// <summary>
        /// Add nodes to the datastore.
        /// </summary>
        /// <param name="datastore"></param>
        /// <param name="parentNode"></param>
        void CreateNodeStructure(IDataStore datastore, NodeId parentNode);

        /// <summary>
        /// Delete nodes from the datastore
        /// </summary>
        /// <param name="datastore"></param>
        void DeleteNodeStructurer(IDataStore datastore);
    }
}
