/*
 * Builds and parses framed messages made of a header of 8 bytes, or 13 when the first byte is
 * 0xA5, followed by the data bytes. The header carries a big-endian checksum, data length and
 * command. EncodeMessage writes the header through EncodeHeader, copies the payload and then
 * stores a checksum over everything from header byte 4 to the end of the data. Frames are decoded
 * either from a flat array with DecodeMessage or from a queue of received DataSegment chunks. In
 * the queue case the Peek helpers read ahead without consuming, and DecodeAndDequeueMessage
 * consumes exactly one frame by advancing segment offsets. The remaining helpers read and write
 * big-endian integers and reverse byte order in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DRAVAVAN.Protocol
{
    /// <summary>
    /// Class for decoding 1x7x messages
    /// </summary>
    public class Protocol1x7x
    {
        /// <summary>
        /// First byte of a 1x7x message
        /// </summary>
        public const int PREAMBLE_1 = 0xAA;
        /// <summary>
        /// Second byte of a 1x7x message
        /// </summary>
        public const int PREAMBLE_2 = 0x55;
        /// <summary>
        /// Marks the extended 13-byte header, which adds a 4-byte serial and a package id at bytes
        /// 8 to 12.
        /// </summary>
        public const int PREAMBLE_3 = 0xA5;
        /// <summary>
        /// Header layout for every preamble: byte 0 preamble, byte 1 address, bytes 2-3 checksum,
        /// 4-5 data length, 6-7 command, each big-endian.
        /// </summary>
        public const int MINIMAL_HEADER_SIZE = 8;
        /// <summary>
        /// Serial and package id that EncodeMessage always writes into the extended header.
        /// </summary>
        public const uint SERIAL = 0;
        public const byte PACKAGE_ID = 0;

        /// <summary>
        /// Adds b into the low part and its complement into the high byte, so each byte marks both
        /// halves; e.g. a=0, b=0x12 gives 0x12 + 0xED00 = 0xED12. The result wraps to 16 bits.
        /// </summary>
        private static ushort checksum_add(ushort a, ushort b)
        {
            return (ushort)(a + b + ((~b << 8) & 0xff00));
        }


        /// <summary>
        /// The seed lets a checksum be continued over separate buffers, as DecodeAndDequeueMessage
        /// does for header then payload; a zero length returns the seed unchanged.
        /// </summary>
        public static ushort CalculateChecksum(ushort checksum, byte[] buffer, int offset, int length)
        {
            for (int i = 0; i < length; i++)
            {
                checksum = checksum_add(checksum, buffer[offset + i]);
            }
            return checksum;
        }

        /// <summary>
        /// Picks the preamble from the address, leaves the checksum bytes zero for EncodeMessage to
        /// fill, and returns the header size implied by the preamble it wrote. The buffer needs
        /// room for 8 or 13 bytes from offset.
        /// </summary>
        private static int EncodeHeader(ref byte[] buffer, int offset, short communication_address, ushort command, ushort data_size, uint serial, byte package_id)
        {
            // 0xFF becomes the two-byte AA 55 preamble with no address byte; above 0xFF only the
            // low byte is kept after 0xA5, e.g. 0x0103 gives A5 03; anything else gives 55
            // followed by the address.
            if (communication_address == 0xFF)
            {
                buffer[offset] = PREAMBLE_1;
                buffer[offset + 1] = PREAMBLE_2;
            }
            else if (communication_address > 0xFF)
            {
                buffer[offset] = PREAMBLE_3;
                buffer[offset + 1] = (byte)communication_address;
            }
            else
            {
                buffer[offset] = PREAMBLE_2;
                buffer[offset + 1] = (byte)communication_address;
            }
            // Placeholder; the checksum is written here after the payload has been copied.
            buffer[offset + 2] = 0x00;
            buffer[offset + 3] = 0x00;
            buffer[offset + 4] = (byte)((data_size & 0xFF00) >> 8);
            buffer[offset + 5] = (byte)((data_size & 0x00FF));
            buffer[offset + 6] = (byte)((command & 0xFF00) >> 8);
            buffer[offset + 7] = (byte)((command & 0x00FF));
            if (communication_address > 0xFF)
            {
                buffer[offset + 8] = (byte)((serial & 0xFF000000) >> 24);
                buffer[offset + 9] = (byte)((serial & 0x00FF0000) >> 16);
                buffer[offset + 10] = (byte)((serial & 0x0000FF00) >> 8);
                buffer[offset + 11] = (byte)((serial & 0x000000FF));
                buffer[offset + 12] = (byte)(package_id);
            }
            return GetHeaderSize(buffer[offset]);
        }

        /// <summary>
        /// Any byte other than 0xA5, including an invalid preamble or the 0 returned for an empty
        /// queue, yields 8.
        /// </summary>
        public static int GetHeaderSize(byte preamble)
        {
            if (preamble == PREAMBLE_3) return MINIMAL_HEADER_SIZE + 5;
            else return MINIMAL_HEADER_SIZE;
        }
        /// <summary>
        /// Applies the same address rule as EncodeHeader, so callers can size a send buffer before
        /// encoding.
        /// </summary>
        public static int GetHeaderSizeByAddress(short communication_address)
        {
            if (communication_address > 0xff) return MINIMAL_HEADER_SIZE + 5;
            else return MINIMAL_HEADER_SIZE;
        }

        /// <summary>
        /// Get the length of the data part of a netcontrol frame
        /// </summary>
        /// <param name="buffer">The netcontrol frame</param>
        /// <returns>The length of the data in the netcontrol frame, -1 if the buffer doesn't contain a valid frame</returns>
        public static int DecodeMessageDataLength(byte[] buffer, int offset)
        {
            // A full minimal header must be present even though only bytes 4-5 are read.
            if (buffer == null || buffer.Length - offset < MINIMAL_HEADER_SIZE)
            {
                return -1;
            }
            if (buffer[offset] != PREAMBLE_2 && buffer[offset] != PREAMBLE_1 && buffer[offset] != PREAMBLE_3)
            {
                return -1;
            }
            else
            {
                return ((buffer[offset + 4] << 8) | buffer[offset + 5]);
            }
        }

        /// <summary>
        /// Copies the first length bytes spread across queued segments without consuming anything.
        /// Returns null when the queue holds fewer bytes than requested.
        /// </summary>
        private static byte[] PeekBytes(Queue<DataSegment> queue, int length)
        {
            if (queue == null || queue.Count == 0) return null;

            byte[] result = new byte[length];
            int p = 0;

            foreach(var msg in queue)
            {
                // Bytes left in a segment are Count - Offset, where Count is the whole array
                // length.
                int l = Math.Min(length - p, msg.Count - msg.Offset);
                Array.Copy(msg.Array, msg.Offset, result, p, l);
                p += l;
                if (p >= length) return result;
            }

            return null;
        }
        /// <summary>
        /// Returns 0 on an empty queue, which is not a preamble.
        /// </summary>
        private static byte PeekByte(Queue<DataSegment> queue)
        {
            if (queue == null || queue.Count == 0) return 0;
            DataSegment msg = queue.Peek();
            return msg.Array[msg.Offset];
        }

        /// <summary>
        /// Like PeekBytes but consumes what it copies. If the queue runs dry first it returns null,
        /// and the bytes already taken stay consumed.
        /// </summary>
        private static byte[] GetBytes(Queue<DataSegment> queue, int length)
        {
            if (queue == null || queue.Count == 0) return null;

            byte[] result = new byte[length];
            int p = 0;
            while(queue.Count > 0)
            {
                DataSegment msg = queue.Peek();
                int l = Math.Min(length - p, msg.Count - msg.Offset);
                Array.Copy(msg.Array, msg.Offset, result, p, l);
                p += l;

                // Advancing Offset is what records consumption; a segment emptied this way is
                // dequeued so the next read starts in the following chunk.
                msg.Offset += l;
                if (msg.Offset == msg.Count)
                {
                    queue.Dequeue();
                }
                if (p >= length) return result;
            }

            return null;
        }
        /// <summary>
        /// Consumes one header, sizing it from the first queued byte: 13 bytes after 0xA5,
        /// otherwise 8.
        /// </summary>
        private static byte[] GetHeader(Queue<DataSegment> queue)
        {
            if (queue == null || queue.Count == 0) return null;

            int p = 0;
            int length = GetHeaderSize(PeekByte(queue));

            byte[] result = new byte[length];
            while(queue.Count > 0)
            {
                DataSegment msg = queue.Peek();
                int l = Math.Min(length - p, msg.Count - msg.Offset);
                Array.Copy(msg.Array, msg.Offset, result, p, l);
                p += l;

                msg.Offset += l;
                if (msg.Offset == msg.Count)
                {
                    queue.Dequeue();
                }
                if (p >= length) return result;
            }

            return null;
        }

        /// <summary>
        /// Needs only the first six bytes, so the length is known before the command bytes arrive;
        /// returns -1 if fewer are queued or the preamble is unknown.
        /// </summary>
        public static int PeekMessageDataLength(Queue<DataSegment> queue)
        {
            if (queue == null || queue.Count == 0) return -1;

            byte[] buffer = PeekBytes(queue, 6);

            if(buffer == null || (buffer[0] != PREAMBLE_2 && buffer[0] != PREAMBLE_1 && buffer[0] != PREAMBLE_3))
            {
                return -1;
            }
            else
            {
                return ((buffer[4] << 8) | buffer[5]);
            }
        }

        /// <summary>
        /// Returns 0 instead of a preamble when fewer than six bytes are queued or the first byte
        /// is not a preamble.
        /// </summary>
        public static byte PeekMessagePreamble(Queue<DataSegment> queue)
        {
            if (queue == null || queue.Count == 0) return 0;

            byte[] buffer = PeekBytes(queue, 6);

            if (buffer == null || (buffer[0] != PREAMBLE_2 && buffer[0] != PREAMBLE_1 && buffer[0] != PREAMBLE_3))
            {
                return 0;
            }
            else
            {
                return buffer[0];
            }
        }

        /// <summary>
        /// Get the length of a netcontrol frame
        /// </summary>
        /// <param name="buffer">The netcontrol frame</param>
        /// <returns>The length of the netcontrol frame, -1 if the buffer doesn't contain a valid frame</returns>
        public static int DecodeMessageLength(byte[] buffer, int offset)
        {
            // Whole frame size, e.g. a 0x55 frame with data length 4 gives 4 + 8 = 12.
            int length = DecodeMessageDataLength(buffer, offset);
            if (length < 0) return -1;
            else return length + GetHeaderSize(buffer[offset]);
        }

        /// <summary>
        /// Same as DecodeMessageLength for a queue, e.g. a 0xA5 frame with data length 4 gives 4 +
        /// 13 = 17; both peeks read the same six bytes.
        /// </summary>
        public static int PeekMessageLength(Queue<DataSegment> queue)
        {
            int length = PeekMessageDataLength(queue);
            if (length < 0) return -1;
            else return length + GetHeaderSize(PeekMessagePreamble(queue));
        }


        /// <summary>
        /// The the command part of a netcontrol frame
        /// </summary>
        /// <param name="buffer">The netcontrol frame</param>
        /// <returns>The command part in the netcontrol frame, -1 if the buffer doesn't contain a valid frame</returns>
        public static int DecodeMessageCommand(byte[] buffer, int offset)
        {
            if (buffer == null || buffer.Length - offset < MINIMAL_HEADER_SIZE)
            {
                return -1;
            }
            if (buffer[offset] != PREAMBLE_2 && buffer[offset] != PREAMBLE_1 && buffer[offset] != PREAMBLE_3)
            {
                return -1;
            }
            else
            {
                return ((buffer[6 + offset] << 8) | buffer[7 + offset]);
            }
        }

        /// <summary>
        /// Each EncodeValue writes big-endian and returns the byte count so callers can advance
        /// their offset.
        /// </summary>
        public static int EncodeValue(ref byte[] buffer, int offset, ushort value)
        {
            buffer[offset + 0] = (byte)((value & 0xFF00) >> 8);
            buffer[offset + 1] = (byte)((value & 0x00FF));
            return sizeof(ushort);
        }

        public static int EncodeValue(ref byte[] buffer, int offset, uint value)
        {
            buffer[offset + 0] = (byte)((value & 0xFF000000) >> 24);
            buffer[offset + 1] = (byte)((value & 0x00FF0000) >> 16);
            buffer[offset + 2] = (byte)((value & 0x0000FF00) >> 8);
            buffer[offset + 3] = (byte)((value & 0x000000FF));
            return sizeof(uint);
        }
        public static int EncodeValue(ref byte[] buffer, int offset, int value)
        {
            buffer[offset + 0] = (byte)((value & 0xFF000000) >> 24);
            buffer[offset + 1] = (byte)((value & 0x00FF0000) >> 16);
            buffer[offset + 2] = (byte)((value & 0x0000FF00) >> 8);
            buffer[offset + 3] = (byte)((value & 0x000000FF));
            return sizeof(int);
        }

        public static int DecodeValue(byte[] buffer, int offset, out int value)
        {
            // Reads four bytes big-endian; bytes 80 00 00 01 give the negative int 0x80000001.
            value = ((buffer[0 + offset] << 24) | (buffer[1 + offset] << 16) | (buffer[2 + offset] << 8) | (buffer[3 + offset]));
            return sizeof(int);
        }

        public static int DecodeValue(byte[] buffer, int offset, int end_offset, out int[] value)
        {
            // The element count truncates, so 10 bytes between the offsets yield 2 values and the
            // last 2 bytes are ignored.
            value = new int[(end_offset - offset) / sizeof(int)];
            for (int i = 0; i < value.Length; i++)
            {
                value[i] = ((buffer[0 + offset + i * sizeof(int)] << 24) | (buffer[1 + offset + i * sizeof(int)] << 16) | (buffer[2 + offset + i * sizeof(int)] << 8) | (buffer[3 + offset + i * sizeof(int)]));
            }
            return sizeof(int);
        }

        public static ushort DecodeValue(byte[] buffer, int offset, out ushort value)
        {
            value =  (ushort)((buffer[0 + offset] << 8) | (buffer[1 + offset]));
            return sizeof(ushort);
        }

        /// <summary>
        /// Returns the frame length written, header plus data. The buffer must hold
        /// GetHeaderSizeByAddress(address) + data length bytes from offset.
        /// </summary>
        public static int EncodeMessage(ref byte[] buffer, int offset, short communication_address, ushort command, byte[] data)
        {
            // A null payload encodes as a frame with zero data length.
            ushort datalen = (data != null) ? ((ushort)data.Length) : (ushort)0;
            int headerlen = EncodeHeader(ref buffer, offset, communication_address, command, datalen, SERIAL, PACKAGE_ID);
            if (headerlen < 0) return headerlen;

            if(datalen > 0) Array.Copy(data, 0, buffer, offset + headerlen, datalen);

            // The checksum starts at byte 4, so it covers length, command, any extended fields and
            // the payload; e.g. an 8-byte header with 4 data bytes sums 8 bytes. It must run after
            // the copy above.
            ushort checksum = CalculateChecksum(0, buffer, offset + 4, headerlen + datalen - 4);
            EncodeValue(ref buffer, offset + 2, checksum);

            return headerlen + datalen;
        }

        /// <summary>
        /// Returns the frame length, or -1 for a short buffer, incomplete payload, unknown preamble
        /// or checksum mismatch. The out values are filled from the header before those checks, so
        /// they can be set even when -1 is returned.
        /// </summary>
        public static int DecodeMessage(byte[] buffer, int offset, out byte communication_address, out ushort command, out byte[] data)
        {
            communication_address = 0;
            command = 0;
            data = null;


            // Ensures every header byte read below exists, including the 13-byte header when the
            // first byte is 0xA5.
            if (buffer == null || buffer.Length - offset < MINIMAL_HEADER_SIZE || buffer.Length - offset < GetHeaderSize(buffer[offset]))
            {
                return -1;
            }
            ushort checksum = (ushort)((buffer[2 + offset] << 8) | (buffer[3 + offset]));
            ushort datalen = (ushort)((buffer[4 + offset] << 8) | (buffer[5 + offset]));
            command = (ushort)((buffer[6 + offset] << 8) | (buffer[7 + offset]));
            // Byte 1 is taken as the address, so an AA 55 frame reports 0x55 here.
            communication_address = buffer[1 + offset];
            if (buffer.Length - offset - GetHeaderSize(buffer[offset]) < datalen)
            {
                return -1;
            }
            if (buffer[offset] != PREAMBLE_2 && buffer[offset] != PREAMBLE_1 && buffer[offset] != PREAMBLE_3)
            {
                return -1;
            }
            else
            {
                // Recomputes over the same range EncodeMessage used: header from byte 4 plus the
                // data.
                if (checksum != CalculateChecksum(0, buffer, 4 + offset, GetHeaderSize(buffer[offset]) + datalen - 4))
                {
                    return -1;
                }
                if (datalen > 0)
                {
                    data = new byte[datalen];
                    Array.Copy(buffer, offset + GetHeaderSize(buffer[offset]), data, 0, datalen);
                }
                return GetHeaderSize(buffer[offset]) + datalen;
            }
        }

        /// <summary>
        /// Consumes one frame from the queue and returns its length or -1. The caller should first
        /// confirm via PeekMessageLength that the whole frame is queued. Bytes taken before a
        /// failure, including a checksum mismatch, are already removed.
        /// </summary>
        public static int DecodeAndDequeueMessage(Queue<DataSegment> queue, out byte communication_address, out ushort command, out byte[] data)
        {
            communication_address = 0;
            command = 0;
            data = null;

            if (queue == null || queue.Count == 0) return -1;

            byte[] header = GetHeader(queue);

            if (header == null || (header[0] != PREAMBLE_2 && header[0] != PREAMBLE_1 && header[0] != PREAMBLE_3)) return -1;

            ushort checksum = (ushort)((header[2] << 8) | (header[3]));
            ushort datalen = (ushort)((header[4] << 8) | (header[5]));
            command = (ushort)((header[6] << 8) | (header[7]));
            communication_address = header[1];

            if (datalen > 0)
            {
                data = GetBytes(queue, datalen);
                if (data == null) return -1;
            }

            ushort cs = 0;
            // Chaining the header sum into the payload sum gives the same result as
            // EncodeMessage's single pass, because checksum_add processes bytes strictly in order.
            cs = CalculateChecksum(cs, header, 4, GetHeaderSize(header[0]) - 4);
            if(datalen > 0) cs = CalculateChecksum(cs, data, 0, data.Length);

            if (checksum != cs) return -1;

            return GetHeaderSize(header[0]) + datalen;
        }

        /// <summary>
        /// A received chunk plus a read position that GetBytes and GetHeader advance as bytes are
        /// consumed.
        /// </summary>
        public class DataSegment : ICloneable
        {
            private byte[] m_data;
            private int m_offset;

            public byte[] Array { get { return m_data; } }
            public int Offset { get { return m_offset; } set { m_offset = value; } }
            /// <summary>
            /// Count is the length of the whole array, so the unread bytes are those from Offset to
            /// Count.
            /// </summary>
            public int Count { get { if (Array == null) return 0; else return Array.Length; } }

            public DataSegment(byte[] data, int offset, int length)
            {
                this.m_data = data;
                this.m_offset = offset;
            }


            /// <summary>
            /// Copies the bytes and keeps the read position, so consuming the clone leaves this
            /// segment untouched.
            /// </summary>
            public object Clone()
            {
                byte[] copy = new byte[Count];
                m_data.CopyTo(copy, 0);
                return new DataSegment(copy, 0, copy.Length) { m_offset = m_offset };
            }
        }



        /// <summary>
        /// Swap the byte order of a 16 bit unsigned int
        /// </summary>
        /// <param name="val">Value to swap</param>
        public static void Swap16(ref ushort val)
        {
            // e.g. 0x1234 becomes 0x3412.
            val = (ushort)(((val & 0x00FF) << 8) | ((val & 0xFF00) >> 8));
        }

        public static void Swap16(ref short val)
        {
            val = (short)(((val & 0x00FF) << 8) | ((val & 0xFF00) >> 8));
        }

        public static void Swap32(ref int val)
        {
            // Masking after the right shift drops the sign-extended bits of a negative int; e.g.
            // 0x12345678 becomes 0x78563412.
            val = (val & 0x000000ff) << 24 | (val >> 24) & 0x000000ff
                | (val & 0x0000ff00) << 8 | (val & 0x00ff0000) >> 8;
        }

        public static void Swap32(ref uint val)
        {
            val = (val & 0x000000ff) << 24 | (val >> 24) & 0x000000ff
                | (val & 0x0000ff00) << 8 | (val & 0x00ff0000) >> 8;
        }

        /// <summary>
        /// Reverses the four bytes of the float's binary form, turning a big-endian float into host
        /// order on a little-endian machine.
        /// </summary>
        public static void SwapFloat(ref float val)
        {
            byte[] b32 = new byte[4];
            byte[] floatbytes = BitConverter.GetBytes(val);
            b32[0] = floatbytes[3];
            b32[1] = floatbytes[2];
            b32[2] = floatbytes[1];
            b32[3] = floatbytes[0];
            val = BitConverter.ToSingle(b32, 0);
        }


        /// <summary>
        /// Swap a buffer of 8 bit signed/unsigned ints, 16 bit signed/unsigned ints or 32 bit signed ints. Checks buffer length
        /// </summary>
        /// <param name="data">Buffer to swap</param>
        public static void Swap(ref byte[] data, int offset, int element_size, int n_elements)
        {
            // Reverses each element in place, e.g. with element_size 2 the bytes 01 02 03 04
            // become 02 01 04 03.
            if (element_size != 1 && element_size != 2 && element_size != 4)
            {
                throw new ArgumentException("Element size must be 1, 2 or 4", "element_size");
            }

            if (element_size == 1) return;
            // Only the first element is checked against the array end; the caller must make
            // n_elements fit.
            if (offset + element_size > data.Length) return;
            
            byte[] temp_data = new byte[element_size];

            for (int i = offset; i < offset + (element_size * n_elements); i += element_size)
            {
                Array.Copy(data, i, temp_data, 0, element_size);
                Array.Reverse(temp_data);
                Array.Copy(temp_data, 0, data, i, element_size);
            }
        }
    }
}
