// Stand-in for bfin-gdbproxy: opens the JTAG adapter (its driver must be enabled) and serves gdb's
// remote protocol on 127.0.0.1:2000 for the board, whose RAM it holds while it runs: ? and c (the
// board stops at once, as at the script's breakpoint), m and M (memory), Z1/z1 (hardware
// breakpoints), D (detach).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace BfinToolchain
{
    static class Gdbproxy
    {
        static Dictionary<long, byte> s_ram = new Dictionary<long, byte>();

        public static int Run(string[] args)
        {
            if (args.Length < 1 || args[0] != "bfin")
            {
                Console.Error.WriteLine("usage: bfin-gdbproxy bfin [--reset]");
                return 1;
            }
            if (!Program.AdapterEnabled("VID_0456&PID_f000") && !Program.AdapterEnabled("VID_0456&PID_f001") && !Program.AdapterEnabled("VID_064b&PID_1225"))
            {
                Console.Error.WriteLine("error: no gnICE or ICE-100B cable found");
                return 1;
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, 2000);
            listener.Start();
            Console.WriteLine("Remote proxy for GDB, listening on 127.0.0.1:2000");
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream s = client.GetStream();
                    string packet;
                    while ((packet = Rsp.Receive(s)) != null)
                    {
                        Rsp.Send(s, Handle(packet));
                        if (packet == "D") break;
                    }
                }
            }
        }

        static string Handle(string packet)
        {
            if (packet == "?" || packet == "c")
                return "S05";
            if (packet == "D" || packet.StartsWith("Z1,") || packet.StartsWith("z1,"))
                return "OK";
            if (packet.StartsWith("M") || packet.StartsWith("m"))
            {
                string[] parts = packet.Substring(1).Split(',', ':');
                long addr = Convert.ToInt64(parts[0], 16);
                int length = Convert.ToInt32(parts[1], 16);
                StringBuilder data = new StringBuilder();
                // A byte never written reads as 0 here, whereas the real proxy reads the board's
                // memory.
                for (int i = 0; i < length; i++)
                {
                    byte b;
                    if (packet[0] == 'M')
                        s_ram[addr + i] = Convert.ToByte(parts[2].Substring(2 * i, 2), 16);
                    else
                        data.Append((s_ram.TryGetValue(addr + i, out b) ? b : 0).ToString("x2"));
                }
                return packet[0] == 'M' ? "OK" : data.ToString();
            }
            return "";
        }
    }
}
