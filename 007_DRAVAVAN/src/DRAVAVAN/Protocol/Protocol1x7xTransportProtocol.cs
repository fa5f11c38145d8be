/*
 * Runs the frame protocol over a transport in two modes. In the synchronous mode, SendRequest
 * writes a frame and WaitForResponse reads frames into m_rx_buffer through ReceiveNextMessage
 * until the expected command and address arrive or the timeout is spent. In the event mode, Open
 * subscribes to the transport's data events, and Transport_DataRecieved queues each chunk, cuts
 * complete frames out of the queue and raises MessageRecieved for each one. m_datarecieved_lock
 * guards the open flag, the event subscriptions and the partial-frame queue, so Open, Close, the
 * Transport setter and the data handler never interleave. The Fetch methods build specific
 * requests on top of SendRequest and format the replies as strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO.Ports;
using System.IO;
using System.Threading;
using DRAVAVAN.Protocol;
using DRAVAVAN.ServerSettings;
using System.ComponentModel;

namespace DRAVAVAN.Protocol
{
    /// <summary>
    /// Thrown by ReceiveNextMessage for a bad preamble or oversize frame, and used as the error in
    /// MessageRecieved events when decoding fails.
    /// </summary>
    public class DecodingException : IOException
    {
        public DecodingException(string message) : base(message) { }
    }

    /// <summary>
    /// Open must be called before MessageRecieved fires; Close and Dispose unsubscribe and close
    /// the transport.
    /// </summary>
    public class Protocol1x7xTransportProtocol : IDisposable
    {
        /// <summary>
        /// A decoded frame: address, command, payload (null when empty) and the time stamp the
        /// transport supplied with the data.
        /// </summary>
        public class Message
        {
            public short com_addr;
            public ushort cmd;
            public byte[] data;
            public DateTime source;


            public Message() { }

            public Message(short com_addr, ushort cmd, byte[] data, DateTime source)
            {
                this.com_addr = com_addr;
                this.cmd = cmd;
                this.data = data;
                this.source = source;
            }
        }

        public delegate void MessageHandler(object sender, MessageCompletedEventArgs e);
        /// <summary>
        /// Error is set and Result is null for failures; a decoded frame arrives with no error and
        /// the message in Result.
        /// </summary>
        public class MessageCompletedEventArgs : AsyncCompletedEventArgs
        {
            public Message Result { get; set; }

            public MessageCompletedEventArgs(Exception error, bool cancelled, object userState, Message msg)
                : base(error, cancelled, userState)
            {
                this.Result = msg;
            }
        }
        /// <summary>
        /// Raised outside the lock, once per decoded frame or decoding failure, in arrival order.
        /// </summary>
        public event MessageHandler MessageRecieved;



        public string ConnectionStatus { get {
            if (m_transport != null) return m_transport.ConnectionStatus;
            else return "Not connected";
        }}
        public bool IsOpen { get { return m_transport.IsOpen;  } }

        IOpcAutonomousEventTransport m_transport;
        public IOpcAutonomousEventTransport Transport { 
            get { return m_transport; }
            // Moves the event subscriptions to the new transport only while open, so a closed
            // instance stays unsubscribed; it takes the same lock as the data handler so no chunk
            // is processed mid-swap.
            set
            {
                using (TimedLock lck = TimedLock.Lock(m_datarecieved_lock))
                {
                    if (m_isopen)
                    {
                        if (m_transport != null)
                        {
                            m_transport.DataRecieved -= Transport_DataRecieved;
                            m_transport.ErrorRecieved -= Transport_ErrorRecieved;
                        }

                        if (value != null)
                        {
                            value.DataRecieved += Transport_DataRecieved;
                            value.ErrorRecieved += Transport_ErrorRecieved;
                        }
                    }

                    m_transport = value;
                }
            } 
        }

        /// <summary>
        /// Receive buffer for the synchronous path; its size caps a frame read by WaitForResponse.
        /// </summary>
        private byte[] m_rx_buffer = new byte[10240];


        private object m_datarecieved_lock = new object();
        /// <summary>
        /// Count of bytes queued in m_async_partial_msg that no decoded frame has consumed yet.
        /// </summary>
        private int m_async_partial_length = 0;
        /// <summary>
        /// Holds received chunks until a whole frame can be cut out of them; a frame may span
        /// several chunks.
        /// </summary>
        private Queue<Protocol1x7x.DataSegment> m_async_partial_msg = new Queue<Protocol1x7x.DataSegment>();

        public Protocol1x7xTransportProtocol(IOpcAutonomousEventTransport transport)
        {
            m_transport = transport;
        }


        private bool m_isopen = false;

        public void Open()
        {
            // The transport is opened outside the lock and only while not already open, then the
            // events are subscribed under the lock; calling Open twice does not subscribe twice.
            if(!m_isopen) m_transport.Open();

            using (TimedLock lck = TimedLock.Lock(m_datarecieved_lock))
            {
                if (!m_isopen)
                {
                    m_transport.DataRecieved += Transport_DataRecieved;
                    m_transport.ErrorRecieved += Transport_ErrorRecieved;
                    m_isopen = true;
                }
            }
        }

        public void Close()
        {
            using (TimedLock lck = TimedLock.Lock(m_datarecieved_lock))
            {
                if (m_isopen)
                {
                    m_transport.DataRecieved -= Transport_DataRecieved;
                    m_transport.ErrorRecieved -= Transport_ErrorRecieved;
                }
                m_isopen = false;
            }
            // Closes the transport even when this instance was not open.
            m_transport.Close();
        }

        /// <summary>
        /// Reads exactly one frame into buffer at offset and returns its length, or the transport's
        /// non-positive result when a read fails. Throws DecodingException for an unknown preamble
        /// or a frame that does not fit max_length or the buffer.
        /// </summary>
        public static int ReceiveNextMessage(IOpcTransport transport, ref byte[] buffer, int offset, int max_length, int timeout, out DateTime source)
        {
            int read = 0;
            int recieved = 0;

            source = DateTime.Now;

            int headersize = Protocol1x7x.MINIMAL_HEADER_SIZE;
            //Read until we have our header
            while(recieved < headersize)
            {
                read = transport.Read(ref buffer, recieved + offset, headersize - recieved, timeout, out source);
                if (read <= 0)
                {
                    Trace.WriteLine("Read error1: " + read);
                    return read;
                }
                recieved += read;
                // The header size is re-read from the first byte after each read, so a frame
                // starting 0xA5 keeps the loop going for 5 more bytes, 13 in all.
                headersize = Protocol1x7x.GetHeaderSize(buffer[offset]);
            }


            if (buffer[offset] != Protocol1x7x.PREAMBLE_2 && buffer[offset] != Protocol1x7x.PREAMBLE_1 && buffer[offset] != Protocol1x7x.PREAMBLE_3)
            {
                throw new DecodingException("Wrong preamble");
            }


            int msglen = Protocol1x7x.DecodeMessageDataLength(buffer, offset);
            // Rejects frames whose payload would overrun max_length or the array; e.g. with
            // max_length 10240 and an 8-byte header, any data length above 10232 throws.
            if(msglen > max_length - headersize || offset + headersize + msglen > buffer.Length)
            {
                throw new DecodingException("Too much data: " + msglen);
            }
            if (msglen > 0)
            {
                recieved = 0;
                while (recieved < msglen)
                {
                    // The payload goes directly after the header; source ends up as the time stamp
                    // of the last read.
                    read = transport.Read(ref buffer, recieved + headersize + offset, msglen - recieved, timeout, out source);
                    if (read <= 0)
                    {
                        Trace.WriteLine("Read error2, msg too short by " + (msglen-recieved) + ": " + read);
                        return read;
                    }
                    recieved += read;
                }
            }
            return (headersize + msglen);
        }


        /// <summary>
        /// Sizes the send buffer exactly for the encoded frame and sends it, waiting for
        /// response_value from the same address.
        /// </summary>
        public bool EncodeAndSendRequest(short monitor_address, ushort command_value, byte[] command_data, ushort response_value, out byte[] response_data, int timeout, int retries, out DateTime source)
        {
            byte[] datatosend = new byte[Protocol1x7x.GetHeaderSizeByAddress(monitor_address) + ((command_data != null) ? (command_data.Length) : 0)];
            int lengthtosend = Protocol1x7x.EncodeMessage(ref datatosend, 0, monitor_address, command_value, command_data);

            return SendRequest(datatosend, 0, lengthtosend, response_value, monitor_address, timeout, out response_data, retries, out source);
        }

        public bool SendRequest(byte[] data_to_send, int offest, int length, ushort wait_for_command, short wait_for_address, int millisecondsTimeout, out byte[] data, int retries, out DateTime source)
        {
            data = null;
            source = new DateTime(1,1,1);

            // A retry count of zero or less sends nothing and returns false.
            if (retries <= 0)
                return false;

            bool ret = false;
            byte[] _data = null;
            DateTime _source = new DateTime(1,1,1);

            // The loop runs in a callback given to DoSequence; its results go through the locals
            // _data, _source and ret and are copied to the out parameters afterwards.
            m_transport.DoSequence((dummy) =>
            {
                try
                {
                    while (retries > 0)
                    {
                        if (m_transport == null)
                        {
                            break;
                        }
                        try
                        {
                            // Each attempt discards pending input first, so an earlier stray frame
                            // is not taken as the reply.
                            m_transport.FlushRead();

                            if (m_transport.Write(data_to_send, offest, length) <= 0)
                            {
                                Trace.WriteLine("Couldn't send request to monitor");
                                return;
                            }

                        }
                        catch (Exception exp)
                        {
                            Trace.TraceWarning("Couldn't send request to monitor: " + exp.Message);
                            return;
                        }

                        // ushort.MaxValue means no reply is expected: success once the write
                        // succeeded.
                        if (wait_for_command == ushort.MaxValue)
                        {
                            ret = true;
                            return;
                        }

                        // A write failure or exception ends all attempts at once; only a missing
                        // or mismatched reply uses up a retry.
                        if (WaitForResponse(wait_for_command, wait_for_address, millisecondsTimeout, out _data, out _source))
                        {
                            ret = true;
                            return;
                        }

                        Trace.WriteLine("Request failed");
                        retries--;
                    }
                    Trace.WriteLine("Retries to monitor failed");

                }
                catch (Exception ex)
                {
                    Trace.TraceError("Error in SendRequest: " + ex.Message);
                }
            }, null);
            
            source = _source;
            data = _data;
            return ret;
        }

        /// <summary>
        /// Keeps reading frames until one carries the wanted command and address, the remaining
        /// time reaches zero or a read fails. Each retry is a recursive call with the time left.
        /// </summary>
        public bool WaitForResponse(ushort wait_for_command, short wait_for_address, int millisecondsTimeout, out byte[] data, out DateTime source)
        {
            data = null;
            int entered = System.Environment.TickCount;
            // The recursion ends here once the elapsed time has used up the timeout.
            if (millisecondsTimeout <= 0)
            {
                Trace.WriteLine("Timeout: " + millisecondsTimeout);
                source = DateTime.Now;
                return false;
            }

            try
            {
                // A failed read or timeout returns false right away without trying again.
                if (ReceiveNextMessage(m_transport, ref m_rx_buffer, 0, m_rx_buffer.Length, millisecondsTimeout, out source) <= 0)
                {
                    return false;
                }

            }
            catch (DecodingException x)
            {
                Trace.WriteLine("Receive decode error: " + x.Message);
                source = DateTime.Now;
                return false;
            }

            if (Protocol1x7x.DecodeMessage(m_rx_buffer, 0, out byte receiveAddress, out ushort receiveCommand, out data) > 0)
            {
                // An address of 0 or 255 accepts a reply from any address; otherwise only the low
                // byte of the wanted address is compared.
                if (receiveCommand == wait_for_command && (receiveAddress == (byte)wait_for_address || wait_for_address == 0 || wait_for_address == 255))
                {
                    return true;
                }
                Trace.WriteLine("Got wrong command or slave");
                data = null;
            }
            else Trace.WriteLine("Receive (another) decode error");

            // Retries with the time left, e.g. a 500 ms timeout and a wrong frame after 120 ms
            // gives a call with 380 ms.
            return WaitForResponse(wait_for_command, wait_for_address, millisecondsTimeout - (Environment.TickCount - entered), out data, out source);
        }


        /// <summary>
        /// Forwards a transport error as an event with no Result; exceptions from handlers are
        /// traced and swallowed.
        /// </summary>
        private void Transport_ErrorRecieved(IOpcAutonomousEventTransport sender, Exception e)
        {
            try
            {
                if (MessageRecieved != null) MessageRecieved(this, new MessageCompletedEventArgs(e, false, null, null));
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Exception in MessageRecieved: " + ex.Message);
            }
        }


        /// <summary>
        /// Appends the chunk and decodes as many complete frames as it now holds. Events are
        /// collected under the lock and raised after it is released, so handlers run without the
        /// lock held.
        /// </summary>
        private void Transport_DataRecieved(IOpcAutonomousEventTransport sender, byte[] data, int offset, int length, DateTime source)
        {
            try
            {
                LinkedList<MessageCompletedEventArgs> events = new LinkedList<MessageCompletedEventArgs>();
                using (TimedLock lck = TimedLock.Lock(m_datarecieved_lock))
                {
                    // Chunks arriving after Close, or before Open, are dropped.
                    if (!m_isopen) return;

                    // The segment refers to the caller's array, which is not copied here.
                    m_async_partial_msg.Enqueue(new Protocol1x7x.DataSegment(data, offset, length));
                    m_async_partial_length += length;

                    // At least 8 queued bytes are needed before a length can be read; fewer leave
                    // the bytes waiting for the next chunk.
                    while (m_async_partial_length >= Protocol1x7x.MINIMAL_HEADER_SIZE) //Assume we have a netcontrol frame
                    {
                        int msglen = Protocol1x7x.PeekMessageLength(m_async_partial_msg);
                        // An unknown preamble yields -1, and any length above 10240 is treated as
                        // corrupt; either way all buffered bytes are discarded and one error event
                        // is queued.
                        if (msglen <= 0 || msglen > 10 * 1024)
                        {
                            m_async_partial_msg.Clear();
                            m_async_partial_length = 0;
                            events.AddLast(new MessageCompletedEventArgs(new Protocol.DecodingException("Protocol1x7x length wrong"), false, null, null));
                        }
                        else
                        {
                            // The frame is still incomplete, so the loop stops and the bytes stay
                            // queued for the next chunk.
                            if (msglen > m_async_partial_length)
                            {
                                break; //Another message was not ready for conversion
                            }

                            byte addr;
                            ushort cmd;
                            byte[] msgdata;
                            // A failed decode, such as a checksum mismatch, discards everything
                            // buffered, since the frame boundary can no longer be trusted.
                            if (Protocol1x7x.DecodeAndDequeueMessage(m_async_partial_msg, out addr, out cmd, out msgdata) < 0)
                            {
                                m_async_partial_msg.Clear();
                                m_async_partial_length = 0;
                                events.AddLast(new MessageCompletedEventArgs(new Protocol.DecodingException("Protocol1x7x decode"), false, null, null));
                            }
                            else
                            {
                                Message msg = new Message((short)addr, cmd, msgdata, source);
                                events.AddLast(new MessageCompletedEventArgs(null, false, null, msg));
                                // Only the consumed frame's length is subtracted, so any bytes of
                                // a following frame stay counted.
                                m_async_partial_length -= msglen;
                            }
                        }
                    }
                }

                foreach (MessageCompletedEventArgs msg in events)
                    if (MessageRecieved != null) MessageRecieved(this, msg);
            }
            catch (ThreadAbortException)
            {
                Trace.WriteLine("ThreadAbortException in Transport_DataRecieved");
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Error in Transport_DataRecieved: " + e.Message);
                Transport_ErrorRecieved(sender, new Exception("Error in DataRecieved", e));
            }
        }

        public string FetchCCW(short com_addr, int timeout, int retries)
        {
            string ret;
            // Swapping before BitConverter.GetBytes sends the value big-endian on a little-endian
            // host; the request is command 5 with this 4-byte payload and the reply must be
            // command 6.
            int command_ccw = 2046;
            Protocol1x7x.Swap32(ref command_ccw);
            byte[] writebuf = new byte[100];
            int packlen = Protocol1x7x.EncodeMessage(ref writebuf, 0, com_addr, 5, BitConverter.GetBytes(command_ccw));
            byte[] recbuf;
            if (SendRequest(writebuf, 0, packlen, 6, com_addr, timeout, out recbuf, retries, out DateTime time) && recbuf != null && recbuf.Length >= 12)
            {
                // Reply bytes 8 to 11 hold the value big-endian; the swap restores host order.
                int ccw = BitConverter.ToInt32(recbuf, 8);
                Protocol1x7x.Swap32(ref ccw);
                ret = ccw.ToString("X4");
                // -1 gives "FFFF"; other values at or below 0 or at or above 0xFFFF give ""; the
                // rest print as at least four hex digits, e.g. 0x2100 gives "2100".
                if (ccw == -1)
                {
                    Trace.TraceWarning("Virgin monitor?");
                    ret = "FFFF";
                }
                else if (ccw <= 0 || ccw >= 0xFFFF)
                {
                    Trace.WriteLine("Fenlaro CCW invalid");
                    ret = "";
                }
            }
            else
            {
                Trace.WriteLine("Couldn't fetch ccw");
                ret = "";
            }
            return ret;
        }

        /// <summary>
        /// Uses the value returned by FetchCCW to pick the request and the format of the reply.
        /// Returns "" when the request fails, the reply is shorter than 14 bytes, or the type is 0.
        /// </summary>
        public string FetchSerial(int ccw, short com_addr, int timeout, int retries)
        {
            string ret;
            int command_serial = 2047;
            // Below 0x2000 the value is 2047, from 0x2000 to 0x3FFF it is 2062, and from 0x4000 up
            // it is 2050.
            if (ccw >= 0x2000)
                command_serial = 2062;
            if (ccw >= 0x4000)
                command_serial = 2050;
            Protocol1x7x.Swap32(ref command_serial);

            byte[] writebuf = new byte[120];
            int packlen = Protocol1x7x.EncodeMessage(ref writebuf, 0, com_addr, 5, BitConverter.GetBytes(command_serial));
            byte[] recbuf;
            if (SendRequest(writebuf, 0, packlen, 6, com_addr, timeout, out recbuf, retries, out DateTime time) && recbuf != null && recbuf.Length >= 14)
            {
                // Reply bytes 8-9 hold the type and bytes 10-13 the serial, read both as two
                // 16-bit halves and as one 32-bit value, each big-endian after swapping.
                ushort typ = BitConverter.ToUInt16(recbuf, 8);
                ushort seriallow = BitConverter.ToUInt16(recbuf, 10);
                ushort serialhigh = BitConverter.ToUInt16(recbuf, 12);
                uint serial32 = BitConverter.ToUInt32(recbuf, 10);
                Protocol1x7x.Swap16(ref typ);
                Protocol1x7x.Swap16(ref seriallow);
                Protocol1x7x.Swap16(ref serialhigh);
                Protocol1x7x.Swap32(ref serial32);


                // Types 0x0900 to 0x09FF or 1800 to 1899 get the "VC-" prefix, and all others the
                // "DRAVAVAN" prefix.
                if (typ == 0)
                {
                    Trace.WriteLine("Fenlaro Type invalid");
                    ret = "";
                }
                else if ((typ >= 0x0900 && typ <= 0x09FF) || (typ >= 1800 && typ <= 1899)) //VC
                {
                    // From 0x2000 on, decimal form is used, e.g. type 1850 and serial 42 give
                    // "VC-1850-00000042"; below it, hex halves, e.g. 0x0912, 0x0001, 0x0002 give
                    // "VC-0912-00010002".
                    if (ccw >= 0x2000)
                        ret = "VC-" + typ.ToString("D4") + "-" + serial32.ToString("D8");
                    else
                        ret = "VC-" + typ.ToString("X4") + "-" + seriallow.ToString("X4") + serialhigh.ToString("X4");
                }
                else
                {
                    if (ccw >= 0x2000)
                        ret = "DRAVAVAN" + typ.ToString("D4") + "-20" + serial32.ToString("D8");
                    else
                        ret = "DRAVAVAN" + typ.ToString("X4") + "-20" + seriallow.ToString("X4") + serialhigh.ToString("X4");
                }
            }
            else
            {
                Trace.WriteLine("Couldn't fetch serial");
                ret = "";
            }
            return ret;
        }
        /// <summary>
        /// Sends the same request as FetchSerial but needs only 10 reply bytes and formats only the
        /// type, with the same prefix and radix rules.
        /// </summary>
        public string FetchType(int ccw, short com_addr, int timeout, int retries)
        {
            string ret;
            int command_serial = 2047;
            if (ccw >= 0x2000)
                command_serial = 2062;
            if (ccw >= 0x4000)
                command_serial = 2050;
            Protocol1x7x.Swap32(ref command_serial);

            byte[] writebuf = new byte[120];
            int packlen = Protocol1x7x.EncodeMessage(ref writebuf, 0, com_addr, 5, BitConverter.GetBytes(command_serial));
            byte[] recbuf;
            if (SendRequest(writebuf, 0, packlen, 6, com_addr, timeout, out recbuf, retries, out DateTime time) && recbuf != null && recbuf.Length >= 10)
            {
                ushort typ = BitConverter.ToUInt16(recbuf, 8);
                Protocol1x7x.Swap16(ref typ);

                if (typ == 0)
                {
                    Trace.WriteLine("Fenlaro Type invalid");
                    ret = "";
                }
                else if ((typ >= 0x0900 && typ <= 0x09FF) || (typ >= 1800 && typ <= 1899)) //VC
                {
                    if (ccw >= 0x2000)
                        ret = "VC-" + typ.ToString("D4");
                    else
                        ret = "VC-" + typ.ToString("X4");
                }
                else
                {
                    if (ccw >= 0x2000)
                        ret = "DRAVAVAN" + typ.ToString("D4");
                    else
                        ret = "DRAVAVAN" + typ.ToString("X4");
                }
            }
            else
            {
                Trace.WriteLine("Couldn't fetch type");
                ret = "";
            }
            return ret;
        }

        #region Commands
        /// <summary>
        /// Sends command 10 with four zero bytes, repeated to fill most of the buffer, in one write
        /// with no reply awaited.
        /// </summary>
        public void SendStopStream(bool use_non_addressed)
        {
            int command_stop = 0;
            Protocol1x7x.Swap32(ref command_stop);

            byte[] writebuf = new byte[1400];
            int packlen = 0;
            if (!use_non_addressed)
            {
                // Address 0 gives a 0x55 frame; 0xFF gives an AA 55 frame with no address byte.
                packlen = Protocol1x7x.EncodeMessage(ref writebuf, 0, 0, 10, BitConverter.GetBytes(command_stop));
            }
            else
            {
                packlen = Protocol1x7x.EncodeMessage(ref writebuf, 0, 0xFF, 10, BitConverter.GetBytes(command_stop));
            }
            int i;
            // Copies the first frame back to back; with a 12-byte frame the loop ends at i = 115,
            // since 12 + 12*116 = 1404 is not below 1400.
            for (i = 0; packlen + (packlen * (i + 1)) < writebuf.Length; i++)
            {
                Array.Copy(writebuf, 0, writebuf, packlen * i, packlen);
            }
            // Writes i complete frames, e.g. 115 * 12 = 1380 bytes.
            m_transport.Write(writebuf, 0, packlen * i);
        }
        #endregion

        /// <summary>
        /// Disposing only closes: it unsubscribes the events and closes the transport.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

    }
}
