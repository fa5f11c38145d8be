/*
 * Bundles a WaitCallback, the state object to pass to it and an ExecutionContext into one
 * immutable holder; the internal constructor sets all three once, and internal read-only
 * properties expose them.
 */
using System;
using System.Threading;

namespace Opc
{
    /// <summary>
    /// A class to hold context information along with the 
    /// WaitCallback delegate and its state.
    /// </summary>
    public sealed class WorkItem
    {
        #region Private Members
        private readonly WaitCallback _callback;
        private readonly Object _state;
        /// <summary>
        /// The context is kept beside the callback, not applied here; whatever receives the
        /// WorkItem decides how to use it.
        /// </summary>
        private readonly ExecutionContext _ctx;
        #endregion
        #region Internal Properties
        internal WaitCallback Callback
        {
            get
            {
                return _callback;
            }

        }
        internal Object State
        {
            get
            {
                return _state;
            }

        }
        internal ExecutionContext Context
        {
            get
            {
                return _ctx;
            }

        }
        #endregion
        #region Class Constructor
        /// <summary>
        /// No argument is checked for null; each value is stored as passed and, being readonly,
        /// never changes afterwards.
        /// </summary>
        internal WorkItem(WaitCallback wc, Object state, ExecutionContext ctx)
        {
            _callback = wc;
            _state = state;
            _ctx = ctx;
        }
        #endregion
    }
}
