/*
 * Creates the OPC nodes for a monitor's CCW registers and deletes them again, and reports its type
 * name as "DRAVAVAN1218". The monitor builds the nodes from the CCW's registers, and their ids are
 * kept here until DeleteNodeStructurer removes those in a given store's namespace. The transport
 * and CCW accessors both throw instead of returning null.
 */
using System.Collections.Generic;
using Opc.Types;
using Opc.Utilities;


namespace Opc.Driver.IxraFen
{
	public class DRAVAVAN1218Specifiques : IMonitorSpecifiqueNodes, INodeStructureCreateable
	{
		private IxraFenMonitor m_monitor;

		private ModBusCommunication.DRAVAVANModbusTransport m_modbus_transport
		{
			get
			{
				// Throws OpcException with BadNotConnected when the monitor has no transport
				// connection.
				if (m_monitor.ModbusTransport == null) throw new OpcException("No connection", StatusCodes.BadNotConnected);

				return m_monitor.ModbusTransport;
			}
		}

		private ModBusCommunication.DRAVAVANModbusCCW m_modbus_ccw
		{
			get
			{
				if (m_monitor.ModbusCCW == null) throw new OpcException("No ccw", StatusCodes.BadNotConnected);

				return m_monitor.ModbusCCW;
			}
		}

        private NodeId m_rootId;
		private string m_createdAtCCW;

		public string CreatedAtCCW { get { return m_createdAtCCW; } }

		public string CreatedAtType
		{
			get { return "DRAVAVAN1218"; }
		}

        private List<NodeId> m_createdNodes = new List<NodeId>();


        public DRAVAVAN1218Specifiques(IxraFenMonitor monitor)
        {
            m_monitor = monitor;

        }

        #region INodeStructureCreateable Members

        public void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
        {
            m_rootId = parentNode;

			m_createdAtCCW = m_monitor.CCW;

			// AddRange appends rather than replaces, so after a second call this list holds ids
			// from both calls.
			m_createdNodes.AddRange(m_monitor.CreateCCWNodes(m_modbus_ccw.Registers));

        }

		public void DeleteNodeStructurer(IDataStore datastore)
		{
			
			datastore.DeleteNodes(m_createdNodes.FindAll(elements => elements.Namespace == datastore.Namespace), true);

			m_createdNodes.RemoveAll(elements => elements.Namespace == datastore.Namespace);

		}

        #endregion
    }
}
