using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace DRAVAVAN.ServerSettings
{
    /// <summary>
    /// A transport over one stream (TCP socket, named pipe, serial port). A reader thread of its
    /// own keeps filling a receive queue from the stream (so that no free thread pool thread is
    /// needed for bytes to arrive); Read waits for the queue, and the wait handle of BeginRead is
    /// signalled while queued data is waiting or the link has closed.
    /// </summary>
    public abstract class StreamTransport : IOpcTransport
    {
        private object m_lockObject = new object();
        private object m_sequenceLock = new object();
        private Queue<byte> m_rx_data = new Queue<byte>();
        private DateTime m_rx_time = DateTime.Now;
        private ManualResetEvent m_rx_event = new ManualResetEvent(false);
        private Stream m_stream = null;
        private string m_lastError = null;

        public event DataEventHandler BeforeWrite;
        public event DataEventHandler AfterRead;

        /// <summary>
        /// Names the link (host:port, pipe or device name); transports of one type and one name
        /// are equal.
        /// </summary>
        protected abstract string Name { get; }

        /// <summary>
        /// Opens the link and returns its stream; throws when the link can't be opened.
        /// </summary>
        protected abstract Stream OpenStream();

        public bool IsOpen
        {
            get { return m_stream != null; }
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
                using (TimedLock _lock = TimedLock.Lock(m_lockObject))
                {
                    return m_rx_data.Count;
                }
            }
        }

        public void Open()
        {
            if (IsOpen)
                return;
            try
            {
                Stream stream = OpenStream();
                using (TimedLock _lock = TimedLock.Lock(m_lockObject))
                {
                    m_rx_data.Clear();
                    m_rx_event.Reset();
                    m_stream = stream;
                }
                m_lastError = null;
                Thread reader = new Thread(ReadStream);
                reader.IsBackground = true;
                reader.Start(stream);
            }
            catch (Exception ex)
            {
                m_lastError = ex.Message;
                Close();
                throw;
            }
        }

        private void ReadStream(object state)
        {
            Stream stream = (Stream)state;
            byte[] chunk = new byte[4096];
            try
            {
                while (true)
                {
                    int length = stream.Read(chunk, 0, chunk.Length);
                    if (length <= 0)
                    {
                        m_lastError = "Closed by the other end";
                        CloseStream(stream);
                        return;
                    }
                    using (TimedLock _lock = TimedLock.Lock(m_lockObject))
                    {
                        for (int i = 0; i < length; i++)
                            m_rx_data.Enqueue(chunk[i]);
                        m_rx_time = DateTime.Now;
                        m_rx_event.Set();
                    }
                }
            }
            catch (Exception ex)
            {
                if (stream == m_stream)
                    m_lastError = ex.Message;
                CloseStream(stream);
            }
        }

        public void Close()
        {
            CloseStream(m_stream);
        }

        /// <summary>
        /// Closes the stream if it is still the open one; the event is set so that waiting readers
        /// see the close at once.
        /// </summary>
        private void CloseStream(Stream stream)
        {
            using (TimedLock _lock = TimedLock.Lock(m_lockObject))
            {
                if (stream == null || stream != m_stream)
                    return;
                m_stream = null;
                m_rx_event.Set();
            }
            try
            {
                stream.Close();
            }
            catch { }
        }

        public void FlushRead()
        {
            using (TimedLock _lock = TimedLock.Lock(m_lockObject))
            {
                m_rx_data.Clear();
                if (IsOpen)
                    m_rx_event.Reset();
            }
        }

        /// <summary>
        /// Returns the bytes copied, 0 when the link is closed and -138 when nothing arrives
        /// within the timeout.
        /// </summary>
        public int Read(ref byte[] buffer, int offset, int max_length, int millisecondsTimeout, out DateTime source)
        {
            source = DateTime.Now;
            while (true)
            {
                using (TimedLock _lock = TimedLock.Lock(m_lockObject))
                {
                    if (m_rx_data.Count > 0)
                    {
                        int count = Math.Min(m_rx_data.Count, max_length);
                        for (int i = 0; i < count; i++)
                            buffer[offset + i] = m_rx_data.Dequeue();
                        if (m_rx_data.Count == 0 && IsOpen)
                            m_rx_event.Reset();
                        source = m_rx_time;
                        if (AfterRead != null)
                            AfterRead(this, buffer, offset, count);
                        return count;
                    }
                    if (!IsOpen)
                        return 0;
                    m_rx_event.Reset();
                }
                if (!m_rx_event.WaitOne(millisecondsTimeout))
                    return -138;
            }
        }

        public int Write(byte[] buffer, int offset, int max_length)
        {
            Stream stream = m_stream;
            if (stream == null)
                return 0;
            try
            {
                if (BeforeWrite != null)
                    BeforeWrite(this, buffer, offset, max_length);
                stream.Write(buffer, offset, max_length);
                stream.Flush();
                return max_length;
            }
            catch (Exception ex)
            {
                m_lastError = ex.Message;
                CloseStream(stream);
                return -1;
            }
        }

        /// <summary>
        /// Returns null when closed; the wait handle is set while data is queued.
        /// </summary>
        public IAsyncResult BeginRead(ref byte[] buffer, int offset, int max_length)
        {
            if (!IsOpen)
                return null;
            StreamAsyncResult ret = new StreamAsyncResult();
            ret.Buffer = buffer;
            ret.Offset = offset;
            ret.Length = max_length;
            ret.AsyncWaitHandle = m_rx_event;
            ret.CompletedSynchronously = WaitingBytes > 0;
            return ret;
        }

        public int EndRead(IAsyncResult result, out DateTime source)
        {
            StreamAsyncResult ar = (StreamAsyncResult)result;
            byte[] buffer = ar.Buffer;
            return Read(ref buffer, ar.Offset, ar.Length, 0, out source);
        }

        public void DoSequence(Action<object> sequence, object args)
        {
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
            return other != null && other.GetType() == GetType() &&
                string.Equals(((StreamTransport)other).Name, Name, StringComparison.OrdinalIgnoreCase);
        }

        class StreamAsyncResult : IAsyncResult
        {
            public byte[] Buffer;
            public int Offset;
            public int Length;
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get; set; }
            public bool CompletedSynchronously { get; set; }
            public bool IsCompleted
            {
                get { return AsyncWaitHandle.WaitOne(0); }
            }
        }
    }
}
