/*
 * Creates the OPC nodes for a monitor's CCW registers and deletes them again, and reports its type
 * name as "IxraFen". CreateNodeStructure records the parent node and CCW name, then keeps the ids
 * of the nodes the monitor creates. DeleteNodeStructurer removes them one namespace at a time.
 */
using System.Collections.Generic;
using Opc.Types;
using Opc.Utilities;


namespace Opc.Driver.IxraFen
{
    public class DRAVAVANGenericSpecifiques : IMonitorSpecifiqueNodes, INodeStructureCreateable
    {
        private IxraFenMonitor m_monitor;

		private ModBusCommunication.DRAVAVANModbusTransport m_modbus_transport
		{
			get
			{
				if (m_monitor.ModbusTransport == null) throw new OpcException("No connection", StatusCodes.BadNotConnected);

				return m_monitor.ModbusTransport;
			}
		}

		private ModBusCommunication.DRAVAVANModbusCCW m_modbus_ccw
		{
			get
			{
				// Throws OpcException with BadNotConnected when the monitor has no CCW, which
				// stops CreateNodeStructure before it adds any nodes.
				if (m_monitor.ModbusCCW == null) throw new OpcException("No ccw", StatusCodes.BadNotConnected);

				return m_monitor.ModbusCCW;
			}
		}

        private NodeId m_rootId;
		private string m_createdAtCCW;

        public string CreatedAtCCW { get { return m_createdAtCCW; } }
		public string CreatedAtType
		{
			get { return "IxraFen"; }
		}


        private List<NodeId> m_createdNodes = new List<NodeId>();


        public DRAVAVANGenericSpecifiques(IxraFenMonitor monitor)
        {
            m_monitor = monitor;

        }

        #region INodeStructureCreateable Members

        public void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
        {
            m_rootId = parentNode;

			m_createdAtCCW = m_monitor.CCW;

			m_createdNodes.AddRange(m_monitor.CreateCCWNodes(m_modbus_ccw.Registers));

        }

		public void DeleteNodeStructurer(IDataStore datastore)
		{
			
			// Only ids in this store's namespace are deleted. The RemoveAll below uses the same
			// test, so ids from other namespaces stay in the list for a later call with their own
			// store.
			datastore.DeleteNodes(m_createdNodes.FindAll(elements => elements.Namespace == datastore.Namespace), true);

			m_createdNodes.RemoveAll(elements => elements.Namespace == datastore.Namespace);

		}

        #endregion

    }
}
