/*
 * Creates the OPC nodes for a monitor's CCW registers and deletes them again, and reports its type
 * name as "DRAVAVAN1008". CreateNodeStructure asks the monitor to build nodes from the CCW's
 * registers and keeps their ids. DeleteNodeStructurer later deletes those ids one data store
 * namespace at a time.
 */
using System.Collections.Generic;
using Opc.Types;
using Opc.Utilities;


namespace Opc.Driver.IxraFen
{
    public class DRAVAVAN1008Specifiques : IMonitorSpecifiqueNodes, INodeStructureCreateable
    {
        private IxraFenMonitor m_monitor;

		/// <summary>
		/// Throws OpcException with BadNotConnected when the monitor has no CCW, so this never
		/// returns null.
		/// </summary>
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
			get { return "DRAVAVAN1008"; }
		}

        private List<NodeId> m_createdNodes = new List<NodeId>();


        public DRAVAVAN1008Specifiques(IxraFenMonitor monitor)
        {
            m_monitor = monitor;

        }

        #region INodeStructureCreateable Members

        public void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
        {
            m_rootId = parentNode;

			// The CCW name is stored before the CCW lookup, so if the CCW is missing the name is
			// still set but no nodes are added.
			m_createdAtCCW = m_monitor.CCW;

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
