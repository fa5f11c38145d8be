/*
 * Polls subscribed nodes on a background thread, each at its own interval in milliseconds. It
 * reads their Value attribute through the MasterDataStore and raises ValuesFetched with what was
 * read. AddItem and RemoveItem share m_items with the worker: the worker starts when the first
 * item arrives and stops when the last one leaves, and the lock on m_items keeps those two
 * transitions apart. Each item's ServerTimestamp marks its last read, and the worker compares it
 * with the interval to decide what is due.
 */
using System;
using System.Collections.Generic;
using Opc.Types;
using System.Collections.Concurrent;
using System.Threading;
using System.Diagnostics;

namespace Opc
{
    internal class ValueSubscriber : IDisposable
    {
        private class SubscribeValueItem
        {
            /// <summary>
            /// The worker passes this same object both to the read and to ValuesFetched.
            /// </summary>
            public DataValueEx Value;
            /// <summary>
            /// Minimum time in milliseconds between two reads of this node.
            /// </summary>
            public double Frequency;

            public SubscribeValueItem(DataValueEx value, double Frequency)
            {
                this.Value = value;
                this.Frequency = Frequency;
                // Backdating by a day makes the item due on the worker's next pass for any
                // interval under a day.
                this.Value.ServerTimestamp = DateTime.UtcNow.AddDays(-1);
            }
        }

        public delegate void ValuesFetchedHandler(object sender, ICollection<DataValueEx> items);

        public event ValuesFetchedHandler ValuesFetched;

        /// <summary>
        /// Keyed by node id, so each node is polled once however many subscriptions ask for it.
        /// </summary>
        private ConcurrentDictionary<NodeId, SubscribeValueItem> m_items = new ConcurrentDictionary<NodeId, SubscribeValueItem>();
        private Thread m_workerThread;
        private MasterDataStore m_datastore;
        /// <summary>
        /// Loop flag that the worker checks and that is cleared to make it stop; it also tells
        /// AddItem whether a worker must be started.
        /// </summary>
        private bool m_workerIsStarted;
        /// <summary>
        /// The last logged failure, kept so the same message is not logged on every pass.
        /// </summary>
        private Exception m_lastError;

        public ValueSubscriber(MasterDataStore masterStore)
        {
            this.m_datastore = masterStore;
        }


        public void AddItem(NodeId nodeId, double frequency)
        {
            SubscribeValueItem si = new SubscribeValueItem(
                new DataValueEx(nodeId, AttributeIds.Value, null, StatusCodes.Good, new DateTime()),
                frequency);

            // A second subscription to the same node keeps the existing item with the shorter
            // interval: with 1000 stored, adding 250 leaves 250, and adding 2000 leaves 1000.
            m_items.AddOrUpdate(si.Value.NodeId, si, (key, old) =>
                {
                    old.Frequency = Math.Min(frequency, old.Frequency);
                    return old;
                });

            // The worker is started and stopped under one lock, so concurrent calls never join
            // or replace a thread that another call is starting.
            lock (m_items)
            {
                if (m_workerIsStarted == false)
                {
                    // Joins any earlier worker that has been told to stop before a new one takes
                    // its place.
                    WaitForWorkerExit();

                    m_workerIsStarted = true;
                    m_workerThread = new Thread(this.m_worker_DoWork);
                    m_workerThread.Name = "ValueSubscriber";
                    m_workerThread.IsBackground = true;
                    m_workerThread.Start();
                }
            }
        }

        public bool SetFrequence(NodeId nodeId, double frequency)
        {
            System.Diagnostics.Trace.WriteLine("Setting subscipe item sampling");

            SubscribeValueItem s;
            if (m_items.TryGetValue(nodeId, out s))
            {
                // Replaces the interval outright, so unlike AddItem it can also make sampling
                // slower.
                s.Frequency = frequency;
                return true;
            }
            return false;
        }


        public bool RemoveItem(NodeId nodeId)
        {
            SubscribeValueItem tmp;

            if (m_items.TryRemove(nodeId, out tmp) == false)
                return false;

            lock (m_items)
            {
                // Removing the last item stops the worker; while items remain, the flag stays set
                // and nothing waits.
                if (m_items.Count <= 0)
                    m_workerIsStarted = false;

                if (m_workerIsStarted == false)
                    WaitForWorkerExit();
            }

            return true;
        }

        private void m_worker_DoWork()
        {
            List<DataValueEx> fetchedItems = null;

            // Each pass reads the items that are due, or sleeps, and then raises ValuesFetched.
            while (m_workerIsStarted == true)
            {
                if (fetchedItems == null)
                {
                    fetchedItems = new List<DataValueEx>();

                } else
                {
                    fetchedItems.Clear();
                }

                try
                {
                    TimeSpan ts;

                    foreach (SubscribeValueItem val in m_items.Values)
                    {
                        ts = DateTime.UtcNow - val.Value.ServerTimestamp;
                        // An item is due when at least Frequency milliseconds have passed since
                        // its last read.
                        if (ts.TotalMilliseconds >= val.Frequency)
                            fetchedItems.Add(val.Value);
                    }

                    if (fetchedItems.Count > 0)
                    {
                        // Reads with a maximum age of 0.
                        m_datastore.ReadNodeAttributes(fetchedItems, 0);

                        // Stops without stamping or raising the event when the subscriber was
                        // stopped during the read.
                        if (m_workerIsStarted == false)
                            break;


                        foreach (DataValueEx va in fetchedItems)
                        {
                            // The read time becomes the start of each item's next interval.
                            va.ServerTimestamp = DateTime.UtcNow;
                        }
                    }
                    else
                    {
                        // Finds the shortest time until any item is due, e.g. an item with a 1000
                        // ms interval read 300 ms ago leaves 700. The sleep is capped at 500 ms;
                        // with no items the value stays at the maximum and is capped as well.
                        double sleep = double.MaxValue;
                        foreach (SubscribeValueItem si in m_items.Values)
                        {
                            TimeSpan time = (DateTime.UtcNow - si.Value.ServerTimestamp);
                            sleep = Math.Min(si.Frequency - time.TotalMilliseconds, sleep);
                        }

                        if (sleep > 0)
                        {
                            Thread.Sleep((int)Math.Min(500, sleep));
                        }
                    }

                    m_lastError = null;

                    if (m_workerIsStarted == true)
                    {
                        // Raised after every pass, including with an empty list when nothing was
                        // due; a handler failure is traced and the loop continues.
                        if (ValuesFetched != null)
                        {
                            try
                            {
                                ValuesFetched(this, fetchedItems);
                            }
                            catch (Exception exception)
                            {
                                System.Diagnostics.Trace.TraceWarning("Error during ValuesFetched event: " + exception.Message);
                            }
                        }

                        // A new list is made on the next pass, so the list handed to handlers is
                        // not cleared under them.
                        fetchedItems = null;
                    }
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception exception)
                {
                    if (m_workerIsStarted == true)
                    {
                        // A failure with the same message as the last one is logged only once,
                        // until a clean pass resets m_lastError.
                        if (m_lastError == null || m_lastError.Message != exception.Message)
                        {
                            OpcTcpServer.LogException("Error in ValueSubscriber DoWork", exception, System.Diagnostics.EventLogEntryType.Error);
                        }
                        m_lastError = exception;
                    }
                    else
                        break;
                }
            }
        }

        public void Dispose()
        {
            // Clears the flag, waits for the worker to exit, and drops the thread.
            this.m_workerIsStarted = false;
            WaitForWorkerExit();
            this.m_workerThread = null;
        }

        private void WaitForWorkerExit()
        {
            // The flag is cleared here as well, so every caller of this method stops the loop.
            this.m_workerIsStarted = false;

            if (this.m_workerThread != null)
            {
                // Waits up to 10 seconds for the loop to see the cleared flag, then aborts the
                // thread.
                if (!this.m_workerThread.Join(10000))
                {
                    System.Diagnostics.Trace.TraceWarning("Aborting value thread");
                    this.m_workerThread.Abort();
                }

                this.m_workerThread = null;
            }
        }
    }
}
