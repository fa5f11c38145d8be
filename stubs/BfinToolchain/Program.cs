// Stand-in for the Blackfin toolchain in bfin_flash's 2011R1\bin (bfin-gdbproxy, bfin-elf-gdb,
// bfin-elf-readelf, bfin-ldr, bfin-jtag) and for the board on the JTAG adapter: the program acts as
// the tool its file is named after.
using System;
using System.IO;
using System.Reflection;

namespace BfinToolchain
{
    static class Program
    {
        // the tools' folder (2011R1\bin); AppDomain's base directory misses it when the path holds backslashes
        public static string Dir { get { return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location); } }

        static int Main(string[] args)
        {
            string tool = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
            try
            {
                switch (tool)
                {
                    case "bfin-gdbproxy": return Gdbproxy.Run(args);
                    case "bfin-elf-gdb": return Gdb.Run(args);
                    case "bfin-elf-readelf": return Readelf.Run(args);
                    case "bfin-ldr": return Ldr.Run(args);
                    case "bfin-jtag": return Jtag.Run(args);
                }
                Console.Error.WriteLine("bfin-toolchain: run me under a tool's name");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(tool + ": " + e.Message);
            }
            return 1;
        }

        /// <summary>
        /// The JTAG adapter as Windows' device manager lists it (the SetupAPI stand-in's list beside
        /// bfin_flash.exe): the tools can only open it while its driver is enabled.
        /// </summary>
        public static bool AdapterEnabled(string usb_ids)
        {
            string list = Path.Combine(Dir, "..", "..", "setupapi-devices.txt");
            foreach (string line in File.ReadAllLines(list))
            {
                string[] fields = line.Split(' ');
                if (fields.Length >= 3 && fields[0] == "enabled" && fields[2].IndexOf(usb_ids, StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// numbers as gdb and the tools take them: 0x... is hex, anything else decimal
        /// </summary>
        public static long Number(string text)
        {
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt64(text.Substring(2), 16) : long.Parse(text);
        }
    }
}
