// Stand-in for a 1x7x (FenlaRo) monitor's firmware: flash sectors, the flash lock, status and
// firmware info, reached through 1x7x frames.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using DRAVAVAN.Protocol;

namespace FenlaRoMonitor
{
    /// <summary>
    /// Requests and replies (command numbers of the 1x7x line; sector numbers and values are
    /// big-endian):
    /// 0 select, 2 flash unlock, 3 flash lock -> 1 acknowledge (4-byte status, 0 = ok);
    /// 4 write and 13 block write (sector_no, data: whole sectors from sector_no on, a short last
    /// one is padded with 0xFF) -> 1 acknowledge (status 1 while the flash is locked);
    /// 5 read (sector_no) -> 6 (sector_no, the sector; never written sectors read as 0xFF);
    /// 7 status -> 8 (flags: bit 0 flash unlocked; seconds since start);
    /// 16 firmware info -> 17 (major, minor as 16-bit values).
    /// Frames go to the monitor's address or to all (0xAA55); the reply has the request's header
    /// form (8 bytes, or 13 bytes after 0xA5). Unknown commands and bad checksums get no reply.
    /// Factory flash: sector 2046 holds the CCW at byte 4, sector 2047 (CCW below 0x2000), 2062
    /// (below 0x4000) or 2050 holds the type (16 bits) at byte 4 and the serial (32 bits) at byte 6.
    /// </summary>
    public class Monitor
    {
        private const ushort ACKNOWLEDGE = 1, UNLOCK = 2, LOCK = 3, WRITE = 4, READ = 5, READ_RESPONSE = 6,
            STATUS = 7, STATUS_RESPONSE = 8, WRITE_EX = 13, FIRMWARE = 16, FIRMWARE_RESPONSE = 17, SELECT = 0;

        private readonly int m_address;
        private readonly int m_sectorSize;
        private readonly ushort[] m_firmware;
        private readonly Dictionary<int, byte[]> m_flash = new Dictionary<int, byte[]>();
        private readonly DateTime m_started = DateTime.Now;
        private bool m_unlocked = false;

        public Monitor(int address, int ccw, int type, int serial, string firmware, int sectorSize)
        {
            m_address = address;
            m_sectorSize = sectorSize;
            string[] version = firmware.Split('.');
            m_firmware = new ushort[] { ushort.Parse(version[0]), ushort.Parse(version.Length > 1 ? version[1] : "0") };
            byte[] sector = Sector(2046);
            Protocol1x7x.EncodeValue(ref sector, 4, ccw);
            sector = Sector(ccw < 0x2000 ? 2047 : ccw < 0x4000 ? 2062 : 2050);
            Protocol1x7x.EncodeValue(ref sector, 4, (ushort)type);
            Protocol1x7x.EncodeValue(ref sector, 6, serial);
        }

        /// <summary>
        /// Answers the frames of one client until it disconnects.
        /// </summary>
        public void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                byte[] rx = new byte[0];
                byte[] chunk = new byte[4096];
                int n;
                try
                {
                    while ((n = stream.Read(chunk, 0, chunk.Length)) > 0)
                    {
                        Array.Resize(ref rx, rx.Length + n);
                        Array.Copy(chunk, 0, rx, rx.Length - n, n);
                        rx = HandleFrames(rx, stream);
                    }
                }
                catch (System.IO.IOException)
                {
                }
            }
        }

        /// <summary>
        /// Answers every whole frame at the front of rx and returns the bytes left over. Bytes
        /// before a preamble are skipped.
        /// </summary>
        private byte[] HandleFrames(byte[] rx, NetworkStream stream)
        {
            int offset = 0;
            while (rx.Length - offset >= Protocol1x7x.MINIMAL_HEADER_SIZE)
            {
                int length = Protocol1x7x.DecodeMessageLength(rx, offset);
                if (length < 0)
                {
                    offset++;
                    continue;
                }
                if (rx.Length - offset < length)
                    break;
                byte[] frame = new byte[length];
                Array.Copy(rx, offset, frame, 0, length);
                offset += length;
                byte[] reply = Answer(frame);
                if (reply != null)
                    stream.Write(reply, 0, reply.Length);
            }
            byte[] rest = new byte[rx.Length - offset];
            Array.Copy(rx, offset, rest, 0, rest.Length);
            return rest;
        }

        /// <summary>
        /// The reply frame to one request frame, or null when there is none.
        /// </summary>
        public byte[] Answer(byte[] frame)
        {
            byte address;
            ushort command;
            byte[] data;
            if (Protocol1x7x.DecodeMessage(frame, 0, out address, out command, out data) < 0)
                return null;
            if (frame[0] != Protocol1x7x.PREAMBLE_1 && address != (byte)m_address)
                return null;
            ushort reply_command;
            byte[] reply;
            lock (m_flash)
            {
                if (!Execute(command, data ?? new byte[0], out reply_command, out reply))
                    return null;
            }
            short reply_address = (short)(frame[0] == Protocol1x7x.PREAMBLE_3 ? 0x100 | m_address : m_address);
            byte[] buffer = new byte[Protocol1x7x.GetHeaderSizeByAddress(reply_address) + reply.Length];
            Protocol1x7x.EncodeMessage(ref buffer, 0, reply_address, reply_command, reply);
            return buffer;
        }

        private bool Execute(ushort command, byte[] data, out ushort reply_command, out byte[] reply)
        {
            reply_command = ACKNOWLEDGE;
            reply = new byte[4];
            int sector_no;
            switch (command)
            {
                case SELECT:
                    return true;
                case UNLOCK:
                case LOCK:
                    m_unlocked = command == UNLOCK;
                    return true;
                case WRITE:
                case WRITE_EX:
                    if (data.Length < 4)
                        return false;
                    if (!m_unlocked)
                    {
                        Protocol1x7x.EncodeValue(ref reply, 0, 1);
                        return true;
                    }
                    Protocol1x7x.DecodeValue(data, 0, out sector_no);
                    for (int offset = 4; offset < data.Length; offset += m_sectorSize, sector_no++)
                    {
                        byte[] sector = Sector(sector_no);
                        int length = Math.Min(m_sectorSize, data.Length - offset);
                        Array.Copy(data, offset, sector, 0, length);
                        for (int i = length; i < m_sectorSize; i++)
                            sector[i] = 0xFF;
                    }
                    return true;
                case READ:
                    if (data.Length < 4)
                        return false;
                    Protocol1x7x.DecodeValue(data, 0, out sector_no);
                    reply_command = READ_RESPONSE;
                    reply = new byte[4 + m_sectorSize];
                    Array.Copy(data, 0, reply, 0, 4);
                    Array.Copy(Sector(sector_no), 0, reply, 4, m_sectorSize);
                    return true;
                case STATUS:
                    reply_command = STATUS_RESPONSE;
                    reply = new byte[8];
                    Protocol1x7x.EncodeValue(ref reply, 0, m_unlocked ? 1 : 0);
                    Protocol1x7x.EncodeValue(ref reply, 4, (int)(DateTime.Now - m_started).TotalSeconds);
                    return true;
                case FIRMWARE:
                    reply_command = FIRMWARE_RESPONSE;
                    Protocol1x7x.EncodeValue(ref reply, 0, m_firmware[0]);
                    Protocol1x7x.EncodeValue(ref reply, 2, m_firmware[1]);
                    return true;
                default:
                    Console.WriteLine("unknown command " + command);
                    return false;
            }
        }

        /// <summary>
        /// The stored sector; a sector never written is erased flash (all 0xFF).
        /// </summary>
        private byte[] Sector(int sector_no)
        {
            byte[] sector;
            if (!m_flash.TryGetValue(sector_no, out sector))
            {
                sector = new byte[m_sectorSize];
                for (int i = 0; i < sector.Length; i++)
                    sector[i] = 0xFF;
                m_flash[sector_no] = sector;
            }
            return sector;
        }
    }
}
