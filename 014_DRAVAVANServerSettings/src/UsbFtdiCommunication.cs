/*
 * Wraps an FTDI USB-serial device, opened by serial number or by index, as a transport with
 * blocking and event-driven reads. Open configures the handle and registers m_rx_event with the
 * driver, so arriving characters set it. Read waits on that event when the receive queue is empty,
 * and BeginRead/EndRead hand out the same event as the async wait handle before reading with a
 * zero timeout. The handle is shared state: IsOpen, WaitingBytes and every I/O call test it, and
 * Close zeroes it and then sets the event so a blocked waiter wakes and finds the link closed.
 * DoSequence runs caller-supplied multi-step exchanges one at a time on a private lock.
 */
using System;
using System.IO;
using System.Threading;

namespace DRAVAVAN.ServerSettings
{
    /// <summary>
    /// A serial link over an FTDI USB adapter through the D2XX driver, chosen by serial number or
    /// by index; 8 data bits, no parity, one stop bit, no flow control. The driver sets the
    /// receive event when characters arrive.
    /// </summary>
    public class UsbFtdiCommunication : IOpcTransport
    {
        private object m_sequenceLock = new object();
        private string m_serial = null;
        /// <summary>
        /// -1 marks an instance opened by serial number; Name and Equals use it as it stands, so
        /// two serial-number instances differ only by their serials.
        /// </summary>
        private int m_index = -1;
        private uint m_baud;
        private IntPtr m_handle = IntPtr.Zero;
        private ManualResetEvent m_rx_event = new ManualResetEvent(false);
        private string m_lastError = null;

        public event DataEventHandler BeforeWrite;
        public event DataEventHandler AfterRead;

        public UsbFtdiCommunication(string serial, int baud)
        {
            m_serial = serial;
            m_baud = (uint)baud;
        }

        public UsbFtdiCommunication(int index, int baud)
        {
            m_index = index;
            m_baud = (uint)baud;
        }

        private string Name
        {
            // Index 2 with no serial gives "usb #2"; an empty serial also falls back to the index
            // form, matching the choice Open makes.
            get { return string.IsNullOrEmpty(m_serial) ? "usb #" + m_index : "usb " + m_serial; }
        }

        public bool IsOpen
        {
            get { return m_handle != IntPtr.Zero; }
        }

        public string ConnectionStatus
        {
            get
            {
                if (IsOpen)
                    return "Connected to " + Name;
                return "Not connected to " + Name + (m_lastError != null ? ": " + m_lastError : "");
            }
        }

        public int WaitingBytes
        {
            get
            {
                uint rx = 0;
                // A failed queue query counts as 0 waiting bytes, so Read keeps waiting instead of
                // reporting an error.
                if (!IsOpen || Ftdi.FT_GetQueueStatus(m_handle, ref rx) != Ftdi.FT_STATUS.FT_OK)
                    return 0;
                return (int)rx;
            }
        }

        public void Open()
        {
            if (IsOpen)
                return;
            IntPtr handle = IntPtr.Zero;
            // A non-empty serial always wins over the index; the flag 1u passed to FT_OpenEx
            // selects opening by serial number.
            Ftdi.FT_STATUS status = !string.IsNullOrEmpty(m_serial) ? Ftdi.FT_OpenEx(m_serial, 1u, ref handle) : Ftdi.FT_Open((uint)m_index, ref handle);
            if (status == Ftdi.FT_STATUS.FT_OK)
            {
                // The handle is stored before configuring, so the Close call on a later failure
                // releases it.
                m_handle = handle;
                // The chain stops at the first failing call and keeps that call's status, so the
                // exception and ConnectionStatus name the step that failed.
                if ((status = Ftdi.FT_SetBaudRate(handle, m_baud)) == Ftdi.FT_STATUS.FT_OK &&
                    (status = Ftdi.FT_SetDataCharacteristics(handle, 8, 0, 0)) == Ftdi.FT_STATUS.FT_OK &&
                    (status = Ftdi.FT_SetFlowControl(handle, 0, 0, 0)) == Ftdi.FT_STATUS.FT_OK &&
                    (status = Ftdi.FT_SetTimeouts(handle, 0u, 0u)) == Ftdi.FT_STATUS.FT_OK)
                {
                    // Event mask 1u asks the driver to signal m_rx_event whenever characters are
                    // received.
                    status = Ftdi.FT_SetEventNotification(handle, 1u, m_rx_event.SafeWaitHandle);
                }
            }
            if (status != Ftdi.FT_STATUS.FT_OK)
            {
                m_lastError = status.ToString();
                Close();
                throw new IOException("Couldn't open " + Name + ", err: " + status);
            }
            // Clears an earlier failure so ConnectionStatus no longer appends it.
            m_lastError = null;
        }

        public void Close()
        {
            // Zeroing the field before FT_Close makes IsOpen false at once; setting the event
            // afterwards releases a Read blocked in WaitOne, which loops, sees the link closed and
            // returns 0.
            IntPtr handle = m_handle;
            m_handle = IntPtr.Zero;
            if (handle != IntPtr.Zero)
                Ftdi.FT_Close(handle);
            m_rx_event.Set();
        }

        public void FlushRead()
        {
            if (IsOpen)
                Ftdi.FT_Purge(m_handle, 1u);
        }

        /// <summary>
        /// Returns the bytes read, 0 when closed, -138 when nothing arrives within the timeout and
        /// -5 on a driver error.
        /// </summary>
        public int Read(ref byte[] buffer, int offset, int max_length, int millisecondsTimeout, out DateTime source)
        {
            source = DateTime.Now;
            int waiting;
            // The queue is checked before any waiting, so bytes already queued are returned
            // without touching the event.
            while ((waiting = WaitingBytes) <= 0)
            {
                if (!IsOpen)
                    return 0;
                // Reset before the second look, so data arriving in between still sets it.
                m_rx_event.Reset();
                if (WaitingBytes > 0)
                    continue;
                // A wake-up with no data, as from Close, loops back and rechecks; only an expired
                // wait gives -138.
                if (!m_rx_event.WaitOne(millisecondsTimeout))
                    return -138;
            }
            // Only bytes already queued are requested, capped at max_length: with 10 waiting and
            // max_length 4, 4 are read and 6 stay for the next call.
            byte[] data = new byte[Math.Min(waiting, max_length)];
            uint read = 0;
            if (Ftdi.FT_Read(m_handle, data, (uint)data.Length, ref read) != Ftdi.FT_STATUS.FT_OK)
                return -5;
            Array.Copy(data, 0, buffer, offset, (int)read);
            source = DateTime.Now;
            // AfterRead gets the caller's buffer with the offset and the count actually copied.
            if (AfterRead != null)
                AfterRead(this, buffer, offset, (int)read);
            return (int)read;
        }

        public int Write(byte[] buffer, int offset, int max_length)
        {
            if (!IsOpen)
                return 0;
            // BeforeWrite sees the bytes even when the write then fails.
            if (BeforeWrite != null)
                BeforeWrite(this, buffer, offset, max_length);
            // The slice is copied because FT_Write sends from the start of the array it gets.
            byte[] data = new byte[max_length];
            Array.Copy(buffer, offset, data, 0, max_length);
            uint written = 0;
            // A driver failure gives -1, kept apart from 0 for a closed link.
            if (Ftdi.FT_Write(m_handle, data, max_length, ref written) != Ftdi.FT_STATUS.FT_OK)
                return -1;
            return (int)written;
        }

        /// <summary>
        /// Returns null when closed; the wait handle is set when received characters are waiting.
        /// </summary>
        public IAsyncResult BeginRead(ref byte[] buffer, int offset, int max_length)
        {
            if (!IsOpen)
                return null;
            // Bytes already queued raise no new event, so after the reset the queue is checked
            // and, if non-empty, the handle is set by hand and marked synchronous.
            m_rx_event.Reset();
            UsbAsyncResult ret = new UsbAsyncResult();
            ret.Buffer = buffer;
            ret.Offset = offset;
            ret.Length = max_length;
            ret.AsyncWaitHandle = m_rx_event;
            if (WaitingBytes > 0)
            {
                ret.CompletedSynchronously = true;
                m_rx_event.Set();
            }
            return ret;
        }

        public int EndRead(IAsyncResult result, out DateTime source)
        {
            UsbAsyncResult ar = (UsbAsyncResult)result;
            byte[] buffer = ar.Buffer;
            // With timeout 0 the read never blocks: a handle set by Close gives 0, and a signal
            // with nothing queued gives -138.
            return Read(ref buffer, ar.Offset, ar.Length, 0, out source);
        }

        public void DoSequence(Action<object> sequence, object args)
        {
            // Sequences on one instance run one at a time across threads; plain Read and Write
            // calls outside a sequence take no lock.
            lock (m_sequenceLock)
            {
                sequence(args);
            }
        }

        public void Dispose()
        {
            Close();
        }

        public bool Equals(IOpcTransport other)
        {
            UsbFtdiCommunication usb = other as UsbFtdiCommunication;
            // Equality means naming the same device the same way: index 2 with serial null equals
            // only another index-2 instance with no serial.
            return usb != null && usb.m_index == m_index && string.Equals(usb.m_serial, m_serial);
        }

        class UsbAsyncResult : IAsyncResult
        {
            public byte[] Buffer;
            public int Offset;
            public int Length;
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get; set; }
            public bool CompletedSynchronously { get; set; }
            public bool IsCompleted
            {
                // Polls the shared event without blocking, so a later Reset by Read or BeginRead
                // turns a completed result back to false.
                get { return AsyncWaitHandle.WaitOne(0); }
            }
        }
    }
}
