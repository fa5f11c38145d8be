/*
 * Wraps an IOpcTransport so incoming data is pushed rather than polled. A background thread blocks
 * on the base transport, copies each chunk into a new array, queues it (at most 100 segments) and
 * raises DataRecieved. Read, and the BeginRead/EndRead pair, drain that queue under m_lockObject.
 * m_read_event is signaled when data arrives or on error or close, and reset when a reader finds
 * the queue empty. Open must be called first: it sets m_reopen_when_needed, without which
 * EnsureOpen refuses to reopen the base transport or restart the thread. The public Close clears
 * that flag, while internal closes after failures keep it so later calls reopen automatically.
 * Writes, status and DoSequence go straight to the base transport.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace DRAVAVAN.ServerSettings
{
    public class AutonomousEventTransport : IOpcFacadeTransport, IOpcAutonomousEventTransport
    {
        /// <summary>
        /// The maximum mediated packets in the queue at once.
        /// </summary>
        private const int QUEUE_LIMIT = 100;
        /// <summary>
        /// Guards m_data and the open/close transitions. PostMessageCallback, the readers and
        /// Open/Close all take it.
        /// </summary>
        private object m_lockObject = new object();
        /// <summary>
        /// FIFO of received chunks. A partly consumed chunk stays at the head with its Offset
        /// advanced and its Length reduced.
        /// </summary>
        private Queue<DataSegment> m_data = new Queue<DataSegment>();

        public event DataAsyncHandler DataRecieved;
        public event ErrorAsyncHandler ErrorRecieved;

        /// <summary>
        /// Mutable on purpose, so ReadFromQueue can consume part of a chunk in place.
        /// </summary>
        private class DataSegment
        {
            public byte[] Array;
            public int Offset;
            public int Length;
            public DateTime Source;

            public DataSegment(byte[] data, int offset, int length, DateTime source)
            {
                this.Array = data;
                this.Offset = offset;
                this.Length = length;
                this.Source = source;
            }
        }

        IOpcTransport m_sub_transport = null;

        /// <summary>
        /// m_close_event only wakes the read thread out of its wait in WaitForSubTransport.
        /// m_read_event is manual-reset: once set it stays set until a reader sees an empty queue,
        /// and all readers wait on it.
        /// </summary>
        ManualResetEvent m_close_event = new ManualResetEvent(false);
        ManualResetEvent m_read_event = new ManualResetEvent(false);

        /// <summary>
        /// Subscriptions are attached directly to the base transport, so handlers fire on its own
        /// writes and reads, not on the queue.
        /// </summary>
        event DataEventHandler IOpcTransport.BeforeWrite
        {
            add { this.BaseTransport.BeforeWrite += value; }
            remove { this.BaseTransport.BeforeWrite -= value; }
        }
        event DataEventHandler IOpcTransport.AfterRead
        {
            add { this.BaseTransport.AfterRead += value; }
            remove { this.BaseTransport.AfterRead -= value; }
        }

        public bool IsOpen
        {
            get;
            private set;
        }

        public string ConnectionStatus
        {
            get
            {
                return this.BaseTransport.ConnectionStatus;
            }
        }

        public virtual IOpcTransport BaseTransport
        {
            get
            {
                return this.m_sub_transport;
            }
        }

        public int WaitingBytes
        {
            get
            {
                using (TimedLock _lock = TimedLock.Lock(this.m_lockObject))
                {
                    return _waitingBytes;
                }
            }
        }

        /// <summary>
        /// The empty check and the reset happen under the same lock that PostMessageCallback holds
        /// while enqueuing and setting the event. Because of this, an arrival cannot be signaled
        /// between the check and the reset and then lost.
        /// </summary>
        private int GetWaitingBytesAndReset()
        {
            using (TimedLock _lock = TimedLock.Lock(this.m_lockObject))
            {
                int ret = _waitingBytes;
                if (ret <= 0)
                {
                    this.m_read_event.Reset();
                }
                return ret;
            }
        }

        /// <summary>
        /// Reads the queue without locking, so callers must hold m_lockObject. It reports 0 when
        /// closed even if segments remain queued.
        /// </summary>
        public int _waitingBytes
        {
            get
            {
                if (!this.IsOpen)
                {
                    return 0;
                }
                int ret = 0;
                foreach (DataSegment data in this.m_data)
                {
                    ret += data.Length;
                }
                return ret;
            }
        }

        /// <summary>
        /// Reads nothing itself. It returns a result whose wait handle is the shared m_read_event,
        /// signaled at once if data is already queued, and it keeps the caller's buffer so EndRead
        /// copies into that same array. Returns null when EnsureOpen fails or an exception forces
        /// an internal close.
        /// </summary>
        public System.IAsyncResult BeginRead(ref byte[] buffer, int offset, int max_length)
        {
            if (!this.EnsureOpen())
            {
                return null;
            }
            try
            {
                AutonomousAsyncResult ret = new AutonomousAsyncResult();
                ret.AsyncWaitHandle = this.m_read_event;
                ret.Buffer = buffer;
                ret.Offset = offset;
                ret.Length = max_length;
                using (TimedLock _lock = TimedLock.Lock(this.m_lockObject))
                {
                    //Set or reset according to buffer
                    if (this.WaitingBytes > 0)
                    {
                        ret.CompletedSynchronously = true;
                        this.m_read_event.Set();
                    }
                    else
                    {
                        this.m_read_event.Reset();
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning("Exception in autonomous BeginRead: " + ex.Message);
                this.Close(true);
                return null;
            }
        }

        /// <summary>
        /// Returns -1 while the shared event is still unsignaled, 0 once the transport is closed,
        /// and otherwise drains the queue without waiting. The event is also set on errors and
        /// close, so a completed result can still yield 0.
        /// </summary>
        public int EndRead(System.IAsyncResult result, out System.DateTime source)
        {
            try
            {
                if (!this.IsOpen)
                {
                    source = DateTime.Now;
                    return 0;
                }
                AutonomousAsyncResult ar = (AutonomousAsyncResult)result;
                byte[] buffer = ar.Buffer;
                int offset = ar.Offset;
                int max_length = ar.Length;

                if (ar.IsCompleted)
                {
                    return this.ReadFromQueue(ref buffer, offset, max_length, 0, out source);
                }
                source = DateTime.Now;
                return -1;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning("Exception in usb EndRead: " + ex.Message);
                this.Close(true);

                source = DateTime.Now;
                return -1;
            }
        }

        /// <summary>
        /// The timeout goes to m_read_event.WaitOne, so Timeout.Infinite blocks until data, an
        /// error or close.
        /// </summary>
        public int Read(ref byte[] buffer, int offset, int max_length, int millisecondsTimeout, out DateTime source)
        {
            if (!this.EnsureOpen())
            {
                source = DateTime.Now;
                return 0;
            }
            return this.ReadFromQueue(ref buffer, offset, max_length, millisecondsTimeout, out source);
        }

        /// <summary>
        /// Returns 0 when closed or after a public Close, and -138 on timeout. Otherwise it copies
        /// across segments in order. Example: segments of 5 and 10 bytes with max_length 8 copies 5
        /// bytes and then 3. The first segment is dequeued, the second keeps Offset+3 and Length 7,
        /// the method returns 8, and source is the second segment's time.
        /// </summary>
        private int ReadFromQueue(ref byte[] buffer, int offset, int max_length, int millisecondsTimeout, out DateTime source)
        {
            // Loops because the event is also set on errors and close: after waking, the queue is
            // checked again instead of assuming data arrived.
            while (this.GetWaitingBytesAndReset() <= 0)
            {
                if (!this.IsOpen || !this.m_reopen_when_needed)
                {
                    source = DateTime.Now;
                    return 0;
                }
                //Wait for data to come
                if (!this.m_read_event.WaitOne(millisecondsTimeout))
                {
                    source = DateTime.Now;
                    return -138;
                }
            }

            //While we still have space, and data to pull...
            using (TimedLock _lock = TimedLock.Lock(this.m_lockObject))
            {
                int ret = 0;
                source = DateTime.Now;

                while (max_length > 0 && this.m_data.Count > 0)
                {
                    DataSegment data = this.m_data.Peek();
                    source = data.Source; //Lets get the last source this occurs

                    //copy what we need
                    int to_copy = Math.Min(data.Length, max_length);
                    Array.Copy(data.Array, data.Offset,
                        buffer, offset,
                        to_copy);

                    //incriment everything based upon what we did
                    max_length -= to_copy;
                    offset += to_copy;
                    ret += to_copy;
                    data.Length -= to_copy;
                    data.Offset += to_copy;

                    //check the end conditions
                    if (data.Length <= 0)
                    {
                        this.m_data.Dequeue();
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Writes are synchronous and pass straight through. Only reads are queued.
        /// </summary>
        public virtual int Write(byte[] buffer, int offset, int max_length)
        {
            if (!this.EnsureOpen())
            {
                return 0;
            }
            return this.BaseTransport.Write(buffer, offset, max_length);
        }

        /// <summary>
        /// Set by Open and cleared only by the public Close or Dispose. While it is false,
        /// EnsureOpen refuses every operation and ReadFromQueue returns 0.
        /// </summary>
        private bool m_reopen_when_needed = false;

        /// <summary>
        /// m_readThreadIsRunning is cleared only in the thread's finally block.
        /// m_continue_read_thread is the stop request the thread polls between reads.
        /// </summary>
        bool m_readThreadIsRunning = false;
        bool m_continue_read_thread = false;

        System.Threading.Thread m_readThread = null;

        /// <summary>
        /// Wrapping another instance of this class is rejected. The base transport is not opened
        /// here; Open does that.
        /// </summary>
        public AutonomousEventTransport(IOpcTransport transport)
        {
            if (transport is AutonomousEventTransport)
            {
                throw new ArgumentException("Double wrap", "base_transport");
            }
            this.m_sub_transport = transport;
        }

        /// <summary>
        /// Sets m_read_event so blocked readers wake and re-check state. Does nothing once closed,
        /// so on a deliberate Close subscribers do not get the thread's final CloseDownException.
        /// Exceptions from handlers are traced and swallowed.
        /// </summary>
        private void PostErrorCallback(Exception err)
        {
            try
            {
                if (!this.IsOpen)
                {
                    return;
                }
                this.m_read_event.Set();

                if (this.ErrorRecieved != null)
                {
                    this.ErrorRecieved(this, err);
                } 
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Exception in ErrorRecieved event: " + ex.Message);
            }
        }

        /// <summary>
        /// When 100 segments are already queued the chunk is not queued, but DataRecieved is still
        /// raised with it. The event is raised after the lock is released.
        /// </summary>
        private void PostMessageCallback(byte[] buffer, int offset, int length, DateTime source)
        {
            try
            {

                using (TimedLock _lock = TimedLock.Lock(this.m_lockObject))
                {
                    if (!this.IsOpen)
                    {
                        return;
                    }
                    if (m_data.Count < QUEUE_LIMIT)
                    {
                        DataSegment data = new DataSegment(buffer, offset, length, source);
                        this.m_data.Enqueue(data);
                    }
                    else
                    {
                        System.Diagnostics.Trace.WriteLine("Queue limit busted");
                    }
                    this.m_read_event.Set();
                }

                if (this.DataRecieved != null)
                {
                    this.DataRecieved(this, buffer, offset, length, source);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Exception in DataRecieved event: " + ex.Message);
            }
        }

        /// <summary>
        /// Skips only when the thread is both running and not asked to stop. m_close_event is reset
        /// before Start so a close signal left from an earlier stop does not end the new thread at
        /// once. The thread is a background thread, so it does not keep the process alive.
        /// </summary>
        private void _startReadThread()
        {
            if (this.m_continue_read_thread && this.m_readThreadIsRunning)
            {
                return;
            }

            this.m_readThread = new Thread(new ParameterizedThreadStart(this.ReadThread));
            this.m_readThread.Name = "AutonomousEventTransport";
            this.m_readThread.IsBackground = true;
            this.m_readThread.Priority = ThreadPriority.AboveNormal;
            this.m_continue_read_thread = true;
            //done again after thread end just to be 100% sure
            m_close_event.Reset();
            this.m_readThread.Start();
            this.m_readThreadIsRunning = true;
        }

        /// <summary>
        /// Only signals the thread to stop and wakes both waits. Waiting for it to finish is
        /// _waitForThreadEnd's job.
        /// </summary>
        private void _stopReadThread()
        {
            if (!this.m_continue_read_thread && !this.m_readThreadIsRunning)
            {
                return;
            }
            System.Diagnostics.Trace.WriteLine("Closing Autonomous async reader thread");
            this.m_continue_read_thread = false;
            try
            {
                this.m_read_event.Set();
            }
            catch { }
            try
            {
                this.m_close_event.Set();
            }
            catch { }
        }

        /// <summary>
        /// Joins for up to timeout ms and aborts the thread if kill is set. The reference is
        /// cleared either way, and any exception is traced rather than thrown.
        /// </summary>
        private void _waitForThreadEnd(int timeout, bool kill)
        {
            try
            {
                //WAIT UNTIL read thread has ended:
                if (this.m_readThread != null)
                {
                    if (!this.m_readThread.Join(timeout))
                    {
                        if (kill)
                        {
                            System.Diagnostics.Trace.TraceWarning("Aborting autonomous read thread");
                            this.m_readThread.Abort();
                        }
                    }

                    this.m_readThread = null;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning("Error in _waitForThreadEnd: " + ex.Message);
            }
        }

        
        /// <summary>
        /// Returns 0 when there is no base transport, BeginRead returns null, the wait times out,
        /// m_close_event fires, or a stop is requested. WaitAny returns 1 only for the base read
        /// handle. If both handles are signaled it returns the lowest index, so close wins over
        /// data.
        /// </summary>
        private int WaitForSubTransport(ref byte[] buffer, int offset, int max_length,
            int milliseconds, out DateTime source)
        {
            source = DateTime.Now;
            IOpcTransport transport = this.BaseTransport;
            if (transport == null)
            {
                return 0;
            }

            IAsyncResult waitForData = transport.BeginRead(ref buffer, offset, max_length);
            if (waitForData == null)
            {
                return 0;
            }

            if (System.Threading.WaitHandle.WaitAny(new System.Threading.WaitHandle[] { 
                m_close_event, 
                waitForData.AsyncWaitHandle }, milliseconds) != 1)
            {
                return 0;
            }

            if (transport == null || !this.m_continue_read_thread)
            {
                return 0;
            }

            return transport.EndRead(waitForData, out source);
        }

        /// <summary>
        /// Each pass blocks for one byte, then takes whatever the base reports waiting, up to the
        /// 1024-byte buffer, and posts that as one chunk. A 0 result, a closed base or a stop
        /// request ends the thread. Negative sizes are reported as errors: the counter goes 0, 1,
        /// 2, 3 with three error posts, and a fourth consecutive negative ends the thread. A
        /// successful read resets the counter.
        /// </summary>
        private void ReadThread(object arg)
        {
            try
            {
                byte[] msg = new byte[1024];
                int size;
                System.DateTime source;

                int error_counter = 0;

                System.Diagnostics.Trace.WriteLine("Autonomous Transport Read Thread started");

                while (m_continue_read_thread)
                {
                    try
                    {
                        int offset = 0;

                        //wait for first data
                        size = WaitForSubTransport(ref msg, offset, 1, Timeout.Infinite, out source);

                        if (!m_continue_read_thread || size == 0 || !this.BaseTransport.IsOpen)
                        {
                            break;
                        }

                        if (size < 0) //bad return value
                        {
                            if (error_counter >= 3)
                            {
                                break;
                            }
                            error_counter++;
                            this.PostErrorCallback(new IOException("Error recieved from connection: " + size));
                            continue;//needs to do so cleanly
                        }

                        error_counter = 0;

                        //then read stuff we know will be there
                        offset += size;


                        // Uses a zero timeout and asks for no more than the base reports waiting
                        // or the buffer can still hold.
                        if (this.BaseTransport.WaitingBytes > 0)
                        {
                            size = this.BaseTransport.Read(ref msg, offset,
                                Math.Min(this.BaseTransport.WaitingBytes, msg.Length - offset),
                                0, out source);

                            if (!m_continue_read_thread || size == 0 || !this.BaseTransport.IsOpen)
                            {
                                break;
                            }

                            if (size < 0) //bad return value
                            {
                                if (error_counter >= 3)
                                {
                                    break;
                                }
                                error_counter++;
                                this.PostErrorCallback(new IOException("Error recieved from connection: " + size));

                                continue;//needs to do so cleanly
                            }

                            error_counter = 0;

                            //and offset if we pulled more
                            offset += size;
                        }

                        //copy to new and post
                        byte[] buffer = new byte[offset];
                        // A fresh array is needed because msg is reused on the next pass while
                        // queued segments still point at their arrays.
                        Array.Copy(msg, buffer, offset);
                        PostMessageCallback(buffer, 0, buffer.Length, source);
                    }
                    catch (ThreadAbortException)
                    {
                        System.Diagnostics.Trace.TraceWarning("ThreadAbortException in AutonomousReadThread");
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.TraceWarning("Exception in AutonomousReadThread: " + ex.Message);
                        this.PostErrorCallback(ex);
                    }
                }
            }
            finally
            {
                // Clearing the running flag lets EnsureOpen start a new thread. The
                // CloseDownException reaches subscribers only if the wrapper is still open, for
                // example when the base transport closed on its own.
                this.m_readThreadIsRunning = false;
                System.Diagnostics.Trace.WriteLine("Autonomous Transport Read Thread ended");
                this.PostErrorCallback(new CloseDownException());
            }
        }

        /// <summary>
        /// Opens the base transport first, then under the lock marks reopening as allowed and
        /// starts the read thread. Because IsOpen is still false until the end, any chunk the new
        /// thread reads before then is dropped by PostMessageCallback, and the queue is cleared of
        /// stale data.
        /// </summary>
        public void Open()
        {
            if (!this.BaseTransport.IsOpen)
            {
                this.BaseTransport.Open();
            }

            using (TimedLock _lock = TimedLock.Lock(this.m_lockObject))
            {
                this.m_reopen_when_needed = true;
                if (this.IsOpen)
                {
                    return;
                }
                if (this.m_read_event.SafeWaitHandle.IsClosed || this.m_read_event.SafeWaitHandle.IsInvalid)
                {
                    System.Diagnostics.Trace.TraceWarning("Autonomous m_read_event had been closed");
                    this.m_read_event = new ManualResetEvent(false);
                }
                this._startReadThread();

                this.m_data.Clear();
                this.IsOpen = true;
            }
        }

        public void Close()
        {
            this.Close(false);
        }

        /// <summary>
        /// Does nothing when already closed. Flags and events are set first, outside the lock, so a
        /// thread waiting in WaitForSubTransport or a reader waiting on m_read_event wakes before
        /// the lock is taken. Then the base transport is closed and the thread is stopped and
        /// joined for up to 10 s, being aborted if still running. An internal close leaves
        /// m_reopen_when_needed set so the next EnsureOpen reopens.
        /// </summary>
        private void Close(bool internal_close)
        {
            if (!this.IsOpen)
            {
                return;
            }

            //Try to clear as much time as possible:
            try
            {
                if (!internal_close)
                {
                    this.m_reopen_when_needed = false;
                }

                this.IsOpen = false;
                this.m_continue_read_thread = false;
                m_close_event.Set();
                m_read_event.Set();

            }
            catch { }
            this.BaseTransport.Close();



            using (TimedLock _lock = TimedLock.Lock(this.m_lockObject))
            {

                if (!internal_close)
                {
                    this.m_reopen_when_needed = false;
                }

                this.m_close_event.Set();
                this.m_read_event.Set();

                this._stopReadThread();
                

                this.IsOpen = false;
                _waitForThreadEnd(10000, true);
            }
        }

        /// <summary>
        /// Flushes the base and drops queued segments. The event is not reset here; the next
        /// GetWaitingBytesAndReset does that.
        /// </summary>
        public void FlushRead()
        {
            if (!this.IsOpen)
            {
                return;
            }

            this.BaseTransport.FlushRead();
            using (TimedLock _lock = TimedLock.Lock(this.m_lockObject))
            {
                this.m_data.Clear();
            }
        }

        /// <summary>
        /// Checks in order: whether Open was called, whether the wrapper is open, whether the base
        /// transport is open, and whether the read thread is running, restarting whichever step is
        /// needed. Any failure does an internal close and returns false.
        /// </summary>
        private bool EnsureOpen()
        {
            //We do not support the feature
            if (!this.m_reopen_when_needed)
            {
                return false;
            }

            if (!this.IsOpen)
            {
                try
                {
                    this.Open();
                }
                catch (Exception)
                {
                    this.Close(true);
                    return false;
                }
            }

            if (!this.BaseTransport.IsOpen)
            {
                try
                {
                    this.BaseTransport.Open();
                }
                catch (Exception)
                {
                    this.Close(true);
                    return false;
                }
            }

            if (!this.m_readThreadIsRunning)
            {
                try
                {
                    using (TimedLock _lock = TimedLock.Lock(this.m_lockObject))
                    {
                        this._startReadThread();
                    }
                }
                catch (Exception)
                {
                    this.Close(true);
                    return false;
                }
            }

            return this.IsOpen;

            
        }

        /// <summary>
        /// IsCompleted polls the shared event with a zero timeout. Every outstanding result
        /// therefore becomes completed together once data, an error or close is signaled, and not
        /// completed again after a reader empties the queue.
        /// </summary>
        class AutonomousAsyncResult : IAsyncResult
        {
            public byte[] Buffer;
            public int Offset;
            public int Length;
            public object AsyncState { get; set; }
            public System.Threading.WaitHandle AsyncWaitHandle { get; set; }
            public bool CompletedSynchronously { get; set; }
            public bool IsCompleted //No need to lock here
            {
                get
                {
                    return this.AsyncWaitHandle.WaitOne(0);
                }
            }
        }

        /// <summary>
        /// Uses the public Close, so reopening is disabled before the base transport is disposed
        /// and released.
        /// </summary>
        public void Dispose()
        {
            this.Close();
            this.BaseTransport.Dispose();
            this.m_sub_transport = null;
        }


        /// <summary>
        /// Two wrappers are equal when their base transports are equal; nothing else is compared.
        /// </summary>
        public virtual bool Equals(IOpcTransport other)
        {
            //Cannot equal a different base type!
            if (other == null || !(other is AutonomousEventTransport))
            {
                return false;
            }
            return ((AutonomousEventTransport)other).BaseTransport.Equals(this.BaseTransport);
        }


        /// <summary>
        /// Runs on the base transport directly, without touching the queue or pausing the read
        /// thread.
        /// </summary>
        public void DoSequence(Action<object> sequence, object args)
        {
            this.BaseTransport.DoSequence(sequence, args);
        }
    }

}
