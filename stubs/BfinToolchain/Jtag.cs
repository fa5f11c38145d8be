// Stand-in for bfin-jtag: runs a script of JTAG commands (cable gnICE|gnICE+|ICE-100B, detect,
// reset) on the adapter, which its driver must have enabled; -q leaves out the chain report.
using System;
using System.IO;

namespace BfinToolchain
{
    static class Jtag
    {
        public static int Run(string[] args)
        {
            bool quiet = false;
            string script = null, cable = null;
            bool detected = false;
            foreach (string a in args)
                if (a == "-q") quiet = true; else script = a;
            if (script == null)
            {
                Console.Error.WriteLine("usage: bfin-jtag [-q] SCRIPT");
                return 1;
            }
            foreach (string line in File.ReadAllLines(script))
            {
                string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0 || w[0].StartsWith("#")) continue;
                switch (w[0])
                {
                    case "cable":
                        string ids = w.Length < 2 ? null : w[1] == "gnICE" ? "VID_0456&PID_f000" : w[1] == "gnICE+" ? "VID_0456&PID_f001" : w[1] == "ICE-100B" ? "VID_064b&PID_1225" : null;
                        if (ids == null)
                            throw new Exception("unknown cable: " + line);
                        if (!Program.AdapterEnabled(ids))
                            throw new Exception("cable " + w[1] + " not found");
                        cable = w[1];
                        break;
                    case "detect":
                        if (cable == null)
                            throw new Exception("no cable connected");
                        detected = true;
                        // The chain is always one BF518 here, where bfin-jtag scans the cable for
                        // the parts actually on it.
                        if (!quiet) Console.WriteLine("Chain on " + cable + ": 1 part, BF518");
                        break;
                    case "reset":
                        if (!detected)
                            throw new Exception("run detect first");
                        Console.WriteLine("Resetting the board");
                        break;
                    default:
                        throw new Exception("unknown command: " + w[0]);
                }
            }
            return 0;
        }
    }
}
