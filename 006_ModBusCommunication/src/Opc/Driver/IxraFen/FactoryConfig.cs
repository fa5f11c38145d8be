/*
 * Adds and removes a password-protected set of internal factory registers for an IxraFen monitor,
 * and switches the device's factory mode on or off. CreateNodeStructure decrypts an internal
 * register definition file, loads its registers and methods into the monitor's CCW, builds nodes
 * for them and records the node ids. DeleteNodeStructurer unloads those same registers and deletes
 * the recorded nodes. OpenFactoryMethod writes the OpenFactory method register over the Modbus
 * transport and posts a model change event. Transport and CCW are fetched from the monitor on each
 * use, so calls fail with BadNotConnected while either is missing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Opc.Types;
using Opc.Utilities;
using DRAVAVAN.ServerSettings;
using System.Xml;
using DRAVAVAN.Security;
using System.IO;
using ModBusCommunication;
using Opc.Driver;

namespace Opc.Driver.IxraFen
{
    public class FactoryConfig : INodeStructureCreateable
    {
        private MonitorConfiguration m_config;
        private IxraFenMonitor m_monitor;
        private string m_CCW;
        private string m_password;

        /// <summary>
        /// Filled by ReadProtectedInternalNodes and kept so DeleteNodeStructurer can unload the
        /// registers and methods this instance added.
        /// </summary>
        private ICollection<ModBusRegister> m_registers;
        private ICollection<ModBusRegister> m_methods;

        private DRAVAVANModbusTransport m_modbus_transport
        {
            get
            {
                if (m_monitor.ModbusTransport == null)
                    throw new OpcException("No connection", StatusCodes.BadNotConnected);
                return m_monitor.ModbusTransport;
            }
        }
        private DRAVAVANModbusCCW m_modbus_ccw
        {
            get
            {
                if (m_monitor.ModbusCCW == null)
                    throw new OpcException("No ccw", StatusCodes.BadNotConnected);
                return m_monitor.ModbusCCW;
            }
        }

        /// <summary>
        /// Ids of the nodes built from the internal registers; deletion removes them one datastore
        /// namespace at a time.
        /// </summary>
        private List<NodeId> m_createdNodes = new List<NodeId>();

        public FactoryConfig(IxraFenMonitor monitor, MonitorConfiguration config, string ccw,
            string password)
        {
            m_password = password;
            m_CCW = ccw;
            m_config = config;
            m_monitor = monitor;
        }

        IEnumerable<ModBusRegister> ReadProtectedInternalNodes()
        {
            try
            {
                // For example, MonitorType "A" with CCW "123456" gives
                // CCWs/RegDef_Ac123x_internal.enc next to the assembly. A CCW shorter than three
                // characters throws here and ends in the null result.
                var internal_xml_path =
                    Path.Combine(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "CCWs"),
                                 "RegDef_" + m_monitor.MonitorType + "c" + m_CCW.Substring(0, 3) +
                                 "x_internal.enc");

                var decrypted_xml_bytes = Encryption.DecryptFileAES(internal_xml_path, m_password);

                string decrypted_xml = Encoding.UTF8.GetString(decrypted_xml_bytes);
                var xml_doc = new XmlDocument();
                xml_doc.LoadXml(decrypted_xml);
                // The true flag and out parameters return the registers and methods loaded from
                // this document, which are stored in fields for later unloading.
                m_modbus_ccw.LoadAndAppendRegistersFromCCW(xml_doc, true, 
                    out m_registers, out m_methods);
                
                return m_registers;
            }
            catch (Exception)
            {
                // Any failure in building the path, decrypting, parsing or loading comes back as
                // null, which CreateNodeStructure turns into a login error.
                return null;
            }
        }

        public void OpenFactoryMethod(bool open_mode)
        {
            if (!m_modbus_ccw.Methods.ContainsKey("OpenFactory"))
                throw new OpcException("OpenFactory not supported", StatusCodes.BadNotSupported);
            var reg = m_modbus_ccw.Methods["OpenFactory"];
            if (open_mode)
            {

                // Opening writes the method's configured value, while closing writes 0.
                reg.WaitingWrite = reg.MethodValue;
                m_modbus_transport.WriteRegisters(new ModBusRegister[] {reg}, m_monitor.MonitorConfiguration.Retries, null);
                // The outcome is read from the register's LastWrite, and a recorded error becomes
                // BadInternalError before any event is posted.
                if (reg.LastWrite.Error != null)
                    throw new OpcException("Couldn't open factory", StatusCodes.BadInternalError);
                ((DataStoreBase)m_monitor).MasterDataStore.Events.PostModelChangeEvent("Factory opened",
                    m_monitor.RootNodeId , new NodeId(ObjectTypeIds.BaseObjectType), ModelChangeStructureVerbMask.ReferenceAdded);
            }
            else
            {
                reg.WaitingWrite = 0;
                m_modbus_transport.WriteRegisters(new ModBusRegister[] { reg }, m_monitor.MonitorConfiguration.Retries, null);
                if (reg.LastWrite.Error != null)
                    throw new OpcException("Couldn't close factory", StatusCodes.BadInternalError);
                ((DataStoreBase)m_monitor).MasterDataStore.Events.PostModelChangeEvent("Factory closed",
                    m_monitor.RootNodeId, new NodeId(ObjectTypeIds.BaseObjectType), ModelChangeStructureVerbMask.ReferenceDeleted);
            }   
        }

        #region INodeStructureCreateable Members

        public void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
        {
            IEnumerable<ModBusRegister> registers = ReadProtectedInternalNodes();
            if (registers != null)
            {
                m_createdNodes.AddRange(m_monitor.CreateCCWNodes(registers));
            }
            else
                throw new OpcException("Couldn't login into factory", StatusCodes.BadInternalError);
        }

        public void DeleteNodeStructurer(IDataStore datastore)
        {
            // Uses the fields set by CreateNodeStructure, so it relies on that call having loaded
            // them first.
            m_modbus_ccw.UnloadRegisters(m_registers, m_methods);
            // Only nodes in this datastore's namespace are deleted and then dropped from the list.
            // Ids from other namespaces stay for their own datastores.
            datastore.DeleteNodes(m_createdNodes.FindAll(elements => (elements.Namespace == datastore.Namespace)), true);
            m_createdNodes.RemoveAll(elements => (elements.Namespace == datastore.Namespace));
        }

        #endregion
    }
}
