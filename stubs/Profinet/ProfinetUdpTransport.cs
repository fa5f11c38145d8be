// Stand-in for the Profinet stack's UDP (RPC) connection to an IO device: while it is open, the
// stand-in device sends an input frame every cycle on the Ethernet transport.
using System.Threading;

namespace Profinet
{
    public class ProfinetUdpTransport
    {
        private Thread m_thread;
        private volatile bool m_open = true;
        internal ProfinetUdpTransport(ProfinetEthernetTransport ethernet, StandInDevice device, ushort cycle_ms)
        {
            m_thread = new Thread(() =>
            {
                ushort cycle_counter = 0;
                while (m_open)
                {
                    // The cycle counter counts in 1/32 ms.
                    cycle_counter += (ushort)(cycle_ms * 32);
                    ethernet.SendCyclic(device, cycle_counter, device.NextInputFrame());
                    Thread.Sleep(cycle_ms);
                }
            });
            m_thread.IsBackground = true;
            m_thread.Start();
        }
        internal void Close()
        {
            m_open = false;
            m_thread.Join();
        }
    }
}
