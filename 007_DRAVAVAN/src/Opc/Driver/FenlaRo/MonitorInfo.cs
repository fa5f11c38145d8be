/*
 * Exposes read-only facts about one monitor as OPC variable nodes under an "Info" object.
 * CreateNodeStructure binds each node to a private getter through a GetHandler, so every read of a
 * node runs its getter at that moment. Some getters answer from state already held by the
 * FenlaRoMonitor (CCW, CcwXml, flags, configuration). Others query the device over the shared
 * protocol transport using the configured address, timeout and retries. Nodes recorded in
 * m_createdNodes are removed again by DeleteNodeStructurer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Opc.Types;
using DRAVAVAN.ServerSettings;
using Opc.Utilities;

namespace Opc.Driver.FenlaRo
{
	public class MonitorInfo : Opc.Utilities.INodeStructureCreateable
	{
		#region Private Members

		/// <summary>
		/// Ids of the nodes created in CreateNodeStructure, root first; DeleteNodeStructurer
		/// deletes and drops entries from this list by namespace.
		/// </summary>
		private List<NodeId> m_createdNodes = new List<NodeId>();
		/// <summary>
		/// Owning monitor; gives the connection state, cached CCW and XML, configuration and
		/// transport to every getter.
		/// </summary>
		private FenlaRoMonitor m_monitor;
		/// <summary>
		/// Stays null until CreateNodeStructure has run.
		/// </summary>
		private NodeId m_rootNode = null;
		/// <summary>
		/// Returned by the DeviceWrites node and set from outside through the DeviceWrites
		/// property; nothing in this class changes it.
		/// </summary>
		private int m_device_writes = 0;

		/// <summary>
		/// Every device query goes through here, so a missing transport surfaces as BadNotConnected
		/// even after an IsConnected check has passed.
		/// </summary>
		private DRAVAVAN.Protocol.Protocol1x7xTransportProtocol Transport
		{
			get
			{
				if (m_monitor.ProtocolTransport == null)
					throw new OpcException("No connection", StatusCodes.BadNotConnected);

				return m_monitor.ProtocolTransport;
			}
		}
		#endregion

		#region Constructors

		/// <summary>
		/// The monitor must not be null because every getter dereferences it without a check.
		/// </summary>
		public MonitorInfo(FenlaRoMonitor monitor)
		{
			if (monitor == null)
				throw new ArgumentException();

			m_monitor = monitor;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Needs two round trips: the CCW read first is parsed as hex and passed as the type
		/// argument to FetchSerial. For example "1A2B" gives 6699. A null or empty reply gives "No
		/// response", and text that is not hex gives "Wrong response".
		/// </summary>
		private DataValue getSerialNumber(Dictionary<string, object> user_args)
		{
			// if not connected return no values
			if (!m_monitor.IsConnected)
				return new DataValue(new Variant(null));

			// get serial number
			Trace.WriteLine("Monitor ccw (serial)");
			string ccw = Transport.FetchCCW((Int16)(m_monitor.MonitorConfiguration.MonitorAddress), m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds, m_monitor.MonitorConfiguration.Retries);
			if (String.IsNullOrEmpty(ccw))
				throw new OpcException("No response", StatusCodes.BadCommunicationError);
			int type;
			try
			{
				// Parsing as UInt32 then casting keeps values up to "FFFF" (65535) positive; the
				// catch turns a format or overflow error into a communication error.
				type = (int)Convert.ToUInt32(ccw, 16);
			}
			catch (Exception)
			{
				throw new OpcException("Wrong response", StatusCodes.BadCommunicationError);
			}

			Trace.WriteLine("Monitor serial");
			string result = Transport.FetchSerial(type, (Int16)(m_monitor.MonitorConfiguration.MonitorAddress), m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds, m_monitor.MonitorConfiguration.Retries);
			if (String.IsNullOrEmpty(result))
				throw new OpcException("No response", StatusCodes.BadCommunicationError);

			return new DataValue(new Variant(result));
		}

		/// <summary>
		/// Follows the same CCW-then-query sequence as getSerialNumber, with the parsed CCW driving
		/// FetchType instead.
		/// </summary>
		private DataValue getMonitorType(Dictionary<string, object> user_args)
		{
			// if not connected return no values
			if (!m_monitor.IsConnected)
				return new DataValue(new Variant(null));

			// get monitor type
			Trace.WriteLine("Monitor ccw (monitor type)");
			string ccw = Transport.FetchCCW((Int16)(m_monitor.MonitorConfiguration.MonitorAddress), m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds, m_monitor.MonitorConfiguration.Retries);
			if (String.IsNullOrEmpty(ccw))
				throw new OpcException("No response", StatusCodes.BadCommunicationError);
			int type;
			try
			{
				type = (int)Convert.ToUInt32(ccw, 16);
			}
			catch (Exception)
			{
				throw new OpcException("Wrong response", StatusCodes.BadCommunicationError);
			}

			Trace.WriteLine("Monitor type");
			string result = Transport.FetchType(type, (Int16)(m_monitor.MonitorConfiguration.MonitorAddress), m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds, m_monitor.MonitorConfiguration.Retries);
			if (String.IsNullOrEmpty(result))
				throw new OpcException("No response", StatusCodes.BadCommunicationError);

			return new DataValue(new Variant(result));
		}

		/// <summary>
		/// Returns the CCW cached on the monitor without contacting the device, unlike MonitorCCW
		/// which reads it live.
		/// </summary>
		private DataValue getCCW(Dictionary<string, object> user_args)
		{
			return new DataValue(new Variant(m_monitor.CCW));
		}

		/// <summary>
		/// Walks the sequence counting from zero and returns the element at that position, or the
		/// type's default value if the sequence is shorter. For example, index 1 on a three-item
		/// container gives the second item.
		/// </summary>
		private T GetByIndex<T>(IEnumerable<T> list, int index)
		{
			int i = 0;
			foreach (var element in list)
			{
				if (i == index)
					return element;
				++i;
			}
			return default(T);
		}

		/// <summary>
		/// Chooses the query by the cached CCW. From 0x2000 upward it reads the firmware record and
		/// reports its second argument. Below that it reads the raw CCW word.
		/// </summary>
		private DataValue getMonitorCCW(Dictionary<string, object> user_args)
		{
			// if not connected return no values
			if (!m_monitor.IsConnected)
				return new DataValue(new Variant(null));

			// get ccw
			Trace.WriteLine("Monitor ccw");
			// The cached CCW is parsed as hex with a "0x" prefix added, which base-16 conversion
			// accepts. For example "2010" is 8208 and takes the firmware branch, while "1A00" is
			// 6656 and takes the direct read.
			if (Convert.ToUInt16("0x" + m_monitor.CCW, 16) >= 0x2000)
			{
				DRAVAVAN.Protocol.ArgumentValueContainer status;
				Protocol1x7xFunctions.get_FirmwareFromMonitor(Transport, m_monitor.CcwXml, (Int16)(m_monitor.MonitorConfiguration.MonitorAddress), m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds, m_monitor.MonitorConfiguration.Retries, true, out status, false);
				// The second argument of the firmware record is cast to UInt16 and formatted as
				// four upper-case hex digits, so 0x2A0 becomes "02A0".
				return new DataValue(new Variant(((UInt16)GetByIndex<DRAVAVAN.Protocol.ArgumentValue>(status, 1).Value).ToString("X4")));
			}
			else
			{
				string ccw = Transport.FetchCCW((Int16)(m_monitor.MonitorConfiguration.MonitorAddress), m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds, m_monitor.MonitorConfiguration.Retries);
				// Uses the configuration's CCW validity rule rather than the plain empty check
				// used elsewhere.
				if (!DRAVAVAN.ServerSettings.MonitorConfiguration.CCWisValid(ccw))
					throw new OpcException("No response", StatusCodes.BadCommunicationError);

				return new DataValue(new Variant(ccw));
			}
		}

		/// <summary>
		/// Reports false when disconnected, when the cached CCW fails validation, or when the CCW
		/// is below 0x2000. Only the newer path asks the device.
		/// </summary>
		private DataValue getIsInUpdate(Dictionary<string, object> user_args)
		{
			// if not connected return no values
			if (!m_monitor.IsConnected || !DRAVAVAN.ServerSettings.MonitorConfiguration.CCWisValid(m_monitor.CCW))
				return new DataValue(new Variant(false));

			// get status
			if (Convert.ToUInt16("0x" + m_monitor.CCW, 16) >= 0x2000)
			{
				DRAVAVAN.Protocol.ArgumentValueContainer status;
				Protocol1x7xFunctions.get_StatusFromMonitor(Transport, m_monitor.CcwXml, (Int16)(m_monitor.MonitorConfiguration.MonitorAddress), m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds, m_monitor.MonitorConfiguration.Retries, true, out status, false);
				// A status_code of 1 or 2 counts as being in an update; any other code reads as
				// false.
				return new DataValue(new Variant(((byte)status["status_code"].Value == 1 || (byte)status["status_code"].Value == 2)));
			}
			else
			{
				return new DataValue(new Variant(false));
			}
		}

		private DataValue getIsTestEdition(Dictionary<string, object> user_args)
		{
			return new DataValue(new Variant(false));
		}

		/// <summary>
		/// Compares the configured communication type with "Simulation" ignoring case, and yields
		/// null when there is no configuration.
		/// </summary>
		private DataValue getIsSimulation(Dictionary<string, object> user_args)
		{
			// Casting to object makes this a reference null test, bypassing any equality operator
			// the configuration type may define.
			if ((object)m_monitor.MonitorConfiguration == null)
				return new DataValue(new Variant(null));

			return new DataValue(new Variant(String.Equals(m_monitor.MonitorConfiguration.ComType, "Simulation", StringComparison.InvariantCultureIgnoreCase)));
		}

		/// <summary>
		/// Returns the monitor's stored flag, but only while connected.
		/// </summary>
		private DataValue getIsFactoryOpen(Dictionary<string, object> user_args)
		{

			if (!m_monitor.IsConnected)
				return new DataValue(new Variant(false));

			return new DataValue(new Variant(m_monitor.FactoryIsOpen));
		}

		/// <summary>
		/// Queries the device each time and treats exactly "FFFF" as the unprogrammed marker. The
		/// comparison is case-sensitive, so "ffff" yields false.
		/// </summary>
		private DataValue getIsVirgin(Dictionary<string, object> user_args)
		{
			if (!m_monitor.IsConnected)
				return new DataValue(new Variant(false));

			string ccw = Transport.FetchCCW((Int16)(m_monitor.MonitorConfiguration.MonitorAddress), m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds, m_monitor.MonitorConfiguration.Retries);
			if (String.IsNullOrEmpty(ccw))
				throw new OpcException("No response", StatusCodes.BadCommunicationError);

			return new DataValue(new Variant(ccw == "FFFF"));
		}

		private DataValue getHardwareRevision(Dictionary<string, object> user_args)
		{
			return new DataValue(new Variant((byte)0));
		}

		private DataValue getUpdateVersion(Dictionary<string, object> user_args)
		{
			return new DataValue(new Variant((byte)0));
		}

		private DataValue getDeviceWrites(Dictionary<string, object> user_args)
		{
			return new DataValue(new Variant(m_device_writes));
		}

		private DataValue getGeneralStatus(Dictionary<string, object> user_args)
		{
			return new DataValue(new Variant((UInt16)0));
		}

		/// <summary>
		/// A pending connect is first given up to one response timeout to finish. The probe then
		/// uses a single attempt instead of the configured retries, so a read fails fast.
		/// </summary>
		private DataValue getIsResponding(Dictionary<string, object> user_args)
		{
			// wait for connection
			if (m_monitor.ConnectProcedureIsRunning)
				m_monitor.WaitForConnection(m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds);

			// if not connected return no values
			if (!m_monitor.IsConnected)
				return new DataValue(new Variant(false));

			try
			{
				// get ccw
				Trace.WriteLine("Monitor ccw (is responding)");
				// Only an IOException is mapped to false; other exceptions, including
				// BadNotConnected from Transport, propagate to the caller.
				string ccw = Transport.FetchCCW((Int16)(m_monitor.MonitorConfiguration.MonitorAddress), m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds, 1);
				return new DataValue(new Variant(!String.IsNullOrEmpty(ccw)));
			}
			catch (IOException)
			{
				return new DataValue(new Variant(false));
			}
		}

		/// <summary>
		/// The XML nodes return null until the monitor has loaded its CCW XML.
		/// </summary>
		private DataValue getXmlType(Dictionary<string, object> user_args)
		{
			if (m_monitor.CcwXml == null)
				return new DataValue(new Variant(null));

			return new DataValue(new Variant("FenlaRo"));
		}

		private DataValue getXmlVersion(Dictionary<string, object> user_args)
		{
			if (m_monitor.CcwXml == null)
				return new DataValue(new Variant(null));

			return new DataValue(new Variant(m_monitor.CcwXml.Version));
		}

		private DataValue getXmlCcw(Dictionary<string, object> user_args)
		{
			if (m_monitor.CcwXml == null)
				return new DataValue(new Variant(null));

			return new DataValue(new Variant(m_monitor.CcwXml.CCW));
		}

		/// <summary>
		/// Before connecting, and while disconnected, the node shows the fixed text "Not connected"
		/// instead of asking the transport.
		/// </summary>
		private DataValue getConnectionStatus(Dictionary<string, object> user_args)
		{
			if (m_monitor.IsConnected)
				return new DataValue(new Variant(Transport.ConnectionStatus));

			return new DataValue(new Variant("Not connected"));
		}

		private DataValue getIsStreaming(Dictionary<string, object> user_args)
		{
			return new DataValue(new Variant(m_monitor.IsStreaming));
		}

		private DataValue getIsRecievingGarbage(Dictionary<string, object> user_args)
		{
			return new DataValue(new Variant(m_monitor.IsRecievingGarbage));
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Null until CreateNodeStructure has run.
		/// </summary>
		public NodeId RootId
		{
			get { return m_rootNode; }
		}

		public int DeviceWrites
		{
			get { return m_device_writes; }
			set { m_device_writes = value; }
		}

		#endregion

		#region INodeStructureCreateable Members

		/// <summary>
		/// Must run before any node can be read; it sets m_rootNode, which every child node uses as
		/// its parent. Each variable is given a data type that matches what its getter puts in the
		/// Variant, e.g. Int32 for the int counter and Byte for the zero placeholders.
		/// </summary>
		public void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
		{
			// The object node is executed through this instance, and its id is recorded first so
			// deletion includes the root.
			m_rootNode = NodeStructureCreator.CreateObjectNode(datastore, parentNode, "Info",
				new ObjectNodeExecuteable(this),
				ObjectTypeIds.BaseObjectType, null);
			m_createdNodes.Add(m_rootNode);

			m_createdNodes.Add(
				NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "SerialNumber", DataTypeIds.String,
					new VariableNodeExecuteable(new GetHandler(getSerialNumber)))
			);

			m_createdNodes.Add(
			NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "MonitorType", DataTypeIds.String,
					new VariableNodeExecuteable(new GetHandler(getMonitorType)))
			);

			m_createdNodes.Add(
				NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "CCW", DataTypeIds.String,
					new VariableNodeExecuteable(new GetHandler(getCCW)))
			);

			m_createdNodes.Add(
				NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "MonitorCCW", DataTypeIds.String,
					new VariableNodeExecuteable(new GetHandler(getMonitorCCW)))
			);

			m_createdNodes.Add(
				NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "IsInUpdate", DataTypeIds.Boolean,
					new VariableNodeExecuteable(new GetHandler(getIsInUpdate)))
			);

			m_createdNodes.Add(
				NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "IsTestEdition", DataTypeIds.Boolean,
					new VariableNodeExecuteable(new GetHandler(getIsTestEdition)))
			);

			m_createdNodes.Add(
				NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "IsSimulation", DataTypeIds.Boolean,
					new VariableNodeExecuteable(new GetHandler(getIsSimulation)))
			);

			m_createdNodes.Add(
				NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "IsFactoryOpen", DataTypeIds.Boolean,
					new VariableNodeExecuteable(new GetHandler(getIsFactoryOpen)))
			);

			m_createdNodes.Add(
			NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "IsVirgin", DataTypeIds.Boolean,
					new VariableNodeExecuteable(new GetHandler(getIsVirgin)))
			);

			m_createdNodes.Add(
			NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "HardwareRevision", DataTypeIds.Byte,
					new VariableNodeExecuteable(new GetHandler(getHardwareRevision)))
			);

			m_createdNodes.Add(
			NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "GeneralStatus", DataTypeIds.UInt16,
					new VariableNodeExecuteable(new GetHandler(getGeneralStatus)))
			);

			m_createdNodes.Add(
			NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "IsResponding", DataTypeIds.Boolean,
					new VariableNodeExecuteable(new GetHandler(getIsResponding)))
			);

			m_createdNodes.Add(
			NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "UpdateVersion", DataTypeIds.Byte,
					new VariableNodeExecuteable(new GetHandler(getUpdateVersion)))
			);

			m_createdNodes.Add(
			NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "DeviceWrites", DataTypeIds.Int32,
					new VariableNodeExecuteable(new GetHandler(getDeviceWrites)))
			);

			m_createdNodes.Add(
			NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "ConnectionStatus", DataTypeIds.String,
				new VariableNodeExecuteable(new GetHandler(getConnectionStatus)))
			);

			m_createdNodes.Add(
				NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "XmlType", DataTypeIds.String,
				new VariableNodeExecuteable(new GetHandler(getXmlType)))
			);

			m_createdNodes.Add(
				NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "XmlVersion", DataTypeIds.String,
				new VariableNodeExecuteable(new GetHandler(getXmlVersion)))
			);

			m_createdNodes.Add(
				NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "XmlCcw", DataTypeIds.String,
				new VariableNodeExecuteable(new GetHandler(getXmlCcw)))
			);

			// These two nodes are created under the root without being added to m_createdNodes.
			NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "IsStreaming", DataTypeIds.Boolean,
					new VariableNodeExecuteable(new GetHandler(getIsStreaming)));

			NodeStructureCreator.CreateVariableNode(datastore, m_rootNode, "IsRecievingGarbage", DataTypeIds.Boolean,
					new VariableNodeExecuteable(new GetHandler(getIsRecievingGarbage)));
		}

		/// <summary>
		/// Deletes only the recorded nodes whose namespace matches this datastore, then drops those
		/// same ids from the list. Ids from other namespaces stay listed for a later call against
		/// their own store.
		/// </summary>
		public void DeleteNodeStructurer(IDataStore datastore)
		{
			datastore.DeleteNodes(m_createdNodes.FindAll(delegate(NodeId elements)
			{
				return elements.Namespace == datastore.Namespace;
			}), true);

			// Uses the same predicate as the delete above so the list and the store stay in step.
			m_createdNodes.RemoveAll(delegate(NodeId elements)
			{
				return elements.Namespace == datastore.Namespace;
			});
		}

		#endregion
	}
}
