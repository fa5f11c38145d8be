/*
 * Builds Modbus TCP request frames for register reads and writes, device identification, firmware
 * info, firmware flashing and mass-storage access, then sends them and checks the replies. Each
 * public method takes the next value of m_msgcounter as the transaction id and writes it
 * big-endian into bytes 0-1. It then calls TransmitModBusMessage, which does the write and read
 * inside m_port.DoSequence. ReceiveModBusResponseMessage gathers the 6-byte header first and then
 * the number of bytes the header announces. Back in the caller, the echoed transaction id is
 * compared with the one sent, and the payload is cut out by a fixed offset.
 */
using System;
using System.Linq;
using System.IO;
using System.IO.Ports;
using System.Diagnostics;
using System.Threading;
using DRAVAVAN.ServerSettings;

namespace ModBusCommunication
{
    public class ModBusTcpProtocol : ModBusProtocol
    {
        /// <summary>
        /// Shared by every request as the transaction id source. Being a ushort, it wraps from
        /// 65535 to 0 in the default unchecked context. It is only compared against the echo in the
        /// reply.
        /// </summary>
        private ushort m_msgcounter = 0;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="comdevice">Transport to be used</param>
        /// <param name="monitoraddress">Address of monitor</param>
        /// <param name="response_timeout">time be awaition before complete response message</param>
        /// <param name="true_big_endian">true if true big endian</param>
        public ModBusTcpProtocol(IOpcTransport comdevice, byte monitoraddress, int response_timeout, bool true_big_endian)
            : base(comdevice, monitoraddress,response_timeout, true_big_endian)
        {
        }

        /// <summary>
        /// Read the vendor, product code etc. from device
        /// </summary>
        /// <returns>[UnitType_H(2),UnitType_L(2),ProductCode(2),MajorMinorRevision(1),VendorURL(up to 15),ProductName(up to 20),ModelName(up to 7),UserApplicationName(up to 16)]</returns>
        public override byte[] GetDeviceId()
        {
            ushort msgId = (ushort)(++m_msgcounter);
            // The length field 0x0002 counts only the unit id and the function byte that follow
            // it.
            byte[] msg = new byte[]{(byte)((msgId & 0xFF00) >> 8), (byte)(msgId & 0xFF),
                    (byte)0x00, (byte)0x00,
                    (byte)0x00, (byte)0x02,
                    (byte)m_monitoraddress,
                    (byte)ModbusCommands.MODBUS_CMD_ID};
            
            DateTime source;
            byte[] response = TransmitModBusMessage(msg, out source);
            if (response == null || response.Length < 6)
                throw new IOException("No correct ModbusTcp message received");

            if (response[0] != (byte)((msgId & 0xFF00) >> 8) || response[1] != (byte)(msgId & 0xFF))
                throw new IOException("Not correct message id recieved");

            // The payload is the announced length minus 3, starting at offset 9. For example, a
            // length of 21 yields 18 bytes taken from response[9] onward. The subtraction produces
            // an int, so Math.Max turns a length below 3 into an empty array. The length-3 reply
            // synthesised for unit 0 also comes out empty.
            byte[] retval = new byte[Math.Max((ushort)((response[4] << 8) | response[5])-3, 0)];

            Array.Copy(response, 9, retval, 0, retval.Length);
            return retval;
        }

        /// <summary>
        /// Sends one block of firmware data in one of two layouts, selected by oldVersion. Both
        /// layouts end with a one-byte data count followed by the data. The reply is checked only
        /// for the echoed transaction id, and its payload is discarded.
        /// </summary>
        public override void FlashFWBlock(Boolean oldVersion, byte descr, byte subIndex, ushort segment, ushort chtNo, ushort chtVersion, byte[] data)
        {
            ushort msgId = (ushort)(++m_msgcounter);
            if (data == null)
                data = new byte[0];
            // The count is written into a single byte, so 255 is the most that one block can
            // carry.
            if (data.Length > 255)
                throw new ArgumentException("Too much data");


            byte[] response = null;
            if (oldVersion)
            {
                // Bytes 2-3 stay zero from allocation. That gives protocol id 0.
                byte[] msg = new byte[13 + data.Length];
                    msg[0] = (byte)((msgId & 0xFF00) >> 8);
                    msg[1] = (byte)(msgId & 0xFF);
                    // This is 7 bytes (unit, function, descr, subIndex, segment(2), length) plus
                    // the data. For 255 bytes that is 262, so it is split over bytes 4 and 5.
                    msg[4] = (byte)(((7 + data.Length) >> 8) & 0xFF);
                    msg[5] = (byte)((7 + data.Length) & 0xFF);
                    msg[6] = m_monitoraddress;
                    msg[7] = (byte)ModbusCommands.MODBUS_CMD_FLASH_VERSION1;
                    msg[8] = descr;
                    msg[9] = subIndex;
                    msg[10] = (byte)((segment >> 8) & 0xFF);
                    msg[11] = (byte)(segment & 0xFF);
                    msg[12] = (byte)data.Length;
            
                    DateTime source;
                    for (int i = 0; i < data.Length; i++)
                        msg[13 + i] = data[i];

                    response = TransmitModBusMessage(msg, out source);
            }
            else
            {

                // The newer layout adds chtNo and chtVersion, which gives 11 bytes after the
                // length field and a 17-byte prefix. For example, 100 data bytes give a length of
                // 111 and a 117-byte frame.
                byte[] msg = new byte[17 + data.Length];
                msg[0] = (byte)((msgId & 0xFF00) >> 8);
                msg[1] = (byte)(msgId & 0xFF);
                msg[4] = (byte)(((11 + data.Length) >> 8) & 0xFF);
                msg[5] = (byte)((11 + data.Length) & 0xFF);
                msg[6] = m_monitoraddress;
                msg[7] = (byte)ModbusCommands.MODBUS_CMD_FLASH_VERSION2;
                msg[8] = descr;
                msg[9] = subIndex;
                msg[10] = (byte)((segment >> 8) & 0xFF);
                msg[11] = (byte)(segment & 0xFF);
                msg[12] = (byte)((chtNo >> 8) & 0xFF);
                msg[13] = (byte)(chtNo & 0xFF);
                msg[14] = (byte)((chtVersion >> 8) & 0xFF);
                msg[15] = (byte)(chtVersion & 0xFF);
                msg[16] = (byte)data.Length;
            
                DateTime source;
                for (int i = 0; i < data.Length; i++)
                    msg[17 + i] = data[i];

                response = TransmitModBusMessage(msg, out source);            
            }

            if (response == null || response.Length < 6)
                throw new IOException("No correct ModbusTcp message received");

            if (response[0] != (byte)((msgId & 0xFF00) >> 8) || response[1] != (byte)(msgId & 0xFF))
                throw new IOException("Not correct message id recieved");
        }

        public override byte[] GetDeviceFWInfo(byte target)
        {
            ushort msgId = (ushort)(++m_msgcounter);

            // The length 0x0003 covers the unit id, the function byte and the target byte.
            byte[] msg = new byte[] { 
                    (byte)((msgId & 0xFF00) >> 8), (byte)(msgId & 0xFF), 
                    0x00, 0x00, 
                    0x00, 0x03,  
                    m_monitoraddress,
                    (byte)ModbusCommands.MODBUS_CMD_DEVICEFWINFO, 
                    target};
            DateTime source;
            byte[] response = TransmitModBusMessage(msg, out source);
            if (response == null || response.Length < 6)
                throw new IOException("No correct ModbusTcp message received");

            if (response[0] != (byte)((msgId & 0xFF00) >> 8) || response[1] != (byte)(msgId & 0xFF))
                throw new IOException("Not correct message id recieved");

            // The payload starts at offset 10 and is the length minus 4, so it skips the unit id,
            // the function byte and two further bytes. For example, a length of 12 yields 8 bytes.
            // A length below 4 yields an empty array.
            byte[] retval = new byte[Math.Max((ushort)((response[4] << 8) | response[5])-4, 0)];

            Array.Copy(response, 10, retval, 0, retval.Length);
            return retval;
        }

        /// <summary>
        /// Get one or more register or as much as fits inside one message and return these
        /// </summary>
        /// <param name="registeraddr">The first register address to read</param>
        /// <param name="numregisters">Reading numregisters after each other</param>
        /// <param name="source">the DateTime stamp from when the data was read</param>
        /// <returns>The register data as bytes</returns>
        public override byte[] GetRegister(int registeraddr, int numregisters, out DateTime source)
        {
            // Modbus allows at most 125 registers in one read, so larger requests go to
            // GetManyRegisters instead.
            if (numregisters > 125)
                return GetManyRegisters(registeraddr, numregisters, out source);
            Trace.WriteLine("MB read: " + registeraddr.ToString("X4") + " - " + numregisters.ToString(), null);
            ushort msgId = (ushort)(++m_msgcounter);
            // The length 6 covers the unit id, the function byte, a 2-byte start address and a
            // 2-byte register count, all big-endian.
            byte[] msg = new byte[] { (byte)((msgId & 0xFF00) >> 8), (byte)(msgId & 0xFF),
                (byte)0x00, (byte)0x00,
                (byte)0x00, (byte)0x06,
                (byte)m_monitoraddress,
                (byte)ModbusCommands.MODBUS_CMD_READINPUTREGISTERS,
                (byte)((registeraddr >> 8)&0xFF), (byte)(registeraddr & 0xFF),
                (byte)((numregisters >> 8)&0xFF), (byte)(numregisters & 0xFF)};
            byte[] response = TransmitModBusMessage(msg, out source);

            if (response == null || response.Length < 6)
                throw new IOException("No correct ModbusTcp message received");

            if (response[0] != (byte)((msgId & 0xFF00) >> 8) || response[1] != (byte)(msgId & 0xFF))
                throw new IOException("Not correct message id recieved");

            // The length minus 3 drops the unit id, the function byte and the byte count, so the
            // register data starts at offset 9. For example, reading 10 registers gives a length
            // of 23 and returns 20 bytes.
            byte[] retval = new byte[Math.Max((ushort)((response[4] << 8) | response[5])-3, 0)];

            Array.Copy(response, 9, retval, 0, retval.Length);
            return retval;
        }

        protected override byte[] TransmitModBusMessage(byte[] message, out DateTime source)
        {
            byte[] ret = null;
            // This value is kept as the timestamp when no response is read, as on the unit-0 path.
            DateTime _source = new DateTime(1,1,1);
            // The write and the read run as one sequence on the transport. Results leave through
            // the captured ret and _source, because an out parameter cannot be used inside a
            // lambda.
            m_port.DoSequence(dummy =>
            {
                if (m_port == null)
                    throw new IOException("Connection closed");
                
                
                // Discarding unread input first keeps a late reply to an earlier request from
                // being read as the answer to this one.
                m_port.FlushRead();

                if(m_port.Write(message, 0, message.Length) < message.Length)
                    throw new IOException("Couldn't write message");

                // Unit 0 is the Modbus broadcast address, so no reply is read. The code waits out
                // the timeout, flushes any stray bytes, and builds a reply that echoes the
                // transaction id and the function with length 3. The callers' length and id checks
                // then pass.
                if (message[6] == 0)
                { // no slave no answer expected
                    Thread.Sleep(m_MessageTimeout);
                    m_port.FlushRead();
                    ret = new byte[]{
                        message[0], message[1], 
                        message[2], message[3], 
                        (byte)0x00, (byte)0x03,  
                        message[6],
                        message[7], 0x00};
                    return;
                }

                // The 2048-byte buffer sets the limit that ReceiveModBusResponseMessage enforces
                // on the announced length.
                ret = new byte[2048];
                int l = ReceiveModBusResponseMessage(ref ret, 0, out _source);
                // A zero or negative count means the read returned no data before the header or
                // body was complete.
                if (l <= 0) throw new IOException("Couldn't fetch modbus message: " + l);

                // The unit id and function byte of the reply must match the request. An exception
                // reply has its function byte changed with bit 7 set, but it has already been
                // thrown as an exception during receive.
                if (ret[6] != message[6])
                    throw new IOException("Wrong addressed message");

                if (ret[7] != message[7])
                    throw new IOException("Wrong function in message");

            }, null);
            source = _source;
            return ret;
        }

        protected override int ReceiveModBusResponseMessage(ref byte[] buffer, int offset, out DateTime source)
        {
            // c counts the bytes received so far, including the header.
            int l = 0, c = 0;
            source = DateTime.Now;
            // read header
            while (c < 6)
            {
                // Each read asks only for the header bytes still missing, so partial reads are
                // joined until all 6 are present.
                l = m_port.Read(ref buffer, offset + c, 6 - c, m_MessageTimeout, out source);
                if (l <= 0)
                { // nothing read
                    Trace.TraceWarning("Modbus didn't fetch any data: " + l);
                    return l;
                }
                c += l;
            }
            // Bytes 2-3 carry the protocol identifier, which must be 0 for Modbus TCP.
            if (buffer[offset + 2] != 0 || buffer[offset + 3] != 0)
                throw new IOException("Wrong protocol identifier");
            ushort remaininglength = (ushort)((buffer[offset + 4] << 8) | buffer[offset + 5]);
            // With offset 0 and the 2048-byte buffer, the announced length may be at most 2042.
            if (remaininglength > buffer.Length - offset - 6)
                throw new IOException("Message length exceeds receive buffer");

            // Reads continue until the header plus the announced length are in the buffer. For
            // example, a length of 7 stops at c = 13.
            while (c < remaininglength + 6)
            {
                l = m_port.Read(ref buffer, offset + c, remaininglength - (c - 6), m_MessageTimeout, out source);
                if (l <= 0)
                {
                    string mssg = "Couldn't fetch whole mb message (length: " + c + "): ";
                    for (int i = 0; i < c; i++)
                        mssg += buffer[offset + i].ToString("X2");
                    Trace.TraceWarning(mssg);
                    // The non-positive count is passed back, and TransmitModBusMessage turns it
                    // into an exception.
                    return l;
                }
                c += l;
            }
            // At least the unit id and the function byte must follow the header.
            if (remaininglength < 2)
                throw new IOException("This is not a valid response");

            // Modbus exception response detection
            if ((buffer[offset + 7] & 0x80) != 0) // if msb is modified there was an exception
                throw new IOException("An error was reported by the monitor on address " + m_monitoraddress + ":\r\n "
                    + "ModBus report: \"" + GetErrorMessage(buffer[offset + 8]) + "\" ( Code: " + buffer[offset + 8].ToString() + " )\r\n");


            // The returned count includes the 6-byte header, not just the payload.
            return c;
        }

        /// <summary>
        /// Builds a fixed 13-byte frame with length 7. The 7 bytes are the unit id, the function,
        /// the command, dspBlock, a 2-byte type and a final zero byte. The function byte is
        /// selected the same way as in FlashFWBlock.
        /// </summary>
        public override void SetMonitorFWState(bool oldVersion, byte command, byte dspBlock, ushort type)
        {
            ushort msgId = (ushort)(++m_msgcounter);
            byte[] msg = new byte[13];
            msg[0] = (byte)((msgId & 0xFF00) >> 8);
            msg[1] = (byte)(msgId & 0xFF);
            msg[2] = 0x00;
            msg[3] = 0x00;
            msg[4] = 0x00;
            msg[5] = 0x07;
            msg[6] = m_monitoraddress;
            msg[7] = oldVersion ? (byte)ModbusCommands.MODBUS_CMD_FLASH_VERSION1 : (byte)ModbusCommands.MODBUS_CMD_FLASH_VERSION2;
            msg[8] = command;

            msg[9] = dspBlock;
            msg[10] = (byte)((type >> 8) & 0xFF);
            msg[11] = (byte)(type & 0xFF);
            msg[12] = (byte)0; // this has to be 0 because we don't want to restart
            DateTime source;
            byte[] response = TransmitModBusMessage(msg, out source);

            if (response == null || response.Length < 6)
                throw new IOException("No correct ModbusTcp message received");

            if (response[0] != (byte)((msgId & 0xFF00) >> 8) || response[1] != (byte)(msgId & 0xFF))
                throw new IOException("Not correct message id recieved");
        }

        public override void SetRegister(int registeraddr, int numregisters, byte[] data)
        {
            Trace.WriteLine("MB write: " + registeraddr.ToString("X4") + " - " + numregisters.ToString(), null);
            ushort msgId = (ushort)(++m_msgcounter);
            // The frame is 13 bytes of header plus 2 bytes per register. For example, 3 registers
            // give a 19-byte frame with a length field of 13.
            byte[] msg = new byte[13 + numregisters * 2];
            msg[0] = (byte)((msgId & 0xFF00) >> 8);
            msg[1] = (byte)(msgId & 0xFF);
            msg[2] = (byte)0x00;
            msg[3] = (byte)0x00;
            msg[4] = (byte)0x00;
            // Only the low byte of the length is written, and msg[4] stays 0.
            msg[5] = (byte)(7 + numregisters * 2);
            msg[6] = m_monitoraddress;
            msg[7] = (byte)ModbusCommands.MODBUS_CMD_PRESETMULTIPLEREGS;
            msg[8] = (byte)((registeraddr >> 8) & 0xFF);
            msg[9] = (byte)(registeraddr & 0xFF);
            msg[10] = (byte)((numregisters >> 8) & 0xFF);
            msg[11] = (byte)(numregisters & 0xFF);
            msg[12] = (byte)(numregisters * 2);
            // The loop bound is read back from msg[12], so numregisters * 2 bytes are taken from
            // data. data must therefore hold at least that many bytes.
            for (int i = 0; i < msg[12]; i++)
                msg[13 + i] = data[i];

            DateTime source;
            byte[] response = TransmitModBusMessage(msg, out source);

            if (response == null || response.Length < 6)
                throw new IOException("No correct ModbusTcp message received");

            if (response[0] != (byte)((msgId & 0xFF00) >> 8) || response[1] != (byte)(msgId & 0xFF))
                throw new IOException("Not correct message id recieved");
        }

        public override byte[] GetMassStorage(MassStorageStorage storage, MassStorageCommand command, short partNo, out DateTime source)
        {
            ushort msgId = (ushort)(++m_msgcounter);
            // The length 6 covers the unit id, the function, the storage byte, a 2-byte part
            // number and the command byte.
            byte[] msg = new byte[] { (byte)((msgId & 0xFF00) >> 8), (byte)(msgId & 0xFF),
                (byte)0x00, (byte)0x00,
                (byte)0x00, (byte)0x06,
                (byte)m_monitoraddress,
                (byte)ModbusCommands.MODBUS_CMD_MASSSTORAGE,
                (byte)storage,
                (byte)((partNo >> 8) & 0xFF), 
                (byte)(partNo & 0xFF), 
                (byte)command };
            
            byte[] response = TransmitModBusMessage(msg, out source);

            if (response == null || response.Length < 6)
                throw new IOException("No correct ModbusTcp message received");

            if (response[0] != (byte)((msgId & 0xFF00) >> 8) || response[1] != (byte)(msgId & 0xFF))
                throw new IOException("Not correct message id recieved");

            // Unlike the other readers, this takes the full announced length starting at offset 6.
            // The result therefore begins with the unit id and the function byte. For example, a
            // length of 20 returns 20 bytes starting with those two.
            byte[] retval = new byte[(ushort)((response[4] << 8) | response[5])];

            Array.Copy(response, 6, retval, 0, retval.Length);
            return retval;
        }
    }
}
