using System.Threading;

namespace System
{
    /// <summary>
    /// A Monitor lock that gives up after a timeout instead of waiting for ever; dispose it to
    /// release the lock (use it in a using statement).
    /// </summary>
    public class TimedLock : IDisposable
    {
        private const int DEFAULT_TIMEOUT_MS = 30000;

        private readonly object m_target;

        private TimedLock(object target)
        {
            m_target = target;
        }

        public static TimedLock Lock(object target)
        {
            if (!Monitor.TryEnter(target, DEFAULT_TIMEOUT_MS))
                throw new TimeoutException("Timeout waiting for lock");
            return new TimedLock(target);
        }

        public void Dispose()
        {
            Monitor.Exit(m_target);
        }
    }
}
