// Stand-in for a DRAVAVAN 1026 monitor speaking Modbus TCP (the device can't be had here): a
// register image made from the server's register-definition file, read with function 0x04,
// written with 0x10, the device id with 0x11; anything else answers 0x80|function.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ModBusCommunication;

namespace ModbusMonitor
{
    public class Monitor : IDisposable
    {
        private ushort[] m_image = new ushort[0x10000];
        private TcpListener m_listener;
        private List<TcpClient> m_clients = new List<TcpClient>();
        private ushort m_ccw;
        private ushort m_type;

        public int Port { get; private set; }

        /// <summary>
        /// Fills the image from the registers of regdef: a float holds its address + 0.5, a text
        /// its register name, a word (or hex) the low byte of its address in both bytes, bit
        /// patterns 0.
        /// </summary>
        public Monitor(string regdef, int port)
        {
            DRAVAVANModbusCCW ccw = new DRAVAVANModbusCCW(regdef, null);
            m_ccw = Convert.ToUInt16(ccw.CCWInfo.CCW, 16);
            m_type = Convert.ToUInt16(ccw.CCWInfo.Type, 16);
            foreach (ModBusRegister reg in ccw.Registers)
            {
                if (reg.Parent != null)
                    continue;
                switch (reg.Type)
                {
                    case "tfloat":
                        uint bits = BitConverter.ToUInt32(BitConverter.GetBytes(reg.Address + 0.5f), 0);
                        m_image[reg.Address] = (ushort)(ccw.CCWInfo.TrueBigEndian ? bits >> 16 : bits);
                        m_image[reg.Address + 1] = (ushort)(ccw.CCWInfo.TrueBigEndian ? bits : bits >> 16);
                        break;
                    case "tchar":
                        byte[] text = Encoding.ASCII.GetBytes(reg.Name);
                        for (int i = 0; i < reg.NumberOfRegisters * 2 && i < text.Length; i++)
                            m_image[reg.Address + i / 2] |= (ushort)(text[i] << (i % 2 == 0 ? 8 : 0));
                        break;
                    case "tword":
                    case "thex":
                        m_image[reg.Address] = (ushort)((reg.Address & 0xFF) * 0x0101);
                        break;
                }
            }
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            Thread accept = new Thread(Accept);
            accept.IsBackground = true;
            accept.Start();
        }

        public ushort this[int address]
        {
            get { lock (m_image) return m_image[address]; }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    lock (m_clients) m_clients.Add(client);
                    Thread serve = new Thread(() => Serve(client));
                    serve.IsBackground = true;
                    serve.Start();
                }
            }
            catch (Exception)
            {
                // listener stopped
            }
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int l = stream.Read(buffer, offset, count);
                if (l <= 0)
                    return false;
                offset += l;
                count -= l;
            }
            return true;
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    byte[] request = new byte[260];
                    while (ReadFully(stream, request, 0, 6))
                    {
                        int length = (request[4] << 8) | request[5];
                        if (length < 2 || length > request.Length - 6 || !ReadFully(stream, request, 6, length))
                            return;
                        byte[] pdu = Answer(request[7], request, 8, length - 2);
                        byte[] reply = new byte[7 + pdu.Length];
                        Array.Copy(request, 0, reply, 0, 4);
                        reply[4] = (byte)((pdu.Length + 1) >> 8);
                        reply[5] = (byte)(pdu.Length + 1);
                        reply[6] = request[6];
                        pdu.CopyTo(reply, 7);
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (Exception)
            {
                // connection closed
            }
        }

        /// <summary>
        /// The reply from the function code on, for the request data at offset.
        /// </summary>
        private byte[] Answer(byte function, byte[] data, int offset, int length)
        {
            int address = length >= 4 ? (data[offset] << 8) | data[offset + 1] : 0;
            int count = length >= 4 ? (data[offset + 2] << 8) | data[offset + 3] : 0;
            switch (function)
            {
                case 0x04:
                    if (length != 4 || count < 1 || count > 125 || address + count > m_image.Length)
                        return new byte[] { (byte)(function | 0x80), (byte)ModbusExceptions.MODBUS_ERR_ILLEGAL_DATA_ADDRESS };
                    byte[] read = new byte[2 + count * 2];
                    read[0] = function;
                    read[1] = (byte)(count * 2);
                    lock (m_image)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            read[2 + i * 2] = (byte)(m_image[address + i] >> 8);
                            read[3 + i * 2] = (byte)m_image[address + i];
                        }
                    }
                    return read;
                case 0x10:
                    if (length < 5 || count < 1 || data[offset + 4] != count * 2 || length != 5 + count * 2 || address + count > m_image.Length)
                        return new byte[] { (byte)(function | 0x80), (byte)ModbusExceptions.MODBUS_ERR_ILLEGAL_DATA_VALUE };
                    lock (m_image)
                    {
                        for (int i = 0; i < count; i++)
                            m_image[address + i] = (ushort)((data[offset + 5 + i * 2] << 8) | data[offset + 6 + i * 2]);
                    }
                    return new byte[] { function, data[offset], data[offset + 1], data[offset + 2], data[offset + 3] };
                case 0x11:
                    // ID text (16), type, hardware revision, serial number (4), update
                    // information (DRAVAVAN information bit), update version, CCW, baby board address
                    byte[] id = new byte[2 + 30];
                    id[0] = function;
                    id[1] = 30;
                    Encoding.ASCII.GetBytes("ModbusMonitor").CopyTo(id, 2);
                    byte[] fields = { (byte)(m_type >> 8), (byte)m_type, 0, 1, 0, 0, (byte)(Port >> 8), (byte)Port, 0x02, 2, (byte)(m_ccw >> 8), (byte)m_ccw, 0, 0 };
                    fields.CopyTo(id, 18);
                    return id;
            }
            return new byte[] { (byte)(function | 0x80), (byte)ModbusExceptions.MODBUS_ERR_ILLIGAL_FUNCTION };
        }

        public void Dispose()
        {
            m_listener.Stop();
            lock (m_clients)
            {
                foreach (TcpClient client in m_clients)
                    client.Close();
            }
        }
    }
}
