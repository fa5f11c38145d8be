using System;
using DRAVAVAN.ServerSettings;

namespace ModBusCommunication
{
    /// <summary>
    /// The simulated (offline) monitor transport; it comes with the next Modbus issue. Until then
    /// it can't be made, so a Simulation monitor does not connect.
    /// </summary>
    public class OfflineMonitor : IOfflineTransport
    {
        public OfflineMonitor(ushort ccw, bool a, bool b, int monitorAddress, string ccwFolder)
        {
            throw new NotSupportedException("The offline monitor comes with the next Modbus issue");
        }

        public OfflineMonitor(string memoryImage, bool a, bool b, string ccwFolder)
        {
            throw new NotSupportedException("The offline monitor comes with the next Modbus issue");
        }

        public int MonitorAddress { get; set; }
        public string ProtocolType { get { return null; } }
        public bool AssimilateResponse(DateTime time, byte[] command, byte[] response, int error_code) { return false; }
        public bool IsOpen { get { return false; } }
        public string ConnectionStatus { get { return null; } }
        public void Open() { }
        public void Close() { }
        public void FlushRead() { }
        public int Read(ref byte[] buffer, int offset, int max_length, int millisecondsTimeout, out DateTime source) { source = DateTime.Now; return 0; }
        public int Write(byte[] buffer, int offset, int max_length) { return 0; }
        public IAsyncResult BeginRead(ref byte[] buffer, int offset, int max_length) { return null; }
        public int EndRead(IAsyncResult result, out DateTime source) { source = DateTime.Now; return 0; }
        public event DataEventHandler BeforeWrite;
        public event DataEventHandler AfterRead;
        public void DoSequence(Action<Object> sequence, Object args) { }
        public int WaitingBytes { get { return 0; } }
        public void Dispose() { }
        public bool Equals(IOpcTransport other) { return ReferenceEquals(this, other); }
    }
}
