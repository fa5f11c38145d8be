/*
 * Holds the IO test's shared state. It includes the connect stopwatch, the sequence leap tracking,
 * and a queue that passes graph points from the receive thread to the UI timer. LoadGSDML fills
 * the map of input fields by name, and SetGraphField picks the field to plot from it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Diagnostics;
using Profinet;

using Profinet.DCP;
using Profinet.RT;

namespace ProfinetFirmware
{
    public partial class Main : Form
    {
        Stopwatch m_connectTime = new Stopwatch();
        int m_dravavan_max_sequence_leap = 0;
        ushort m_last_sequence_no = 0;
        bool m_first_sequence = true;
        /// <summary>
        /// Filled on the receive thread and drained on the UI thread, so it is a concurrent queue.
        /// </summary>
        ConcurrentQueue<GraphPoint> m_waiting_stream_data = new ConcurrentQueue<GraphPoint>();
        class DataField
        {
            public string Name;
            public int Position;
            public int Length;
            public Type Type;
            public DataField(string name, int pos, int length, Type t)
            {
                Name = name;
                Position = pos;
                Length = length;
                Type = t;
            }
        }
        class GraphPoint
        {
            public double TimeOffset;
            public double Data;
            public ushort SequenceNo;

            public GraphPoint(double t, double data, ushort sequence_no)
            {
                this.TimeOffset = t;
                this.Data = data;
                this.SequenceNo = sequence_no;
            }
        }
        DataField m_graphField = null;
        Dictionary<string, DataField> m_InputFields = new Dictionary<string, DataField>();
        /// <summary>
        /// A combo text that names no loaded field sets null, which stops plotting.
        /// </summary>
        private void SetGraphField()
        {
            string field = LogFieldCombo.Text;
            if(m_InputFields.ContainsKey(field))
            {
                m_graphField = m_InputFields[field];
                return;
            }
            m_graphField = null;
        }
    }
}
