// gdb's remote serial protocol framing ($packet#checksum, '+' acks), used by the gdb and gdbproxy
// stand-ins to talk to each other.
using System;
using System.IO;
using System.Text;

namespace BfinToolchain
{
    static class Rsp
    {
        public static void Send(Stream s, string packet)
        {
            byte[] bytes = Encoding.ASCII.GetBytes("$" + packet + "#" + Checksum(packet).ToString("x2"));
            s.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// the next packet (acks before it are skipped), acknowledged; null at the end of the stream
        /// </summary>
        public static string Receive(Stream s)
        {
            int c;
            while ((c = s.ReadByte()) != '$')
                if (c < 0) return null;
            StringBuilder packet = new StringBuilder();
            while ((c = s.ReadByte()) != '#')
            {
                if (c < 0) return null;
                packet.Append((char)c);
            }
            int sum = Convert.ToInt32("" + (char)s.ReadByte() + (char)s.ReadByte(), 16);
            if (sum != Checksum(packet.ToString()))
                throw new IOException("remote packet with a bad checksum");
            s.WriteByte((byte)'+');
            return packet.ToString();
        }

        static byte Checksum(string packet)
        {
            byte sum = 0;
            foreach (char c in packet) sum += (byte)c;
            return sum;
        }
    }
}
