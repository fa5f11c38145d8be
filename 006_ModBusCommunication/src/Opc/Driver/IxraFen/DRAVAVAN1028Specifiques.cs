/*
 * Publishes one device type's register nodes on the server and later removes them.
 * CreateNodeStructure builds nodes from the register list of the monitor's current CCW and
 * remembers their ids. DeleteNodeStructurer, which needs CreateNodeStructure to have run first,
 * deletes only the remembered ids that are in the given datastore's namespace.
 */
using System.Collections.Generic;
using Opc.Types;
using ModBusCommunication;
using Opc.Utilities;

namespace Opc.Driver.IxraFen
{
    /// <summary>
    /// Exposes the register nodes of a DRAVAVAN1028 device. It adds no methods or measurements of its
    /// own, so deleting it only has to undo what CreateNodeStructure added.
    /// </summary>
    public class DRAVAVAN1028Specifiques : IMonitorSpecifiqueNodes, INodeStructureCreateable
    {
        private IxraFenMonitor m_monitor;
        private NodeId m_rootId;
        private string m_createdAtCCW;

        public string CreatedAtCCW { get { return m_createdAtCCW; } }
        public string CreatedAtType { get { return "DRAVAVAN1028"; } }

        /// <summary>
        /// Re-reads the monitor on every access, so a missing CCW fails with BadNotConnected at the
        /// point of use instead of with a null dereference.
        /// </summary>
        private DRAVAVANModbusCCW m_modbus_ccw
        {
            get
            {
                if (m_monitor.ModbusCCW == null) throw new OpcException("No ccw", StatusCodes.BadNotConnected);
                return m_monitor.ModbusCCW;
            }
        }

        public DRAVAVAN1028Specifiques(IxraFenMonitor monitor)
        {
            m_monitor = monitor;
        }



        private List<NodeId> m_createdNodes = new List<NodeId>();
        public void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
        {
            m_rootId = parentNode;
            // Records which CCW the nodes were built from, so callers can tell later whether the
            // nodes still match the monitor.
            m_createdAtCCW = m_monitor.CCW;
            m_createdNodes.AddRange(m_monitor.CreateCCWNodes(m_modbus_ccw.Registers));
        }

        public void DeleteNodeStructurer(IDataStore datastore)
        {
            // Only ids in this datastore's namespace are deleted and forgotten; ids from other
            // namespaces stay in the list for a later call with their own datastore.
            datastore.DeleteNodes(m_createdNodes.FindAll(delegate(NodeId elements) { return elements.Namespace == datastore.Namespace; }), true);
            m_createdNodes.RemoveAll(delegate(NodeId elements) { return elements.Namespace == datastore.Namespace; });
        }
    }
}
