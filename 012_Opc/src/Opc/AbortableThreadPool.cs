using System;
using System.Collections.Generic;
using System.Threading;

namespace Opc
{
    /// <summary>
    /// A thread pool front that keeps its queued and running work items, so that a caller can
    /// cancel the ones that match a predicate: queued items are dropped, running items are
    /// aborted when that is allowed.
    /// </summary>
    public static class AbortableThreadPool
    {
        #region Private Members
        private static readonly LinkedList<WorkItem> _callbacks = new LinkedList<WorkItem>();
        private static readonly Dictionary<WorkItem, Thread> _threads = new Dictionary<WorkItem, Thread>();
        #endregion

        #region Public Methods
        /// <summary>
        /// Queues callback with state; returns false when the pool refuses the item.
        /// </summary>
        public static bool QueueUserWorkItem(WaitCallback callback, Object state)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            WorkItem item = new WorkItem(callback, state, ExecutionContext.Capture());
            lock (_callbacks)
                _callbacks.AddLast(item);
            return ThreadPool.QueueUserWorkItem(new WaitCallback(HandleItem));
        }

        /// <summary>
        /// Cancels the items whose state matches; returns how many were cancelled.
        /// </summary>
        public static int Cancel(Predicate<Object> match, bool allowAbort)
        {
            int count = 0;
            lock (_callbacks)
            {
                LinkedListNode<WorkItem> node = _callbacks.First;
                while (node != null)
                {
                    LinkedListNode<WorkItem> next = node.Next;
                    if (match(node.Value.State))
                    {
                        _callbacks.Remove(node);
                        count++;
                    }
                    node = next;
                }
            }

            if (allowAbort)
            {
                lock (_threads)
                {
                    foreach (KeyValuePair<WorkItem, Thread> running in _threads)
                    {
                        if (match(running.Key.State))
                        {
                            running.Value.Abort();
                            count++;
                        }
                    }
                }
            }
            return count;
        }
        #endregion

        #region Private Methods
        private static void HandleItem(object ignored)
        {
            WorkItem item = null;
            try
            {
                lock (_callbacks)
                {
                    if (_callbacks.Count > 0)
                    {
                        item = _callbacks.First.Value;
                        _callbacks.RemoveFirst();
                    }
                    if (item == null)
                        return;
                    lock (_threads)
                        _threads.Add(item, Thread.CurrentThread);
                }
                ExecutionContext.Run(item.Context, delegate { item.Callback(item.State); }, null);
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            finally
            {
                if (item != null)
                {
                    lock (_threads)
                        _threads.Remove(item);
                }
            }
        }
        #endregion
    }
}
