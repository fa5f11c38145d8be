// Stand-in for a DRAVAVAN 1026 (or, given its register definition, 1046) monitor speaking Modbus TCP (the device can't be had here).
using System;
using System.IO;
using System.Threading;

namespace ModbusMonitor
{
    public class Program
    {
        /// <summary>
        /// ModbusMonitor.exe [port [register-definition file]]: serves 127.0.0.1 on port (4568,
        /// the monitor's TcpUrl in the server's settings) until killed.
        /// </summary>
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 4568;
            string regdef = args.Length > 1 ? args[1] : Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "CCWs", "RegDef_DRAVAVAN1026c068x.xml");
            using (Monitor monitor = new Monitor(regdef, port))
            {
                Console.WriteLine("Modbus monitor stand-in on 127.0.0.1:" + monitor.Port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
