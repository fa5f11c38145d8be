/*
 * Scans the serial ports for Modbus monitors and publishes what it finds as nodes. DoWork clears
 * the earlier results. It then calls SearchPort for every pair of available port and 10xx baud
 * rate. SearchPort asks each address from 1 to LAST_ADDRESS for its CCW and appends a
 * "COMn,baudrate,address,ccw" line for each monitor that answers. Progress moves as each pair
 * finishes. The FoundMonitors and Progress nodes read these fields while the scan runs, so the
 * list is always accessed under its lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DRAVAVAN.ServerSettings;
using ModBusCommunication;
using Opc.Types;
using Opc.Utilities;

namespace Opc.Plugin
{
    /// <summary>
    /// Program that searches every serial port, at every baud rate a 10xx monitor can use, for
    /// Modbus RTU monitors on each address; what answers is listed as "COMn,baudrate,address,ccw"
    /// in FoundMonitors
    /// </summary>
    public class SearchRS232MonitorProgramPlugin : OpcServerProgram
    {
        private const int RESPONSE_TIMEOUT = 100;
        private const int LAST_ADDRESS = 247;

        private List<string> m_found = new List<string>();

        /// <summary>
        /// Written by the thread running DoWork and read by getProgress, hence volatile.
        /// </summary>
        private volatile float m_progress = 0;

        protected override void DoWork()
        {
            lock (m_found)
            {
                m_found.Clear();
            }
            m_progress = 0;

            int[] ports = SerialCommunication.AvailablePorts;
            int steps = ports.Length * MonitorSearch.Fix10xxBaudrate.Baudrates.Length;
            int step = 0;
            foreach (int port in ports)
            {
                foreach (int baudrate in MonitorSearch.Fix10xxBaudrate.Baudrates)
                {
                    SearchPort(port, baudrate);
                    // Percentage of finished port and baud pairs: with 3 ports there are 15 steps,
                    // and after the 4th the value is 100 * 4 / 15 ≈ 26.7.
                    m_progress = 100.0f * ++step / steps;
                }
            }
            // With no ports the loop never runs, so there is no division by zero; 100 is still set
            // here.
            m_progress = 100;
        }

        private void SearchPort(int port, int baudrate)
        {
            SerialCommunication transport = new SerialCommunication(port, (uint)baudrate);
            try
            {
                transport.Open();
                for (int address = 1; address <= LAST_ADDRESS; address++)
                {
                    try
                    {
                        // A fresh protocol object per address on the one open transport. An
                        // IOException means nothing answered there; any other exception ends this
                        // port and baud pass in the outer catch.
                        string ccw = new ModBusProtocol(transport, (byte)address, RESPONSE_TIMEOUT, false).GetCCW();
                        lock (m_found)
                        {
                            m_found.Add(string.Format("COM{0},{1},{2},{3}", port, baudrate, address, ccw));
                        }
                    }
                    catch (IOException)
                    {
                        // nothing on this address
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Searching COM" + port + " at " + baudrate + " failed: " + ex.Message);
            }
            finally
            {
                transport.Close();
            }
        }

        private DataValue getFoundMonitors(Dictionary<string, object> user_args)
        {
            lock (m_found)
            {
                // The array is copied under the lock, so the node returns a snapshot rather than
                // the live list.
                return new DataValue(new Variant(m_found.ToArray()));
            }
        }

        private DataValue getProgress(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(m_progress));
        }

        public override void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
        {
            NodeId program = NodeStructureCreator.CreateObjectNode(datastore, parentNode, "SearchRS232MonitorProgram",
                            new ObjectNodeExecuteable(this), ObjectTypeIds.BaseObjectType, null);
            // The program node is recorded before the base class adds its children under it.
            m_createdNodes.Add(program);
            base.CreateNodeStructure(datastore, program);

            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, program, "FoundMonitors",
                                DataTypeIds.String, new VariableNodeExecuteable(getFoundMonitors, null), null,
                                true, VariableTypeIds.PropertyType, 0, null));
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, program, "Progress",
                                DataTypeIds.Float, new VariableNodeExecuteable(getProgress, null), null,
                                true, VariableTypeIds.PropertyType, -1, null));
        }
    }
}
