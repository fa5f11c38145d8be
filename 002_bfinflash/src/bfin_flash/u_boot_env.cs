using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace bfin_flash
{
    /// <summary>
    /// A u-boot environment: CRC32 (little endian) over the data area, one flag byte when the
    /// environment is redundant, then "name=value\0" entries, one more "\0" and padding up to the
    /// environment size. A plain environment file is one environment; inside a .ldr (or any other
    /// image) the environment is found by its CRC.
    /// </summary>
    class u_boot_env
    {
        // the sizes an environment embedded in an image may have
        static readonly int[] ENV_SIZES = { 0x400, 0x800, 0x1000, 0x2000, 0x4000, 0x8000, 0x10000, 0x20000 };

        private string m_path = null;
        // where the environment (its CRC) starts in the file, and its whole size
        private int m_offset = 0;
        private int m_size = 0;
        // CRC and flag byte
        private int m_header = 4;
        private SortedDictionary<string, string> m_env = new SortedDictionary<string, string>(StringComparer.Ordinal);

        public SortedDictionary<string, string> Env { get { return m_env; } }

        /// <summary>
        /// loads the environment from a file, throws when no environment with a valid CRC is found
        /// </summary>
        public void Load(string path, bool redundant)
        {
            byte[] data = File.ReadAllBytes(path);
            m_path = path;
            m_header = redundant ? 5 : 4;
            m_offset = 0;
            m_size = data.Length;
            if (!crc_ok(data, m_offset, m_size) && !find(data))
                throw new InvalidDataException("no valid u-boot environment in " + path);

            m_env.Clear();
            int end = m_offset + m_size;
            for (int pos = m_offset + m_header; pos < end && data[pos] != 0; )
            {
                int zero = Array.IndexOf<byte>(data, 0, pos, end - pos);
                if (zero < 0) zero = end;
                string entry = Encoding.ASCII.GetString(data, pos, zero - pos);
                int eq = entry.IndexOf('=');
                if (eq > 0)
                    m_env[entry.Substring(0, eq)] = entry.Substring(eq + 1);
                pos = zero + 1;
            }
        }

        /// <summary>
        /// looks for an environment inside an image: a run of "name=value" entries whose CRC, just
        /// before it, is right for one of the usual environment sizes
        /// </summary>
        private bool find(byte[] data)
        {
            for (int start = m_header; start < data.Length; start++)
            {
                // an entry begins with a printable name followed by '='
                if (data[start] <= ' ' || data[start] >= 0x7F || data[start] == '=') continue;
                int eq = start;
                while (eq < data.Length && data[eq] > ' ' && data[eq] < 0x7F && data[eq] != '=') eq++;
                if (eq >= data.Length || data[eq] != '=') continue;
                // the entries are text up to the "\0\0" that ends them
                int end = eq;
                while (end + 1 < data.Length && (data[end] >= ' ' && data[end] < 0x7F || data[end] == '\t' || data[end] == '\n' || data[end] == 0 && data[end + 1] != 0)) end++;
                if (end + 1 >= data.Length || data[end] != 0) continue;
                foreach (int size in ENV_SIZES)
                {
                    if (start - m_header + size > data.Length) break;
                    if (end + 2 - start + m_header <= size && crc_ok(data, start - m_header, size))
                    {
                        m_offset = start - m_header;
                        m_size = size;
                        return true;
                    }
                }
            }
            return false;
        }

        private bool crc_ok(byte[] data, int offset, int size)
        {
            return size > m_header && BitConverter.ToUInt32(data, offset) == crc32(data, offset + m_header, size - m_header);
        }

        public bool TryGetValue(string name, out string value)
        {
            return m_env.TryGetValue(name, out value);
        }

        /// <summary>
        /// sets a variable, an existing one only when overwrite is true; an empty value deletes it
        /// (as u-boot's setenv does)
        /// </summary>
        public void Set(string name, string value, bool overwrite)
        {
            if (name.Length == 0 || name.Contains("="))
                throw new ArgumentException("bad variable name: " + name);
            if (m_env.ContainsKey(name) && !overwrite)
                return;
            if (value.Length == 0)
                m_env.Remove(name);
            else
                m_env[name] = value;
        }

        /// <summary>
        /// writes the environment back where it was loaded from, keeping its size and flag byte
        /// </summary>
        public void Save()
        {
            byte[] data = File.ReadAllBytes(m_path);
            MemoryStream entries = new MemoryStream();
            foreach (var item in m_env)
            {
                byte[] entry = Encoding.ASCII.GetBytes(item.Key + "=" + item.Value + "\0");
                entries.Write(entry, 0, entry.Length);
            }
            entries.WriteByte(0);
            if (entries.Length > m_size - m_header)
                throw new InvalidDataException("environment doesn't fit in " + m_size + " bytes");

            // padding as mkenvimage writes it
            for (int i = m_offset + m_header; i < m_offset + m_size; i++)
                data[i] = 0xFF;
            entries.ToArray().CopyTo(data, m_offset + m_header);
            BitConverter.GetBytes(crc32(data, m_offset + m_header, m_size - m_header)).CopyTo(data, m_offset);
            File.WriteAllBytes(m_path, data);
        }

        /// <summary>
        /// CRC-32 as zlib computes it (polynomial 0xEDB88320)
        /// </summary>
        static uint crc32(byte[] data, int offset, int count)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
