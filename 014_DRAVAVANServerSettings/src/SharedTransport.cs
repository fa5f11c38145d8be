/*
 * Keeps one SharedLink record per physical link in a static list and points every wrapper at it,
 * matching a new transport against the stored ones with their Equals. Each wrapper counts once in
 * Users from construction to Dispose, and once in OpenUsers between its own Open and Close, so the
 * base transport opens with the first Open and closes when the open count reaches zero. Reads,
 * writes, events and status pass straight to the base transport without locking; Open, Close and
 * DoSequence lock the link record itself.
 */
using System;
using System.Collections.Generic;

namespace DRAVAVAN.ServerSettings
{
    /// <summary>
    /// Lets several monitors use one physical link (an RS485 bus, one TCP bridge). Every
    /// SharedTransport made with a transport equal to one already in use wraps that one instead,
    /// and the new duplicate is disposed. The link opens with the first user and closes with the
    /// last; DoSequence runs one user's exchange at a time.
    /// </summary>
    public class SharedTransport : IOpcFacadeTransport
    {
        /// <summary>
        /// Users counts wrappers not yet disposed; OpenUsers counts wrappers that called Open and
        /// not yet Close.
        /// </summary>
        private class SharedLink
        {
            public IOpcTransport Transport;
            public int Users;
            public int OpenUsers;
        }

        /// <summary>
        /// Static, so sharing spans every wrapper in the process; the list itself is the lock for
        /// adding, finding and removing links.
        /// </summary>
        private static List<SharedLink> s_links = new List<SharedLink>();

        private SharedLink m_link;
        private bool m_isOpen = false;
        private bool m_disposed = false;

        public SharedTransport(IOpcTransport transport)
        {
            if (transport == null)
                throw new ArgumentNullException("transport");
            lock (s_links)
            {
                // For a StreamTransport, equal means the same type and a name equal ignoring case,
                // so two TcpPort objects for "host:4568" share one link.
                m_link = s_links.Find(l => l.Transport.Equals(transport));
                if (m_link == null)
                {
                    m_link = new SharedLink() { Transport = transport };
                    s_links.Add(m_link);
                }
                else if (m_link.Transport != transport)
                {
                    // The caller's transport is disposed here, so after construction only
                    // BaseTransport should be used; passing the very same object again only adds a
                    // user.
                    transport.Dispose();
                }
                m_link.Users++;
            }
        }

        public IOpcTransport BaseTransport
        {
            get { return m_link.Transport; }
        }

        public event DataEventHandler BeforeWrite
        {
            add { BaseTransport.BeforeWrite += value; }
            remove { BaseTransport.BeforeWrite -= value; }
        }

        public event DataEventHandler AfterRead
        {
            add { BaseTransport.AfterRead += value; }
            remove { BaseTransport.AfterRead -= value; }
        }

        public bool IsOpen
        {
            // False once this wrapper closed, even while other users keep the base open, and false
            // when the base dropped on its own.
            get { return m_isOpen && BaseTransport.IsOpen; }
        }

        public string ConnectionStatus
        {
            get { return BaseTransport.ConnectionStatus; }
        }

        public int WaitingBytes
        {
            get { return BaseTransport.WaitingBytes; }
        }

        public void Open()
        {
            lock (m_link)
            {
                // Also reopens a base that closed underneath (for example the other end hung up)
                // while this wrapper still counts as open, without counting it twice.
                if (!BaseTransport.IsOpen)
                    BaseTransport.Open();
                if (!m_isOpen)
                {
                    m_isOpen = true;
                    m_link.OpenUsers++;
                }
            }
        }

        public void Close()
        {
            lock (m_link)
            {
                if (!m_isOpen)
                    return;
                m_isOpen = false;
                // Two users open: OpenUsers is 2; the first Close leaves 1 and the base open, the
                // second leaves 0 and closes it.
                if (--m_link.OpenUsers <= 0)
                    BaseTransport.Close();
            }
        }

        public void FlushRead()
        {
            BaseTransport.FlushRead();
        }

        public int Read(ref byte[] buffer, int offset, int max_length, int millisecondsTimeout, out DateTime source)
        {
            return BaseTransport.Read(ref buffer, offset, max_length, millisecondsTimeout, out source);
        }

        public int Write(byte[] buffer, int offset, int max_length)
        {
            return BaseTransport.Write(buffer, offset, max_length);
        }

        public IAsyncResult BeginRead(ref byte[] buffer, int offset, int max_length)
        {
            return BaseTransport.BeginRead(ref buffer, offset, max_length);
        }

        public int EndRead(IAsyncResult result, out DateTime source)
        {
            return BaseTransport.EndRead(result, out source);
        }

        public void DoSequence(Action<object> sequence, object args)
        {
            lock (m_link)
            {
                // Holding the link lock for the whole sequence also blocks other users' Open and
                // Close until it ends; the lock is reentrant, so the sequence may call Open or
                // Close on this wrapper.
                BaseTransport.DoSequence(sequence, args);
            }
        }

        /// <summary>
        /// The last user to dispose disposes the link and forgets it.
        /// </summary>
        public void Dispose()
        {
            // Close runs before the disposed check but returns at once when not open, so a second
            // Dispose changes nothing.
            Close();
            lock (s_links)
            {
                if (m_disposed)
                    return;
                m_disposed = true;
                if (--m_link.Users == 0)
                {
                    // Removing the link lets a later equal transport start a fresh one.
                    s_links.Remove(m_link);
                    BaseTransport.Dispose();
                }
            }
        }

        public bool Equals(IOpcTransport other)
        {
            SharedTransport shared = other as SharedTransport;
            // Equal only to another wrapper of the same link, never to a bare transport.
            return shared != null && shared.m_link == m_link;
        }
    }
}
