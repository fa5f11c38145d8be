using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;


namespace Opc.Plugin
{
    /// <summary>
    /// Reads a datalogger's log entry by entry. The log header names the request commands the
    /// logger sends, one per line in hex (blank lines are skipped). Each entry of the log holds a
    /// time and then one response per header command, in header order.
    /// Text log: one entry per line, fields separated by ';': the UTC time (ISO 8601), then per
    /// command either the response in hex or its negative error code (e.g. -14, a timeout).
    /// An entry "time;!code;message" is a logger error for the whole entry and holds no responses.
    /// Binary log: per entry the UTC time as Int64 ticks, an Int32 entry error code (0 none; a
    /// nonzero code ends the entry), then per command an Int32 that is the response length
    /// (followed by that many bytes) or, when negative, the response's error code. Integers are
    /// little-endian.
    /// </summary>
    public class LogOutputParser : IDisposable
    {
        /// <summary>
        /// The names equal the ComProtocol names of the monitor configuration.
        /// </summary>
        public enum ProtocolTypes
        {
            Undefined,
            Modbus_RTU,
            FenlaRo,
            Modbus_TCP
        }

        public class LogHeader
        {
            /// <summary>
            /// The request commands in hex, in the order of the responses of each entry.
            /// </summary>
            public string[] Commands;
        }

        public class LogError
        {
            public int ErrorCode;
            public string Message;
        }

        public class LogEntry
        {
            public DateTime Time;
            /// <summary>
            /// Null unless the whole entry failed.
            /// </summary>
            public LogError Error;
            /// <summary>
            /// One per header command; null where the command has no response.
            /// </summary>
            public byte[][] Responses;
            /// <summary>
            /// One per header command; null where the command did not fail.
            /// </summary>
            public LogError[] ResponseErrors;
        }

        private string m_text;
        private byte[] m_binary;
        private bool m_isHeader;
        private TextReader m_textReader;
        private BinaryReader m_binaryReader;

        public LogHeader Header { get; private set; }
        public LogEntry Current { get; private set; }

        public LogOutputParser(string log_output, LogHeader header)
        {
            m_text = log_output;
            Header = header;
        }

        public LogOutputParser(byte[] log_output, LogHeader header)
        {
            m_binary = log_output;
            Header = header;
        }

        /// <summary>
        /// A parser for the log header text; Open reads its commands into Header.
        /// </summary>
        public LogOutputParser(string header, bool is_header)
        {
            m_text = header;
            m_isHeader = is_header;
        }

        public void Open()
        {
            Dispose();
            if (m_binary != null)
            {
                m_binaryReader = new BinaryReader(new MemoryStream(m_binary));
                return;
            }
            m_textReader = new StringReader(m_text ?? "");
            if (m_isHeader)
            {
                List<string> commands = new List<string>();
                string line;
                while ((line = m_textReader.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                    {
                        commands.Add(line.Trim());
                    }
                }
                Header = new LogHeader() { Commands = commands.ToArray() };
            }
        }

        /// <summary>
        /// Moves Current to the next entry; false at the end of the log. A malformed entry throws
        /// FormatException.
        /// </summary>
        public bool ReadNextEntry()
        {
            int count = Header.Commands.Length;
            LogEntry entry = new LogEntry() { Responses = new byte[count][], ResponseErrors = new LogError[count] };
            if (m_binaryReader != null)
            {
                if (m_binaryReader.BaseStream.Position >= m_binaryReader.BaseStream.Length)
                {
                    return false;
                }
                entry.Time = new DateTime(m_binaryReader.ReadInt64(), DateTimeKind.Utc);
                int error = m_binaryReader.ReadInt32();
                if (error != 0)
                {
                    entry.Error = new LogError() { ErrorCode = error, Message = "Logger error " + error };
                }
                for (int i = 0; i < count && error == 0; i++)
                {
                    int length = m_binaryReader.ReadInt32();
                    if (length < 0)
                    {
                        entry.ResponseErrors[i] = new LogError() { ErrorCode = length, Message = "Response error " + length };
                    }
                    else
                    {
                        entry.Responses[i] = m_binaryReader.ReadBytes(length);
                        if (entry.Responses[i].Length != length)
                        {
                            throw new FormatException("Log ends inside a response");
                        }
                    }
                }
                Current = entry;
                return true;
            }

            string line;
            do
            {
                line = m_textReader.ReadLine();
                if (line == null)
                {
                    return false;
                }
            } while (line.Trim().Length == 0);

            string[] fields = line.Trim().Split(';');
            entry.Time = DateTime.Parse(fields[0], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            if (fields.Length > 1 && fields[1].StartsWith("!"))
            {
                entry.Error = new LogError() { ErrorCode = int.Parse(fields[1].Substring(1), CultureInfo.InvariantCulture), Message = fields.Length > 2 ? fields[2] : "" };
            }
            else
            {
                if (fields.Length != count + 1)
                {
                    throw new FormatException("Entry at " + fields[0] + " has " + (fields.Length - 1) + " responses for " + count + " commands");
                }
                for (int i = 0; i < count; i++)
                {
                    string field = fields[i + 1].Trim();
                    if (field.StartsWith("-"))
                    {
                        entry.ResponseErrors[i] = new LogError() { ErrorCode = int.Parse(field, CultureInfo.InvariantCulture), Message = "Response error " + field };
                    }
                    else
                    {
                        entry.Responses[i] = ConvertHex(field);
                    }
                }
            }
            Current = entry;
            return true;
        }

        /// <summary>
        /// Tells the protocol by the command's framing: a Modbus RTU CRC, a Modbus TCP header
        /// (protocol id 0 and the length of the rest), or a 1x7x preamble with its length.
        /// </summary>
        public static ProtocolTypes FindProtocol(string command)
        {
            byte[] data = ConvertHex(command);
            int n = data.Length;
            if (n >= 4)
            {
                ushort crc = 0xFFFF;
                for (int i = 0; i < n - 2; i++)
                {
                    crc ^= data[i];
                    for (int bit = 0; bit < 8; bit++)
                    {
                        crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                    }
                }
                if (data[n - 2] == (crc & 0xFF) && data[n - 1] == (crc >> 8))
                {
                    return ProtocolTypes.Modbus_RTU;
                }
            }
            if (n >= 8 && data[2] == 0 && data[3] == 0 && ((data[4] << 8) | data[5]) == n - 6)
            {
                return ProtocolTypes.Modbus_TCP;
            }
            if (n >= 8 && (data[0] == 0xAA || data[0] == 0x55 || data[0] == 0xA5) &&
                ((data[4] << 8) | data[5]) + (data[0] == 0xA5 ? 13 : 8) == n)
            {
                return ProtocolTypes.FenlaRo;
            }
            return ProtocolTypes.Undefined;
        }

        public static byte FindSlaveAddress(string command)
        {
            return FindSlaveAddress(command, FindProtocol(command));
        }

        /// <summary>
        /// The monitor address the command is sent to; 0 for an undefined protocol.
        /// </summary>
        public static byte FindSlaveAddress(string command, ProtocolTypes protocol)
        {
            byte[] data = ConvertHex(command);
            switch (protocol)
            {
                case ProtocolTypes.Modbus_RTU:
                    return data[0];
                case ProtocolTypes.Modbus_TCP:
                    return data[6];
                case ProtocolTypes.FenlaRo:
                    // AA 55 addresses every monitor (0xFF) and carries no address byte
                    return data[0] == 0xAA ? (byte)0xFF : data[1];
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Hex text (whitespace ignored) to bytes, e.g. "0A FF" gives 0x0A, 0xFF.
        /// </summary>
        public static byte[] ConvertHex(string hex)
        {
            StringBuilder digits = new StringBuilder();
            foreach (char c in hex)
            {
                if (!char.IsWhiteSpace(c))
                    digits.Append(c);
            }
            if (digits.Length % 2 != 0)
            {
                throw new FormatException("Odd number of hex digits: " + hex);
            }
            byte[] data = new byte[digits.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = byte.Parse(digits.ToString(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return data;
        }

        /// <summary>
        /// Bytes to hex text, two uppercase digits each, as GetCommand gives them.
        /// </summary>
        public static string ConvertBytes(byte[] data)
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in data)
            {
                hex.Append(b.ToString("X2"));
            }
            return hex.ToString();
        }

        public void Dispose()
        {
            if (m_textReader != null)
            {
                m_textReader.Dispose();
                m_textReader = null;
            }
            if (m_binaryReader != null)
            {
                m_binaryReader.Close();
                m_binaryReader = null;
            }
        }
    }
}
