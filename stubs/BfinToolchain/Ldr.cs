// Stand-in for bfin-ldr: "-s FILE" lists the blocks of a boot stream (.ldr), "-d FILE" writes each
// block's data to FILE-<dxe>.dxe-<block>.bin. A block is a 16 byte header (block code, target
// address, byte count, argument; little endian) and its data. BFLAG_FILL (0x0100) blocks carry no
// data and fill byte count bytes with the argument, BFLAG_IGNORE (0x1000) data isn't loaded, and
// BFLAG_FIRST (0x4000) starts the next DXE. Blocks are numbered from 1 through the whole file.
using System;
using System.IO;

namespace BfinToolchain
{
    static class Ldr
    {
        public static int Run(string[] args)
        {
            if (args.Length != 2 || args[0] != "-s" && args[0] != "-d")
            {
                Console.Error.WriteLine("usage: bfin-ldr -s|-d FILE");
                return 1;
            }
            string path = args[1];
            byte[] ldr = File.ReadAllBytes(path);
            Console.WriteLine("Listing LDR " + path + ".");
            int dxe = -1, block = 0;
            for (int pos = 0; pos + 16 <= ldr.Length; block++)
            {
                uint code = BitConverter.ToUInt32(ldr, pos), addr = BitConverter.ToUInt32(ldr, pos + 4);
                uint count = BitConverter.ToUInt32(ldr, pos + 8), arg = BitConverter.ToUInt32(ldr, pos + 12);
                bool fill = (code & 0x0100) != 0;
                if ((code & 0x4000) != 0 || dxe < 0)
                    Console.WriteLine("  DXE {0} at 0x{1:X8}:", ++dxe, pos);
                Console.WriteLine("    Block {0:D3} at 0x{1:X8}", block + 1, pos);
                Console.WriteLine("        Addr: 0x{0:X8} Bytes: 0x{1:X8} Flags: 0x{2:X4}", addr, count, code & 0xFFFF);
                int data = pos + 16;
                pos = data + (fill ? 0 : (int)count);
                if (pos > ldr.Length)
                    throw new InvalidDataException("block " + (block + 1) + " runs past the end of " + path);
                if (args[0] == "-d" && (code & 0x1000) == 0)
                {
                    byte[] bytes = new byte[count];
                    for (int i = 0; i < count; i++)
                        bytes[i] = fill ? (byte)(arg >> 8 * (i % 4)) : ldr[data + i];
                    File.WriteAllBytes(path + "-" + dxe + ".dxe-" + (block + 1) + ".bin", bytes);
                }
            }
            return 0;
        }
    }
}
