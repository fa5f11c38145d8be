// Stand-in for bfin-elf-readelf: "-l FILE" lists an ELF32 file's program headers as readelf does.
using System;
using System.Collections.Generic;
using System.IO;

namespace BfinToolchain
{
    static class Readelf
    {
        public static int Run(string[] args)
        {
            if (args.Length != 2 || args[0] != "-l")
            {
                Console.Error.WriteLine("usage: bfin-elf-readelf -l FILE");
                return 1;
            }
            Console.WriteLine("Program Headers:");
            Console.WriteLine("  Type           Offset   VirtAddr   PhysAddr   FileSiz MemSiz  Flg Align");
            foreach (uint[] h in ProgramHeaders(File.ReadAllBytes(args[1])))
            {
                string flags = ((h[6] & 4) != 0 ? "R" : " ") + ((h[6] & 2) != 0 ? "W" : " ") + ((h[6] & 1) != 0 ? "E" : " ");
                Console.WriteLine("  {0,-14} 0x{1:x6} 0x{2:x8} 0x{3:x8} 0x{4:x5} 0x{5:x5} {6} 0x{7:x}",
                    h[0] == 1 ? "LOAD" : "0x" + h[0].ToString("x"), h[1], h[2], h[3], h[4], h[5], flags, h[7]);
            }
            return 0;
        }

        /// <summary>
        /// each program header's type, offset, vaddr, paddr, filesz, memsz, flags and align
        /// </summary>
        public static List<uint[]> ProgramHeaders(byte[] elf)
        {
            if (elf.Length < 52 || elf[0] != 0x7F || elf[1] != 'E' || elf[2] != 'L' || elf[3] != 'F' || elf[4] != 1)
                throw new InvalidDataException("not an ELF32 file");
            uint phoff = BitConverter.ToUInt32(elf, 28);
            int size = BitConverter.ToUInt16(elf, 42), count = BitConverter.ToUInt16(elf, 44);
            List<uint[]> headers = new List<uint[]>();
            for (int i = 0; i < count; i++)
            {
                uint[] h = new uint[8];
                for (int k = 0; k < 8; k++)
                    h[k] = BitConverter.ToUInt32(elf, (int)phoff + i * size + 4 * k);
                headers.Add(h);
            }
            return headers;
        }
    }
}
