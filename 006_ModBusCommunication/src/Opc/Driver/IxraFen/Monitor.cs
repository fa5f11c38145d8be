/*
 * Presents a monitor's identity and status, read over Modbus, as OPC property nodes under an
 * "Info" object, with two firmware sub-objects beneath it. CreateNodeStructure binds each property
 * node to a private getter. When a node is read, its getter checks the connection, queries the
 * transport and wraps either the result or a status code in a DataValue. The user_args dictionary
 * passed to the getters carries shared state: a decoded device ID cached under "MonitorID" and an
 * IOException stored under "CommError". Once "CommError" is set, later getters that share the
 * dictionary skip the device. FirmwareInfo caches its fetched record for one second.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DRAVAVAN.ServerSettings;
using ModBusCommunication;
using System.IO;
using Opc.Utilities;
using Opc.Types;
using System.Diagnostics;

namespace Opc.Driver.IxraFen
{
	/// <summary>
	/// Builds the "Info" subtree for one IxraFenMonitor and answers reads of its property nodes,
	/// delegating the two firmware sub-objects to the FirmwareInfo children it owns.
	/// </summary>
	public class MonitorInfo : INodeStructureCreateable
	{
		MonitorConfiguration m_config;
		/// <summary>
		/// Records every node this instance adds to a data store, including the Info object itself,
		/// so that DeleteNodeStructurer can remove them by namespace.
		/// </summary>
		List<NodeId> m_createdNodes = new List<NodeId>();
		FirmwareInfo m_mypFirmwareInfo;
		FirmwareInfo m_dspFirmwareInfo;
		IxraFenMonitor m_monitor;

		/// <summary>
		/// Looks up the monitor's transport on every access instead of holding it, so whatever
		/// transport the monitor has at read time is used. It throws OpcException with
		/// BadNotConnected when there is none. That exception is not an IOException, so the
		/// getters' catch blocks let it propagate.
		/// </summary>
		DRAVAVANModbusTransport m_modbus_transport
		{
			get
			{
				if (m_monitor.ModbusTransport == null)
					throw new OpcException("No connection", StatusCodes.BadNotConnected);
				return m_monitor.ModbusTransport;
			}
		}
		/// <summary>
		/// Works the same way for the monitor's CCW object and throws BadNotConnected when the
		/// monitor has none.
		/// </summary>
		DRAVAVANModbusCCW m_modbus_ccw
		{
			get
			{
				if (m_monitor.ModbusCCW == null)
					throw new OpcException("No ccw", StatusCodes.BadNotConnected);
				return m_monitor.ModbusCCW;
			}
		}

		/// <summary>
		/// This class only reads the count. It changes only through the DeviceWrites property, and
		/// its current value is served by the DeviceWrites node.
		/// </summary>
		int m_device_writes;

		public int DeviceWrites
		{
			get { return m_device_writes; }
			set { m_device_writes = value; }
		}
	

		public MonitorInfo(IxraFenMonitor monitor, MonitorConfiguration config)
		{
			m_config = config;
			m_monitor = monitor;
			// Both firmware children share the monitor. They differ only in the root node name and
			// in the firmware target passed to GetFirmwareInfo.
			m_mypFirmwareInfo = new FirmwareInfo("MypFirmware", DRAVAVANModbusTransport.FWTypes.Myp, monitor);
			m_dspFirmwareInfo = new FirmwareInfo("DSPFirmware", DRAVAVANModbusTransport.FWTypes.DSP1, monitor);
		}

		/// <summary>
		/// Returns the decoded device ID and reads it from the device at most once per user_args
		/// dictionary. A cached "MonitorID" wins first. Failing that, an earlier "CommError"
		/// returns a default PCHID without I/O. Otherwise the device is queried and the result is
		/// cached. Callers must check "CommError" afterwards, because on failure the returned PCHID
		/// is only a default.
		/// </summary>
		private PCHID LoadMonitorID(Dictionary<string, object> user_args)
		{
			PCHID ret = new PCHID();
			try
			{
				if (user_args.ContainsKey("MonitorID"))
				{
					ret = (PCHID)user_args["MonitorID"];
				}
				else if (user_args.ContainsKey("CommError"))
				{
					return ret;
				}
				else
				{
					// The ID is added only after a successful read, so no partial entry is cached.
					// Add cannot collide here because the key was checked above.
					ret = m_modbus_transport.GetDeviceIdDecoded(m_config.Retries);
					user_args.Add("MonitorID", ret);
				}
			}
			catch (IOException ex)
			{
				// Recording the exception makes every later getter that shares this dictionary
				// return BadCommunicationError or false instead of querying the device again.
				user_args.Add("CommError", ex);
				System.Diagnostics.Trace.WriteLine("IO Exception: " + ex.Message);
				return ret;
			}
			return ret;
		}

		private DataValue getSerialNumber(Dictionary<string, object> user_args)
		{
			// Getter pattern used throughout: BadNotConnected while the monitor is down, then
			// BadCommunicationError if this read or an earlier one in the same user_args failed.
			// Only after both checks does it return the value.
			if (!m_monitor.IsConnected)
				return new DataValue(StatusCodes.BadNotConnected);

			PCHID mon_id = LoadMonitorID(user_args);
			if (user_args.ContainsKey("CommError"))
				return new DataValue(StatusCodes.BadCommunicationError);

			// The type is formatted as four uppercase hex digits. For example, type 4104 with
			// serial 123 gives "DRAVAVAN1008-123".
			return new DataValue(new Variant("DRAVAVAN" + mon_id.dravavanType.ToString("X4") + "-" + mon_id.SerialNumber.ToString()));
		}

		private DataValue getMonitorType(Dictionary<string, object> user_args)
		{
			if (!m_monitor.IsConnected)
				return new DataValue(StatusCodes.BadNotConnected);

			PCHID mon_id = LoadMonitorID(user_args);
			if (user_args.ContainsKey("CommError"))
				return new DataValue(StatusCodes.BadCommunicationError);

			return new DataValue(new Variant("DRAVAVAN" + mon_id.dravavanType.ToString("X4")));
		}

		/// <summary>
		/// Returns the monitor object's own CCW value, with no connection check and no device I/O.
		/// getMonitorCCW below asks the device instead.
		/// </summary>
		private DataValue getCCW(Dictionary<string, object> user_args)
		{
			return new DataValue(new Variant(m_monitor.CCW));
		}

		private DataValue getMonitorCCW(Dictionary<string, object> user_args)
		{
			if (!m_monitor.IsConnected)
				return new DataValue(StatusCodes.BadNotConnected);
			// Checking before any I/O means a single failure per user_args stops further device
			// queries.
			if (user_args.ContainsKey("CommError"))
				return new DataValue(StatusCodes.BadCommunicationError);
			try
			{
				return new DataValue(new Variant(m_modbus_transport.GetCCW(m_config.Retries)));

			}
			catch (IOException ex)
			{
				user_args.Add("CommError", ex);
				System.Diagnostics.Trace.WriteLine("IO Exception: " + ex.Message);
				return new DataValue(StatusCodes.BadCommunicationError);
			}
		}

		private DataValue getIsInUpdate(Dictionary<string, object> user_args)
		{
			if (!m_monitor.IsConnected)
				return new DataValue(StatusCodes.BadNotConnected);

			PCHID mon_id = LoadMonitorID(user_args);
			if (user_args.ContainsKey("CommError"))
				return new DataValue(StatusCodes.BadCommunicationError);

			return new DataValue(new Variant(mon_id.IsInUpdate));
		}

		private DataValue getIsTestEdition(Dictionary<string, object> user_args)
		{
			if (!m_monitor.IsConnected)
				return new DataValue(StatusCodes.BadNotConnected);

			PCHID mon_id = LoadMonitorID(user_args);
			if (user_args.ContainsKey("CommError"))
				return new DataValue(StatusCodes.BadCommunicationError);

			return new DataValue(new Variant(mon_id.IsTestVersion));
		}
		private DataValue getIsSimulation(Dictionary<string, object> user_args)
		{
			if (!m_monitor.IsConnected)
				return new DataValue(StatusCodes.BadNotConnected);

			PCHID mon_id = LoadMonitorID(user_args);
			if (user_args.ContainsKey("CommError"))
				return new DataValue(StatusCodes.BadCommunicationError);

			return new DataValue(new Variant(mon_id.IsSimulation));
		}

		private DataValue getIsFactoryOpen(Dictionary<string, object> user_args)
		{
			if (!m_monitor.IsConnected)
				return new DataValue(StatusCodes.BadNotConnected);

			if (user_args.ContainsKey("CommError"))
				return new DataValue(StatusCodes.BadCommunicationError);

			try
			{
				// Inverts the transport's lock flag, so a monitor that reports locked reads as
				// false.
				return new DataValue(new Variant(!m_modbus_transport.MonitorIsLocked));
			}
			catch (IOException ex)
			{
				user_args.Add("CommError", ex);
				System.Diagnostics.Trace.WriteLine("IO Exception: " + ex.Message);
				return new DataValue(StatusCodes.BadCommunicationError); ;
			}
		}

		private DataValue getIsVirgin(Dictionary<string, object> user_args)
		{
			if (!m_monitor.IsConnected)
				return new DataValue(StatusCodes.BadNotConnected);

			PCHID mon_id = LoadMonitorID(user_args);
			if (user_args.ContainsKey("CommError"))
				return new DataValue(StatusCodes.BadCommunicationError);

			// Because && binds tighter than ||, this reads as (type 65535 and CCW 0) or (type not
			// 4104 and CCW 0). Since 65535 is not 4104, the result is true exactly when CCW is 0
			// and the type is anything other than 4104. For example, type 65535 with CCW 0 gives
			// true, type 4104 with CCW 0 gives false, and any nonzero CCW gives false.
			return new DataValue(new Variant(mon_id.dravavanType == 65535 && mon_id.CCW == 0 || mon_id.dravavanType != 4104 && mon_id.CCW == 0));
		}

		private DataValue getHardwareRevision(Dictionary<string, object> user_args)
		{
			if (!m_monitor.IsConnected)
				return new DataValue(StatusCodes.BadNotConnected);

			PCHID mon_id = LoadMonitorID(user_args);
			if (user_args.ContainsKey("CommError"))
				return new DataValue(StatusCodes.BadCommunicationError);

			return new DataValue(new Variant(mon_id.HwRev));
		}

		private DataValue getUpdateVersion(Dictionary<string, object> user_args)
		{
			if (!m_monitor.IsConnected)
				return new DataValue(StatusCodes.BadNotConnected);

			PCHID mon_id = LoadMonitorID(user_args);
			if (user_args.ContainsKey("CommError"))
				return new DataValue(StatusCodes.BadCommunicationError);

			return new DataValue(new Variant(mon_id.UpdateVersion));
		}

		/// <summary>
		/// Returns the in-memory counter with no connection check, so it stays readable while the
		/// monitor is disconnected.
		/// </summary>
		private DataValue getDeviceWrites(Dictionary<string, object> user_args)
		{
			return new DataValue(new Variant(m_device_writes));
		}

		private DataValue getGeneralStatus(Dictionary<string, object> user_args)
		{
			if (!m_monitor.IsConnected)
				return new DataValue(StatusCodes.BadNotConnected);

			if (user_args.ContainsKey("CommError"))
				return new DataValue(StatusCodes.BadCommunicationError);
			try
			{
				return new DataValue(new Variant(m_modbus_transport.GetGeneralStatus(m_config.Retries)));
			}
			catch (IOException ex)
			{
				user_args.Add("CommError", ex);
				System.Diagnostics.Trace.WriteLine("IO Exception: " + ex.Message);
				return new DataValue(StatusCodes.BadCommunicationError);
			}
		}

		/// <summary>
		/// Answers with a Boolean instead of a status code. It returns false when a running connect
		/// attempt does not finish within the configured response timeout, when an earlier read in
		/// user_args failed, when the device returns an empty CCW, or on IOException.
		/// </summary>
		private DataValue getIsResponding(Dictionary<string, object> user_args)
		{
			// Waits only while a connect procedure is in progress. If none is running, it goes
			// straight to the probe, even when the monitor is not connected.
			if (m_monitor.ConnectProcedureIsRunning)
				if (!m_monitor.WaitForConnection(m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds))
					return new DataValue(new Variant(false));

			if (user_args.ContainsKey("CommError"))
				return new DataValue(new Variant(false));

			try
			{
				// Passes 1 as the retry count instead of the configured Retries. Any non-empty CCW
				// string counts as a response.
				if (string.IsNullOrEmpty(m_modbus_transport.GetCCW(1)))
					return new DataValue(new Variant(false));
				else
					return new DataValue(new Variant(true));
			}
			catch (IOException ex)
			{
				user_args.Add("CommError", ex);
				Trace.WriteLine("IO Exception: " + ex.Message);
				return new DataValue(new Variant(false));
			}
		}

		/// <summary>
		/// Reads from the CCW object's CCWInfo. It consults neither user_args nor IsConnected, so a
		/// recorded "CommError" does not affect it.
		/// </summary>
		private DataValue getXmlType(Dictionary<string, object> user_args)
		{
			if (m_modbus_ccw == null)
			{
				return null;
			}
			else
			{
				return new DataValue(new Variant(m_modbus_ccw.CCWInfo.Type));
			}
		}

		private DataValue getXmlVersion(Dictionary<string, object> user_args)
		{
			if (m_modbus_ccw == null)
			{
				return null;
			}
			else
			{
				return new DataValue(new Variant(m_modbus_ccw.CCWInfo.Version));
			}
		}

		private DataValue getXmlCcw(Dictionary<string, object> user_args)
		{
			if (m_modbus_ccw == null)
			{
				return null;
			}
			else
			{
				return new DataValue(new Variant(m_modbus_ccw.CCWInfo.CCW));
			}
		}

		private DataValue getMonitorId(Dictionary<string, object> user_args)
		{
			if (!m_monitor.IsConnected)
				return new DataValue(StatusCodes.BadNotConnected);
		
			if (user_args.ContainsKey("CommError"))
				return new DataValue(StatusCodes.BadCommunicationError);
			try
			{
				// Uses a fixed retry count of 3 instead of m_config.Retries and decodes the raw ID
				// bytes as UTF-7 text. This differs from LoadMonitorID, which caches a decoded
				// PCHID.
				return new DataValue(new Variant(System.Text.Encoding.UTF7.GetString(m_modbus_transport.GetDeviceId(3))));
			}
			catch (IOException ex)
			{
				user_args.Add("CommError", ex);
				System.Diagnostics.Trace.WriteLine("IO Exception: " + ex.Message);
				return new DataValue(StatusCodes.BadCommunicationError);
			}
		}
		
		/// <summary>
		/// Skips the "CommError" check and has no IOException handler, so it reports the
		/// transport's status even after another read in the same user_args failed.
		/// </summary>
		private DataValue getConnectionStatus(Dictionary<string, object> user_args)
		{
			if (!m_monitor.IsConnected)
				return new DataValue(StatusCodes.BadNotConnected);

			return new DataValue(new Variant(m_modbus_transport.ConnectionStatus));
		}

		#region INodeStructureCreateable Members

		/// <summary>
		/// Creates the Info object under parentNode, then one property per getter, then the two
		/// firmware subtrees under Info. Each NodeId goes into m_createdNodes for later deletion;
		/// the firmware children track their own nodes.
		/// </summary>
		public void CreateNodeStructure(Opc.IDataStore datastore, NodeId parentNode)
		{
			NodeId info = NodeStructureCreator.CreateObjectNode(datastore, parentNode, "Info", new ObjectNodeExecuteable(this), ObjectTypeIds.BaseObjectType);
			m_createdNodes.Add(info);
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "SerialNumber", DataTypeIds.String, new VariableNodeExecuteable(getSerialNumber), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "MonitorType", DataTypeIds.String, new VariableNodeExecuteable(getMonitorType), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "CCW", DataTypeIds.String, new VariableNodeExecuteable(getCCW), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "MonitorCCW", DataTypeIds.String, new VariableNodeExecuteable(getMonitorCCW), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "IsInUpdate", DataTypeIds.Boolean, new VariableNodeExecuteable(getIsInUpdate), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "IsTestEdition", DataTypeIds.Boolean, new VariableNodeExecuteable(getIsTestEdition), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "IsSimulation", DataTypeIds.Boolean, new VariableNodeExecuteable(getIsSimulation), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "IsFactoryOpen", DataTypeIds.Boolean, new VariableNodeExecuteable(getIsFactoryOpen), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "IsVirgin", DataTypeIds.Boolean, new VariableNodeExecuteable(getIsVirgin), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "HardwareRevision", DataTypeIds.Byte, new VariableNodeExecuteable(getHardwareRevision), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "GeneralStatus", DataTypeIds.UInt16, new VariableNodeExecuteable(getGeneralStatus), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "IsResponding", DataTypeIds.Boolean, new VariableNodeExecuteable(getIsResponding), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "UpdateVersion", DataTypeIds.Byte, new VariableNodeExecuteable(getUpdateVersion), null, true, VariableTypeIds.PropertyType));
			// Declared Int32 to match the int counter that getDeviceWrites returns.
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "DeviceWrites", DataTypeIds.Int32, new VariableNodeExecuteable(getDeviceWrites), null, true, VariableTypeIds.PropertyType));			
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "ConnectionStatus", DataTypeIds.String, new VariableNodeExecuteable(getConnectionStatus), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "XmlType", DataTypeIds.String, new VariableNodeExecuteable(getXmlType), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "XmlVersion", DataTypeIds.String, new VariableNodeExecuteable(getXmlVersion), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "XmlCcw", DataTypeIds.String, new VariableNodeExecuteable(getXmlCcw), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, info, "MonitorId", DataTypeIds.String, new VariableNodeExecuteable(getMonitorId), null, true, VariableTypeIds.PropertyType));
			
			// Both firmware objects become children of Info, under the names MypFirmware and
			// DSPFirmware that the constructor assigns.
			m_mypFirmwareInfo.CreateNodeStructure(datastore, info);
			m_dspFirmwareInfo.CreateNodeStructure(datastore, info);
		}

		public void DeleteNodeStructurer(IDataStore datastore)
		{
			// Deletes only the nodes in the given data store's namespace and then drops them from
			// the list. Nodes from other namespaces stay tracked for a later call with their own
			// store.
			datastore.DeleteNodes(m_createdNodes.FindAll(delegate(NodeId elements) { return elements.Namespace == datastore.Namespace; }), true);
			m_createdNodes.RemoveAll(delegate(NodeId elements) { return elements.Namespace == datastore.Namespace; });
			// Cleans up the children after this level; each child filters its own list by the same
			// namespace.
			m_mypFirmwareInfo.DeleteNodeStructurer(datastore);
			m_dspFirmwareInfo.DeleteNodeStructurer(datastore);
		}

		#endregion
	}
	/// <summary>
	/// Exposes one firmware target's information record as property nodes under a named object,
	/// fetching the record through the monitor's transport.
	/// </summary>
	public class FirmwareInfo : INodeStructureCreateable
	{
		string m_rootName;
		DRAVAVANModbusTransport.FWTypes m_fw_target;

		IxraFenMonitor m_monitor;
		
		/// <summary>
		/// Throws OpcException with BadNotConnected when the monitor has no transport. The
		/// FirmwareInfo getters catch nothing, so any failure during a fetch reaches whoever read
		/// the node.
		/// </summary>
		DRAVAVANModbusTransport m_modbus_unit
		{
			get
			{
				if (m_monitor.ModbusTransport == null)
					throw new OpcException("No connection", StatusCodes.BadNotConnected);
				return m_monitor.ModbusTransport;
			}
		}

		/// <summary>
		/// Starts at DateTime's minimum so that the first read always fetches.
		/// </summary>
		DateTime m_lastFetchedFWInfo = new DateTime(1,1,1);
		/// <summary>
		/// Holds the last fetched record, which all getters of this instance share.
		/// </summary>
		FWInfo m_fw;
		List<NodeId> m_createdNodes = new List<NodeId>();

		public FirmwareInfo(string rootName, DRAVAVANModbusTransport.FWTypes fw_type, IxraFenMonitor monitor)
		{
			m_monitor = monitor;
			m_rootName = rootName;
			m_fw_target = fw_type;
		}

		/// <summary>
		/// Refetches at most once per second. For example, a read at 0 ms fetches, one at 400 ms
		/// reuses m_fw, and one at 1200 ms fetches again. The timestamp is set only after
		/// GetFirmwareInfo returns, so a failed fetch keeps the old record and the next read tries
		/// again.
		/// </summary>
		private void LoadFirmwareInfo()
		{
			if((DateTime.Now - m_lastFetchedFWInfo).TotalMilliseconds < 1000)
				return;
			m_fw = m_modbus_unit.GetFirmwareInfo(m_fw_target, m_monitor.MonitorConfiguration.Retries);
			m_lastFetchedFWInfo = DateTime.Now;
		}

		/// <summary>
		/// Each getter refreshes the shared record first, so values read within the same second
		/// come from one fetch.
		/// </summary>
		private DataValue getRAM_CTRL_WORD(Dictionary<string, object> user_args)
		{
			LoadFirmwareInfo();
			return new DataValue(new Variant(m_fw.RAM_CTRL_WORD));
		}

		private DataValue getDravavan_type(Dictionary<string, object> user_args)
		{
			LoadFirmwareInfo();
			return new DataValue(new Variant(m_fw.dravavan_type));
		}

		private DataValue getCht_type(Dictionary<string, object> user_args)
		{
			LoadFirmwareInfo();
			return new DataValue(new Variant(m_fw.cht_type));
		}

		private DataValue getSw_vers(Dictionary<string, object> user_args)
		{
			LoadFirmwareInfo();
			return new DataValue(new Variant(m_fw.sw_vers));
		}

		private DataValue getKey1(Dictionary<string, object> user_args)
		{
			LoadFirmwareInfo();
			return new DataValue(new Variant(m_fw.key1));
		}

		private DataValue getKey2(Dictionary<string, object> user_args)
		{
			LoadFirmwareInfo();
			return new DataValue(new Variant(m_fw.key2));
		}

		private DataValue getKey3(Dictionary<string, object> user_args)
		{
			LoadFirmwareInfo();
			return new DataValue(new Variant(m_fw.key3));
		}

		private DataValue getKey4(Dictionary<string, object> user_args)
		{
			LoadFirmwareInfo();
			return new DataValue(new Variant(m_fw.key4));
		}

		private DataValue getMeth(Dictionary<string, object> user_args)
		{
			LoadFirmwareInfo();
			// new string copies the whole character array, so any trailing zero characters stay in
			// the node value.
			return new DataValue(new Variant(new string(m_fw.meth)));
		}

		private DataValue getSw_descr(Dictionary<string, object> user_args)
		{
			LoadFirmwareInfo();
			return new DataValue(new Variant(new string(m_fw.sw_descr)));
		}
		#region INodeStructureCreateable Members

		public void CreateNodeStructure(Opc.IDataStore datastore, NodeId parentNode)
		{
			// The object node takes its name from m_rootName, which keeps the two firmware objects
			// distinct under the same parent.
			NodeId fwnode = NodeStructureCreator.CreateObjectNode(datastore, parentNode, m_rootName, new ObjectNodeExecuteable(this), ObjectTypeIds.BaseObjectType);
			m_createdNodes.Add(fwnode);
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, fwnode, "RAM_CTRL_WORD", DataTypeIds.UInt16, new VariableNodeExecuteable(getRAM_CTRL_WORD), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, fwnode, "dravavan_type", DataTypeIds.UInt16, new VariableNodeExecuteable(getDravavan_type), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, fwnode, "cht_type", DataTypeIds.UInt16, new VariableNodeExecuteable(getCht_type), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, fwnode, "sw_vers", DataTypeIds.UInt16, new VariableNodeExecuteable(getSw_vers), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, fwnode, "key1", DataTypeIds.UInt16, new VariableNodeExecuteable(getKey1), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, fwnode, "key2", DataTypeIds.UInt16, new VariableNodeExecuteable(getKey2), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, fwnode, "key3", DataTypeIds.UInt16, new VariableNodeExecuteable(getKey3), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, fwnode, "key4", DataTypeIds.UInt16, new VariableNodeExecuteable(getKey4), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, fwnode, "meth", DataTypeIds.String, new VariableNodeExecuteable(getMeth), null, true, VariableTypeIds.PropertyType));
			m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, fwnode, "sw_descr", DataTypeIds.String, new VariableNodeExecuteable(getSw_descr), null, true, VariableTypeIds.PropertyType));
		}

		/// <summary>
		/// Removes only the nodes in this data store's namespace, as MonitorInfo does with its own
		/// list.
		/// </summary>
		public void DeleteNodeStructurer(IDataStore datastore)
		{
			datastore.DeleteNodes(m_createdNodes.FindAll(delegate(NodeId elements) { return elements.Namespace == datastore.Namespace; }), true);
			m_createdNodes.RemoveAll(delegate(NodeId elements) { return elements.Namespace == datastore.Namespace; });
		}

		#endregion
	}
}
