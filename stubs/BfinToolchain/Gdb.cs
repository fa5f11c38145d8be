// Stand-in for bfin-elf-gdb in batch mode: runs the command file given by --command, stopping at
// the first error. Memory commands (load, restore, mwl) reach the board through the remote target
// (the gdbproxy stand-in); the flash programmer commands (flrestore, flerase, fldump) work on the
// board's flash, board-flash.bin beside the tools: 4 MiB, erased in 64 KiB blocks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace BfinToolchain
{
    static class Gdb
    {
        const int FLASH_SIZE = 0x400000;
        const int FLASH_BLOCK = 0x10000;

        static Stream s_target = null;
        static string s_file = null;
        static Dictionary<string, string[]> s_defined = new Dictionary<string, string[]>();

        public static int Run(string[] args)
        {
            string script = null;
            foreach (string a in args)
                if (a.StartsWith("--command=")) script = a.Substring(10).Trim('"');
            if (script == null)
            {
                Console.Error.WriteLine("usage: bfin-elf-gdb --command=FILE --batch");
                return 1;
            }
            try
            {
                Execute(File.ReadAllLines(script));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }

        static void Execute(string[] lines)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // "define NAME" and "commands" (a breakpoint's, run silently) take the lines up to "end"
                if (w[0] == "define" || w[0] == "commands")
                {
                    // A breakpoint's commands body is read and dropped here, so it never runs. gdb
                    // runs such a body each time that breakpoint is hit.
                    List<string> body = new List<string>();
                    while (++i < lines.Length && lines[i].Trim() != "end") body.Add(lines[i]);
                    if (w[0] == "define") s_defined[w[1]] = body.ToArray();
                    continue;
                }
                Command(w, line);
            }
        }

        static void Command(string[] w, string line)
        {
            switch (w[0])
            {
                case "set":
                case "delete":
                    return;
                case "target":
                    string[] host_port = w[2].Split(':');
                    try
                    {
                        s_target = new TcpClient(host_port[0], int.Parse(host_port[1])).GetStream();
                    }
                    catch (SocketException e)
                    {
                        throw new Exception(w[2] + ": " + e.Message + ".");
                    }
                    Request("?");
                    return;
                case "source":
                    Execute(File.ReadAllLines(w[1]));
                    return;
                case "file":
                    if (!File.Exists(w[1])) throw new Exception(w[1] + ": No such file or directory.");
                    s_file = w[1];
                    return;
                case "load":
                    byte[] elf = File.ReadAllBytes(w.Length > 1 ? w[1] : s_file);
                    foreach (uint[] h in Readelf.ProgramHeaders(elf))
                    {
                        if (h[0] != 1 || h[4] == 0) continue;
                        Console.WriteLine("Loading section, size 0x{0:x} lma 0x{1:x8}", h[4], h[3]);
                        Write(h[3], elf, (int)h[1], (int)h[4]);
                    }
                    return;
                case "restore":
                    // restore FILE binary BIAS START END: the file's bytes START..END go to BIAS + START
                    byte[] data = File.ReadAllBytes(w[1]);
                    long bias = Program.Number(w[3]);
                    int start = (int)Program.Number(w[4]), end = w.Length > 5 ? (int)Program.Number(w[5]) : data.Length;
                    Console.WriteLine("Restoring binary file {0} into memory (0x{1:x} to 0x{2:x})", w[1], bias + start, bias + end);
                    Write(bias + start, data, start, end - start);
                    return;
                case "mwl":
                    // mwl ADDRESS VALUE COUNT: COUNT 32 bit words
                    long count = Program.Number(w[3]);
                    byte[] words = new byte[4 * count];
                    for (int i = 0; i < count; i++)
                        BitConverter.GetBytes((uint)Program.Number(w[2])).CopyTo(words, 4 * i);
                    Write(Program.Number(w[1]), words, 0, words.Length);
                    return;
                case "hbreak":
                    // Always sends Z1 for address 0 and kind 2, whatever location follows hbreak.
                    // gdb places the hardware breakpoint at the given location.
                    Request("Z1,0,2");
                    return;
                case "continue":
                    Request("c");
                    return;
                case "detach":
                    Request("D");
                    Console.WriteLine("Detaching from program.");
                    s_target.Close();
                    s_target = null;
                    return;
                case "flrestore":
                    Flash(Program.Number(w[2]), Program.Number(w[3]), fs =>
                    {
                        byte[] bytes = File.ReadAllBytes(w[1]);
                        fs.Write(bytes, 0, (int)Program.Number(w[3]));
                    });
                    Console.WriteLine("Programmed {0} bytes of {1} at flash offset 0x{2:x}", w[3], w[1], Program.Number(w[2]));
                    return;
                case "flerase":
                    Flash(Program.Number(w[1]), FLASH_BLOCK, fs =>
                    {
                        for (int i = 0; i < FLASH_BLOCK; i++) fs.WriteByte(0xFF);
                    });
                    Console.WriteLine("Erased 64 KiB at flash offset 0x{0:x}", Program.Number(w[1]));
                    return;
                case "fldump":
                    Flash(Program.Number(w[2]), Program.Number(w[3]), fs =>
                    {
                        byte[] bytes = new byte[Program.Number(w[3])];
                        fs.Read(bytes, 0, bytes.Length);
                        File.WriteAllBytes(w[1], bytes);
                    });
                    Console.WriteLine("Dumped {0} bytes at flash offset 0x{1:x} to {2}", w[3], Program.Number(w[2]), w[1]);
                    return;
                case "printf":
                    // Writes the quoted text with only \n turned into a newline. Unlike gdb's
                    // printf, format directives and arguments are not processed.
                    Console.Write(line.Substring(6).Trim().Trim('"').Replace("\\n", "\n"));
                    return;
                case "quit":
                    Environment.Exit(0);
                    return;
            }
            if (!s_defined.ContainsKey(w[0]))
                throw new Exception("Undefined command: \"" + w[0] + "\".");
            Execute(s_defined[w[0]]);
        }

        static string Request(string packet)
        {
            if (s_target == null)
                throw new Exception("The program is not being run.");
            Rsp.Send(s_target, packet);
            string reply = Rsp.Receive(s_target);
            if (reply == null || reply == "" || reply.StartsWith("E"))
                throw new Exception("Remote failure reply: " + reply);
            return reply;
        }

        static void Write(long addr, byte[] data, int offset, int count)
        {
            for (int done = 0; done < count; done += 256)
            {
                StringBuilder packet = new StringBuilder(string.Format("M{0:x},{1:x}:", addr + done, Math.Min(256, count - done)));
                for (int i = done; i < count && i < done + 256; i++)
                    packet.Append(data[offset + i].ToString("x2"));
                Request(packet.ToString());
            }
        }

        /// <summary>
        /// runs an operation on the flash image at offset, which must hold size bytes
        /// </summary>
        static void Flash(long offset, long size, Action<FileStream> operation)
        {
            if (s_target == null)
                throw new Exception("The program is not being run.");
            if (offset < 0 || size < 0 || offset + size > FLASH_SIZE)
                throw new Exception(string.Format("flash offset 0x{0:x} + 0x{1:x} is past the 4 MiB flash", offset, size));
            string image = Path.Combine(Program.Dir, "board-flash.bin");
            using (FileStream fs = new FileStream(image, FileMode.OpenOrCreate))
            {
                // a new board's flash is erased
                for (long i = fs.Length; i < FLASH_SIZE; i++) fs.WriteByte(0xFF);
                fs.Seek(offset, SeekOrigin.Begin);
                operation(fs);
            }
        }
    }
}
