/*
 * Publishes a DRAVAVAN1046 device on the server: register nodes from the monitor's register list,
 * an AuthorizeSetup method that forwards to the Modbus transport, and an OrbitResults object whose
 * variables are computed when read. CreateNodeStructure must run first, because it sets the root
 * node that GetTransducerIsWriteable resolves paths against and it builds the nested
 * OrbitCalculated. Reading any orbit variable except the timestamp goes through LoadOrbit, which
 * fetches the device's orbit buffer at most once per 200 ms, scales it and extends a running time
 * axis that StartOrbitMeasuring resets. Deleting removes only the nodes in the given datastore's
 * namespace.
 */
using System;
using System.Collections.Generic;
using Opc.Types;
using Opc.Utilities;
using ModBusCommunication;

namespace Opc.Driver.IxraFen
{
    /// <summary>
    /// Exposes the register nodes of a DRAVAVAN1046 device, plus an AuthorizeSetup method and an
    /// OrbitResults object fed from the device's orbit buffer.
    /// </summary>
    public class DRAVAVAN1046Specifiques : IMonitorSpecifiqueNodes, INodeStructureCreateable
    {
        private IxraFenMonitor m_monitor;
        private NodeId m_rootId;
        /// <summary>
        /// Built anew by each CreateNodeStructure and set back to null by DeleteNodeStructurer; it
        /// is null before the first create.
        /// </summary>
        private OrbitCalculated m_orbit;
        private string m_createdAtCCW;

        public string CreatedAtCCW { get { return m_createdAtCCW; } }
        public string CreatedAtType { get { return "DRAVAVAN1046"; } }

        /// <summary>
        /// Both connection properties check the monitor on every access, so a lost transport or CCW
        /// shows up as BadNotConnected at the moment of the call.
        /// </summary>
        private DRAVAVANModbusTransport m_modbus_transport
        {
            get
            {
                if (m_monitor.ModbusTransport == null) throw new OpcException("No connection", StatusCodes.BadNotConnected);
                return m_monitor.ModbusTransport;
            }
        }

        private DRAVAVANModbusCCW m_modbus_ccw
        {
            get
            {
                if (m_monitor.ModbusCCW == null) throw new OpcException("No ccw", StatusCodes.BadNotConnected);
                return m_monitor.ModbusCCW;
            }
        }

        public DRAVAVAN1046Specifiques(IxraFenMonitor monitor)
        {
            m_monitor = monitor;
        }

        private List<NodeId> m_createdNodes = new List<NodeId>();

        private Variant[] AuthorizeSetupMethod(Variant[] args)
        {
            // Exactly four inputs are required; a null array and a wrong count get the same
            // status.
            if (args == null || args.Length != 4) throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            string authCHFNo, authCHFVersion, authCHTNo, authCHTVersion;
            // Each input is turned into a string, in the order CHF number, CHF version, CHT
            // number, CHT version, which matches the argument list registered in
            // CreateNodeStructure.
            try
            {
                authCHFNo = args[0].ToString();
                authCHFVersion = args[1].ToString();
                authCHTNo = args[2].ToString();
                authCHTVersion = args[3].ToString();
            }
            catch (Exception)
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }
            // Any failure here, including the BadNotConnected thrown by the transport or CCW
            // property, reaches the client as BadInternalError. On success, the boolean returned
            // by the device call becomes the single output argument.
            try
            {
                bool result = m_modbus_transport.Functions.AuthorizeSetup(m_modbus_ccw, authCHFNo, authCHFVersion, authCHTNo, authCHTVersion, m_monitor.MonitorConfiguration.Retries);
                return new Variant[] { new Variant(result) };
            }
            catch (Exception)
            {
                throw new OpcException("Error during function", StatusCodes.BadInternalError);
            }

        }

        /// <summary>
        /// Reads the TransducerMounted node of the given page under the root set by
        /// CreateNodeStructure. For example, page_no 2 resolves
        /// "HardwareIdentity/Page2/TransducerMounted".
        /// </summary>
        public bool GetTransducerIsWriteable(int page_no)
        {
            // The Good status and the year-1 timestamp are only starting values; the code relies
            // on ReadNodeValues updating this same object, which is why its StatusCode is checked
            // afterwards.
            DataValueEx transducerVal = new DataValueEx(m_monitor.MasterDataStore.TranslatePath(m_rootId, "HardwareIdentity/Page" + page_no + "/TransducerMounted"), AttributeIds.Value, null, StatusCodes.Good, new DateTime(1, 1, 1));
            m_monitor.ReadNodeValues(new DataValueEx[] { transducerVal }, 0);
            if (transducerVal.StatusCode != StatusCodes.Good) return false;
            // A failed read gives false. Otherwise a value of 3 gives false and a value of 4 or
            // more gives true.
            if (transducerVal.Value.ToUInt16() < 4) return false;
            return true;
        }

        public void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
        {
            m_rootId = parentNode;
            m_createdAtCCW = m_monitor.CCW;
            // The register nodes are created before the path lookup below, because
            // MeasurementResults has to resolve under the root before the orbit object can be
            // placed under it.
            m_createdNodes.AddRange(m_monitor.CreateCCWNodes(m_modbus_ccw.Registers));
            NodeId measResultId = m_monitor.MasterDataStore.TranslatePath(m_rootId, "MeasurementResults");
            m_orbit = new OrbitCalculated(m_monitor);
            // The monitor itself is passed as the datastore, so the orbit nodes land in the
            // monitor's namespace.
            m_orbit.CreateNodeStructure(m_monitor, measResultId);

            // Created last; the delegate binds AuthorizeSetupMethod, and the returned ids join the
            // same list, so the method node is deleted with the register nodes.
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(m_monitor, m_rootId, "AuthorizeSetup", new Argument[] { new Argument("CHFNo", DataTypeIds.String), new Argument("CHFVersion", DataTypeIds.String), new Argument("CHTNo", DataTypeIds.String), new Argument("CHTVersion", DataTypeIds.String) }, new Argument[] { new Argument("success", DataTypeIds.Boolean) }, new MethodNodeExecuteable(AuthorizeSetupMethod), null));
        }

        public void DeleteNodeStructurer(IDataStore datastore)
        {
            datastore.DeleteNodes(m_createdNodes.FindAll(delegate(NodeId elements) { return elements.Namespace == datastore.Namespace; }), true);
            m_createdNodes.RemoveAll(delegate(NodeId elements) { return elements.Namespace == datastore.Namespace; });
            // The orbit helper keeps its own id list, so it has to be deleted separately. It is
            // then dropped so that the next create starts with a fresh time offset and no cached
            // orbit.
            if (m_orbit != null) m_orbit.DeleteNodeStructurer(datastore);
            m_orbit = null;
        }

        /// <summary>
        /// Holds the last orbit buffer read from the device and serves its scaled values through an
        /// OrbitResults object node. Every variable getter except the timestamp first calls
        /// LoadOrbit.
        /// </summary>
        private class OrbitCalculated : INodeStructureCreateable
        {
            private IxraFenMonitor m_monitor;
            private List<NodeId> m_createdNodes = new List<NodeId>();
            private OrbitStruct m_lastOrbit;
            private ModBusRegister[] m_reg;
            /// <summary>
            /// Starts at the minimum date so the first LoadOrbit is never throttled. It only moves
            /// forward when a buffer that has samples is accepted.
            /// </summary>
            private DateTime m_lastOrbitTimestamp = new DateTime(1, 1, 1);
            private DRAVAVANModbusTransport.OrbitScaled m_lastOrbitScaled;
            /// <summary>
            /// End of the time axis built so far: the time of the last sample of the previous
            /// accepted buffer, or 0 after StartOrbitMeasuring, which marks the next buffer as a
            /// fresh start.
            /// </summary>
            private float m_timeOffset;
            private float[] m_sampleX;

            private DRAVAVANModbusTransport m_modbus_unit
            {
                get
                {
                    if (m_monitor.ModbusTransport == null) throw new OpcException("No connection", StatusCodes.BadNotConnected);
                    return m_monitor.ModbusTransport;
                }
            }

            public OrbitCalculated(IxraFenMonitor monitor)
            {
                m_monitor = monitor;
                // A single register that describes the orbit buffer; its Storage name is also what
                // MassStorageRelease is given after each accepted read.
                m_reg = new ModBusRegister[1];
                m_reg[0] = new ModBusRegister();
                m_reg[0].Type = "tpch1046c070x_orbit_buffer";
                m_reg[0].Storage = "Orbit1234";
            }


            /// <summary>
            /// Any read failure is thrown and reaches the client through the variable getter that
            /// triggered it. An empty buffer keeps the previous data and leaves the timestamp
            /// unchanged, so the next call reads the device again without waiting.
            /// </summary>
            private void LoadOrbit(int retries)
            {
                // Throttle: a client reading Ch1 to Ch4 and the trigger nodes in one batch within
                // 200 ms of the last accepted load gets values from that same buffer instead of a
                // new device read for each node.
                if ((DateTime.Now - m_lastOrbitTimestamp).TotalMilliseconds < 200) return;

                m_modbus_unit.ReadRegisters(m_reg, retries);
                if (m_reg[0].LastRead == null || m_reg[0].LastRead.Error != null || m_reg[0].LastRead.Value == null) throw new OpcException("Couldn't fetch orbit", StatusCodes.BadNoCommunication);
                if (((OrbitStruct)m_reg[0].LastRead.Value).NoOffValidSamples == 0) return;
                m_lastOrbit = ((OrbitStruct)m_reg[0].LastRead.Value);
                m_lastOrbitTimestamp = DateTime.Now;
                // The storage is released once the buffer is held in m_lastOrbit. Scaling must
                // come before CalculateOrbitTriggers, which fills trigger data into the scaled
                // result.
                m_modbus_unit.MassStorageRelease(m_reg[0].Storage, 0);
                m_modbus_unit.ScaleOrbit(m_lastOrbit, out m_lastOrbitScaled);
                m_modbus_unit.CalculateOrbitTriggers(m_lastOrbit, ref m_lastOrbitScaled);

                if (m_lastOrbitScaled.Ch1Samples != null && m_lastOrbitScaled.Ch1Samples.Length > 0)
                {
                    m_sampleX = new float[m_lastOrbitScaled.Ch1Samples.Length];
                    // The time axis continues from the previous buffer. Example: at 1000 Hz, with
                    // SampleAfterTrigTime 0.002 and 3 samples, the first load after a reset gives
                    // times 0.002, 0.003 and 0.004, and the offset becomes 0.004. The next such
                    // buffer moves the offset to 0.004 + 0.001 - 0.002 = 0.003, giving times
                    // 0.005, 0.006 and 0.007, which is one sample period after the last time.
                    if (m_timeOffset != 0) m_timeOffset += (1.0f / m_lastOrbit.SamplingFrequency) - m_lastOrbitScaled.SampleAfterTrigTime;
                    float s = (1.0f / m_lastOrbit.SamplingFrequency);
                    for (int i = 0; i < m_sampleX.Length; i++)
                    {
                        m_sampleX[i] = m_timeOffset + m_lastOrbitScaled.SampleAfterTrigTime + (i * s);
                    }
                    // Trigger times are shifted by the same offset as the samples, so both share
                    // one axis.
                    for (int i = 0; i < m_lastOrbitScaled.TriggersX.Length; i++)
                    {
                        m_lastOrbitScaled.TriggersX[i] = m_timeOffset + m_lastOrbitScaled.TriggersX[i];
                    }
                    // Must run after the sample and trigger times are computed, because it
                    // replaces the offset those loops used.
                    m_timeOffset = m_sampleX[m_sampleX.Length - 1];
                }
                else
                {
                    // No channel-1 samples: ChSampleTimes reads as null, and the offset is left
                    // unchanged.
                    m_sampleX = null;
                }

            }

            /// <summary>
            /// Sets the recording mode and the ramp-test flag, then starts recording on the device.
            /// A null array, missing entries or inputs that fail to convert all give
            /// BadArgumentsMissing.
            /// </summary>
            private Variant[] StartOrbitMeasuring(Variant[] args)
            {
                ushort new_recording_mode;
                bool new_ramp_test;
                try
                {
                    new_recording_mode = args[0].ToUInt16();
                    new_ramp_test = args[1].ToBoolean();
                }
                catch (Exception)
                {

                    throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
                }

                // These paths resolve under the monitor's RootNodeId, not under the
                // MeasurementResults parent of this object.
                NodeId recordingModeNode = m_monitor.MasterDataStore.TranslatePath(m_monitor.RootNodeId, "OrbitAndFFTsetup/RecordingMode");
                NodeId rampTestNode = m_monitor.MasterDataStore.TranslatePath(m_monitor.RootNodeId, "OrbitAndFFTsetup/RecordingControlWrite/StartRampTest");
                NodeId recordingNode = m_monitor.MasterDataStore.TranslatePath(m_monitor.RootNodeId, "OrbitAndFFTsetup/RecordingControlWrite/StartRecording");
                m_monitor.MasterDataStore.WriteNodeAttribute(recordingModeNode, AttributeIds.Value, new_recording_mode);
                m_monitor.MasterDataStore.WriteNodeAttribute(rampTestNode, AttributeIds.Value, new_ramp_test);
                // StartRecording is written last, so the mode and ramp flag are already set when
                // recording starts.
                m_monitor.MasterDataStore.WriteNodeAttribute(recordingNode, AttributeIds.Value, true);
                // Resetting the offset makes the next loaded buffer begin its time axis at
                // SampleAfterTrigTime instead of continuing the previous run.
                m_timeOffset = 0;

                // Returns no output arguments, which matches the null output list used when the
                // method node is created.
                return null;
            }

            /// <summary>
            /// Does not call LoadOrbit, so reading the timestamp never touches the device. It
            /// reports when the current data was accepted.
            /// </summary>
            private DataValue getLastOrbitTimestamp(Dictionary<string, object> user_args)
            {
                return new DataValue(new Variant(m_lastOrbitTimestamp));
            }

            private DataValue getProbeAngles(Dictionary<string, object> user_args)
            {
                LoadOrbit(m_monitor.MonitorConfiguration.Retries);
                return new DataValue(new Variant(m_lastOrbitScaled.ProbeAngles));
            }

            private DataValue getSpeedRPM(Dictionary<string, object> user_args)
            {
                LoadOrbit(m_monitor.MonitorConfiguration.Retries);
                return new DataValue(new Variant(m_lastOrbitScaled.SpeedRPM));
            }

            private DataValue getAbsMax(Dictionary<string, object> user_args)
            {
                LoadOrbit(m_monitor.MonitorConfiguration.Retries);
                return new DataValue(new Variant(m_lastOrbitScaled.AbsMax));
            }

            private DataValue getScalarBand(Dictionary<string, object> user_args)
            {
                LoadOrbit(m_monitor.MonitorConfiguration.Retries);
                return new DataValue(new Variant(m_lastOrbit.ScalarBand));
            }

            private DataValue getProcess(Dictionary<string, object> user_args)
            {
                LoadOrbit(m_monitor.MonitorConfiguration.Retries);
                return new DataValue(new Variant(m_lastOrbit.Process));
            }


            private DataValue getSamplesX(Dictionary<string, object> user_args)
            {
                LoadOrbit(m_monitor.MonitorConfiguration.Retries);
                return new DataValue(new Variant(m_sampleX));
            }

            private DataValue getCh1SamplesScaled(Dictionary<string, object> user_args)
            {
                LoadOrbit(m_monitor.MonitorConfiguration.Retries);
                return new DataValue(new Variant(m_lastOrbitScaled.Ch1Samples));
            }

            private DataValue getCh2SamplesScaled(Dictionary<string, object> user_args)
            {
                LoadOrbit(m_monitor.MonitorConfiguration.Retries);
                return new DataValue(new Variant(m_lastOrbitScaled.Ch2Samples));
            }

            private DataValue getCh3SamplesScaled(Dictionary<string, object> user_args)
            {
                LoadOrbit(m_monitor.MonitorConfiguration.Retries);
                return new DataValue(new Variant(m_lastOrbitScaled.Ch3Samples));
            }

            private DataValue getCh4SamplesScaled(Dictionary<string, object> user_args)
            {
                LoadOrbit(m_monitor.MonitorConfiguration.Retries);
                return new DataValue(new Variant(m_lastOrbitScaled.Ch4Samples));
            }

            private DataValue getTriggersXScaled(Dictionary<string, object> user_args)
            {
                LoadOrbit(m_monitor.MonitorConfiguration.Retries);
                return new DataValue(new Variant(m_lastOrbitScaled.TriggersX));
            }

            private DataValue getTriggersYScaled(Dictionary<string, object> user_args)
            {
                LoadOrbit(m_monitor.MonitorConfiguration.Retries);
                return new DataValue(new Variant(m_lastOrbitScaled.TriggersY));
            }

            /// <summary>
            /// Creates the OrbitResults object under the given parent, then one method and twelve
            /// variables on it, each bound to a getter above. Every id goes into this helper's own
            /// list for DeleteNodeStructurer.
            /// </summary>
            public void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
            {
                NodeId orbitObject = NodeStructureCreator.CreateObjectNode(datastore, parentNode, "OrbitResults", new ObjectNodeExecuteable(this), ObjectTypeIds.BaseObjectType, null);
                m_createdNodes.Add(orbitObject);

                m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(datastore, orbitObject, "StartOrbitMeasuring", new Argument[] { new Argument("RecordingMode", DataTypeIds.UInt16), new Argument("RampTest", DataTypeIds.Boolean) }, null, new MethodNodeExecuteable(StartOrbitMeasuring), null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, orbitObject, "OrbitTimestamp", DataTypeIds.DateTime, new VariableNodeExecuteable(getLastOrbitTimestamp, null), null, true, VariableTypeIds.PropertyType, -1, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, orbitObject, "ProbeAngles", DataTypeIds.Float, new VariableNodeExecuteable(getProbeAngles, null), null, true, VariableTypeIds.PropertyType, 0, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, orbitObject, "SpeedRPM", DataTypeIds.Float, new VariableNodeExecuteable(getSpeedRPM, null), null, true, VariableTypeIds.PropertyType, -1, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, orbitObject, "AbsMax", DataTypeIds.Float, new VariableNodeExecuteable(getAbsMax, null), null, true, VariableTypeIds.PropertyType, -1, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, orbitObject, "ScalarBand", DataTypeIds.Float, new VariableNodeExecuteable(getScalarBand, null), null, true, VariableTypeIds.PropertyType, 0, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, orbitObject, "Process", DataTypeIds.Float, new VariableNodeExecuteable(getProcess, null), null, true, VariableTypeIds.PropertyType, 0, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, orbitObject, "Ch1Samples", DataTypeIds.Float, new VariableNodeExecuteable(getCh1SamplesScaled, null), null, true, VariableTypeIds.PropertyType, 0, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, orbitObject, "Ch2Samples", DataTypeIds.Float, new VariableNodeExecuteable(getCh2SamplesScaled, null), null, true, VariableTypeIds.PropertyType, 0, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, orbitObject, "Ch3Samples", DataTypeIds.Float, new VariableNodeExecuteable(getCh3SamplesScaled, null), null, true, VariableTypeIds.PropertyType, 0, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, orbitObject, "Ch4Samples", DataTypeIds.Float, new VariableNodeExecuteable(getCh4SamplesScaled, null), null, true, VariableTypeIds.PropertyType, 0, null));
                // The names published here differ from the getter names: ChSampleTimes is served
                // by getSamplesX, ChTriggerSamples by the Y triggers, and ChTriggerTimes by the
                // offset-shifted X triggers.
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, orbitObject, "ChSampleTimes", DataTypeIds.Float, new VariableNodeExecuteable(getSamplesX, null), null, true, VariableTypeIds.PropertyType, 0, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, orbitObject, "ChTriggerSamples", DataTypeIds.Float, new VariableNodeExecuteable(getTriggersYScaled, null), null, true, VariableTypeIds.PropertyType, 0, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, orbitObject, "ChTriggerTimes", DataTypeIds.Float, new VariableNodeExecuteable(getTriggersXScaled, null), null, true, VariableTypeIds.PropertyType, 0, null));

            }

            /// <summary>
            /// As in the outer class, only ids in this datastore's namespace are deleted and
            /// forgotten.
            /// </summary>
            public void DeleteNodeStructurer(IDataStore datastore)
            {
                datastore.DeleteNodes(m_createdNodes.FindAll(delegate(NodeId elements) { return elements.Namespace == datastore.Namespace; }), true);
                m_createdNodes.RemoveAll(delegate(NodeId elements) { return elements.Namespace == datastore.Namespace; });
            }
        }
    }
}
