/*
 * Serves TFTP read requests over UDP port 69, handing each block of file data to the subscriber of
 * OnReadFromFileRequest. The constructor binds the socket and starts one asynchronous receive;
 * each completed receive is handled in OnIncommingUdpData, whose finally block starts the next, so
 * only one receive is pending at a time. A read request asks the handler for block 1 with the file
 * name and mode; each ACK asks for the next block with a null name and Unknown mode, so the
 * handler must remember which file is in progress. Replies go from the bound socket to the
 * sender's endpoint, and Dispose closes that socket and ends the receive loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using System.Text;

namespace bfin_flash
{
    public class TFTPServer : IDisposable
    {
        #region OpCodes

        /// <summary>
        /// Values are the TFTP opcode numbers; this class reads and writes only the low byte of the
        /// two-byte opcode field.
        /// </summary>
        public enum Opcodes
        {
            Unknown = 0,
            Read = 1,
            Write = 2,
            Data = 3,
            Ack = 4,
            Error = 5
        }

        #endregion OpCodes

        #region Modes

        public enum Modes
        {
            Unknown = 0,
            NetAscii = 1,
            Octet = 2,
            Mail = 3
        }

        #endregion Modes

        #region ErrorCodes

        /// <summary>
        /// The value is written only into the low byte of the two-byte error-code field.
        /// </summary>
        public enum ErrorCodes
        {
            Not_defined = 0,
            File_not_found = 1,
            Access_violation = 2,
            Disk_full_or_allocation_exceeded = 3,
            Illegal_TFTP_operation = 4,
            Unknown_transfer_ID = 5,
            File_already_exists = 6,
            No_such_user = 7
        }

        #endregion ErrorCodes

        /// <summary>
        /// 512 bytes is the TFTP data block size; a client treats a shorter DATA packet as the last
        /// one, so handlers should return full blocks until the final one.
        /// </summary>
        public static int FILE_BLOCK_SIZE = 512;

        #region Delegates

        /// <param name="tftp_mode">The requested file type, netascii or Octet</param>
        /// <param name="block_no">The block number to read. Zero is default and can therefore be used to determine the initial block</param>
        public delegate bool ReadFromFileHandler(TFTPServer server, string filename, TFTPServer.Modes tftp_mode, int block_no, out byte[] block);

        #endregion Delegates

        private Socket m_conn;
        public event ReadFromFileHandler OnReadFromFileRequest;
        private bool m_is_open = false;

        /// <summary>
        /// Setting this to false stops the receive loop from being started again after the next
        /// datagram.
        /// </summary>
        public bool IsOpen { get { return m_is_open; } set { m_is_open = value; } }

        public TFTPServer()
        {
            IsOpen = true;
            m_conn = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Port 69 on all IPv4 interfaces; Bind throws SocketException from the constructor
            // when the port is in use or not permitted.
            m_conn.Bind(new IPEndPoint(IPAddress.Any, 69));
            AcceptIncommingUdpData();
        }

        private void AcceptIncommingUdpData()
        {
            if (!IsOpen) return;
            EndPoint recremote = new IPEndPoint(IPAddress.Any, 0);
            // A new buffer is made for each receive and passed as the async state, which is how
            // the callback gets the received bytes.
            byte[] recbuffer = new byte[1500];
            m_conn.BeginReceiveFrom(recbuffer, 0, recbuffer.Length, SocketFlags.None, ref recremote, new AsyncCallback(OnIncommingUdpData), recbuffer);
        }

        private void OnIncommingUdpData(IAsyncResult ar)
        {
            try
            {
                EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                byte[] recbuffer = (byte[])ar.AsyncState;
                Socket conn = m_conn;
                // Null after Dispose, in which case the datagram is abandoned.
                if (conn == null) return;
                // EndReceiveFrom fills remote with the sender, which every reply below is
                // addressed to.
                int size = conn.EndReceiveFrom(ar, ref remote);
                // Datagrams shorter than opcode plus two bytes are dropped without a reply.
                if (size < 4) return;

                switch ((Opcodes)recbuffer[1])
                {
                    case Opcodes.Read:
                        {
                            if (OnReadFromFileRequest == null)
                            {
                                SendError(remote, ErrorCodes.Not_defined, "Server db not connected");
                                return;
                            }

                            // The request must hold a zero-terminated name then a zero-terminated
                            // mode: for 00 01 'a' 00 'o' 'c' 't' 'e' 't' 00 the zeros fall at 3
                            // and 9, giving file "a" and mode "octet".
                            int zero_pos = Array.IndexOf<byte>(recbuffer, 0, 2, size - 2);
                            int second_zero_pos = zero_pos < 0 ? -1 : Array.IndexOf<byte>(recbuffer, 0, zero_pos + 1, size - zero_pos - 1);
                            if (second_zero_pos < 0)
                            {
                                SendError(remote, ErrorCodes.Illegal_TFTP_operation, "Malformed request");
                                return;
                            }
                            String s_req_file = Encoding.ASCII.GetString(recbuffer, 2, zero_pos - 2);
                            String s_req_mode = Encoding.ASCII.GetString(recbuffer, zero_pos + 1, second_zero_pos - zero_pos - 1);
                            Modes mode;
                            // Parsing ignores case, so "octet" gives Octet and "netascii" gives
                            // NetAscii.
                            if (!Enum.TryParse<Modes>(s_req_mode, true, out mode))
                            {
                                SendError(remote, ErrorCodes.Illegal_TFTP_operation, "Unsupported transfer mode");
                                return;
                            }
                            byte[] filebuffer;

                            try
                            {
                                // The handler's return value is ignored here; block 1 is sent
                                // whatever it returns.
                                OnReadFromFileRequest(this, s_req_file, mode, 1, out filebuffer);
                            }
                            catch (FileNotFoundException)
                            {
                                SendError(remote, ErrorCodes.File_not_found, "No such file on server");
                                return;
                            }
                            catch (Exception e)
                            {
                                SendError(remote, ErrorCodes.Not_defined, "Error: " + e.Message);
                                return;
                            }

                            SendData(remote, 1, filebuffer);

                            break;
                        }
                    case Opcodes.Ack:
                        {
                            if (OnReadFromFileRequest == null)
                            {
                                SendError(remote, ErrorCodes.Not_defined, "Server db not connected");
                                return;
                            }
                            // An ACK names the block just received, so the next one is requested:
                            // ACK bytes 00 04 00 05 give block 6, and 65535 gives 65536, which
                            // SendData sends as block 0.
                            int block_no = ((recbuffer[2] << 8) | recbuffer[3]) + 1;
                            byte[] filebuffer;
                            bool more_data;
                            try
                            {
                                more_data = OnReadFromFileRequest(this, null, Modes.Unknown, block_no, out filebuffer);
                            }
                            catch (Exception e)
                            {
                                SendError(remote, ErrorCodes.Not_defined, "Error: " + e.Message);
                                return;
                            }

                            // When the handler returns false nothing is sent, so the ACK of the
                            // final block ends the transfer.
                            if (more_data) SendData(remote, block_no, filebuffer);

                            break;
                        }
                    // Write, Data, Error and unknown opcodes all get an error reply.
                    default:
                        SendError(remote, ErrorCodes.Illegal_TFTP_operation, "Not implemented yet");
                        break;
                }
            }
            catch (SocketException)
            {
                // A reset from a peer that has gone away ends only this receive.
            }
            catch (ObjectDisposedException)
            {
                // The socket was closed by Dispose while a receive was pending.
            }
            finally
            {
                // The receive is re-armed even after an early return or a socket error.
                try
                {
                    AcceptIncommingUdpData();
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        /// <summary>
        /// Packet layout: opcode 5 in bytes 0-1, error code in bytes 2-3, ASCII message from byte
        /// 4, and a final zero byte left by the array's extra length.
        /// </summary>
        private void SendError(EndPoint destination, ErrorCodes err, String message)
        {
            int size = Encoding.ASCII.GetByteCount(message);
            byte[] data = new byte[5 + size];
            data[1] = (byte)Opcodes.Error;
            data[3] = (byte)err;
            Encoding.ASCII.GetBytes(message, 0, message.Length, data, 4);
            m_conn.SendTo(data, destination);
        }

        /// <summary>
        /// ACK layout: opcode 4 then the block number big-endian in bytes 2-3, keeping its low 16
        /// bits.
        /// </summary>
        private void SendAck(EndPoint destination, int block_no)
        {
            byte[] data = new byte[4];
            data[1] = (byte)Opcodes.Ack;
            data[2] = (byte)((block_no >> 8) & 0xFF);
            data[3] = (byte)((block_no >> 0) & 0xFF);
            m_conn.SendTo(data, destination);
        }

        /// <summary>
        /// DATA layout: opcode 3, the block number big-endian in bytes 2-3 (low 16 bits only), then
        /// the data bytes.
        /// </summary>
        private void SendData(EndPoint destination, int block_no, byte[] data)
        {
            byte[] buffer = new byte[4 + data.Length];
            buffer[1] = (byte)Opcodes.Data;
            buffer[2] = (byte)((block_no >> 8) & 0xFF);
            buffer[3] = (byte)((block_no >> 0) & 0xFF);
            Array.Copy(data, 0, buffer, 4, data.Length);
            m_conn.SendTo(buffer, destination);
        }

        /// <summary>
        /// We do not use this yet.
        /// </summary>
        private void SendRequest(EndPoint destination, bool is_read, Modes tftpMode, String filename)
        {
            String s_tftpmode = tftpMode.ToString().ToLowerInvariant();
            // Sized for two opcode bytes, the name, a zero, the mode and a trailing zero; the
            // name's length counts as its byte length, one byte per character.
            byte[] data = new byte[4 + s_tftpmode.Length + filename.Length];
            data[1] = (byte)(is_read ? Opcodes.Read : Opcodes.Write);
            Encoding.ASCII.GetBytes(filename, 0, filename.Length, data, 2);
            Encoding.ASCII.GetBytes(s_tftpmode, 0, s_tftpmode.Length, data, 2 + filename.Length + 1);
            m_conn.SendTo(data, destination);
        }

        /// <summary>
        /// IsOpen is cleared before Close so a pending callback, which catches
        /// ObjectDisposedException, does not start another receive; a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_conn != null)
            {
                IsOpen = false;
                m_conn.Close();
                m_conn = null;
            }
        }
    }
}
