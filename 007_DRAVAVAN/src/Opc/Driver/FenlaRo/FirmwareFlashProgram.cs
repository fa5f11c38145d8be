/*
 * Exposes a firmware flash operation as an OPC program node. A client uploads the firmware image
 * in ordered chunks through the LoadBundleData method, may set the IsBundle and FlashMse flags,
 * and then starts the program. Start joins the chunks into one byte array. The overridden DoWork
 * unlocks the device flash, writes either the raw image sector by sector with read-back
 * verification or the files of a tar bundle placed by its meta.xml, then locks the flash again and
 * reconnects the monitor. The worker and the node getters share the progress counters, the error
 * message and a per-section status list, which clients poll while the work runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Opc.Types;
using Opc.Utilities;
using DRAVAVAN.Protocol;
using Argument = Opc.Types.Argument;

namespace Opc.Driver.FenlaRo
{
    /// <summary>
    /// Holds all state of one flash run for one monitor, whose transport and XML definitions it
    /// reads again on every access.
    /// </summary>
    public class FirmwareFlashProgram : OpcServerProgram, INodeStructureCreateable
    {
        /// <summary>
        /// Describes one file from a tar bundle: where it lands on the device (sector number plus
        /// byte offset inside that sector), its expected checksum and size, and a file offset to
        /// skip when part of it was already written with the previous file. FlashFiles changes
        /// SectorNo, ByteOffsetDevice and FileOffset while it writes.
        /// </summary>
        private class BundleFile
        {
            public int SectorNo = 0;
            public int ByteOffsetDevice = 0;
            public bool Fallback = false;
            public ushort Checksum = 0;
            public string Name = "";
            public string FilePath = "";
            public long ByteSize = 0;
            public long FileOffset = 0;
        };
        /// <summary>
        /// Chunks received from LoadBundleData, in arrival order; Start joins them into
        /// m_bundleContent and then clears this list.
        /// </summary>
        private LinkedList<byte[]> m_bundleData;
        /// <summary>
        /// The whole uploaded image; null until the first Start that has chunks. Reset keeps it, so
        /// a Start with no new chunks reuses the previous image.
        /// </summary>
        private byte[] m_bundleContent;
        /// <summary>
        /// Byte offset where the next chunk must begin, so chunks must arrive contiguously and in
        /// order, starting at zero.
        /// </summary>
        private int m_expectedNextOffset;
        
        /// <summary>
        /// Read by node getters while the worker appends to it; an empty string is what getSuccess
        /// treats as success.
        /// </summary>
        private volatile string m_ErrorMessage;
        
        /// <summary>
        /// Denominator for Progress. Reset sets it to 1, and each flash path sets the real total
        /// before counting.
        /// </summary>
        private int m_MaxUploadBytes;
        /// <summary>
        /// Size of the current block (the whole image, or one bundle file) for SubProgress; at
        /// zero, SubProgress reports 0.
        /// </summary>
        private volatile int m_MaxBlockUploadBytes;
        private volatile int m_CurrentUploadedBytes;
        private volatile int m_CurrentBlockUploadedBytes;
      
        private FenlaRoMonitor m_monitor;
        
        /// <summary>
        /// Both flash paths set this to 0 at the start of each block; clients read it as
        /// SubProgressCHTType.
        /// </summary>
        private volatile ushort m_currentUploadCHTType;
        /// <summary>
        /// Selects FlashTarBundle over FlashNormal; set by a client through IsBundle, or set by
        /// DoWork when the image lists as a tar archive with entries.
        /// </summary>
        private bool m_isTarBundle;
        /// <summary>
        /// When true and the bundle holds a .mse file, that file is imported after the other files
        /// are flashed.
        /// </summary>
        private bool m_flashMse;
        /// <summary>
        /// Fetched on every use, not cached, so a dropped connection raises BadNotConnected instead
        /// of a null reference.
        /// </summary>
        private DRAVAVAN.Protocol.Protocol1x7xTransportProtocol m_transport { get { if (m_monitor.ProtocolTransport == null) throw new OpcException("No connection", StatusCodes.BadNotConnected); return m_monitor.ProtocolTransport; } }
        /// <summary>
        /// Same pattern as the transport: throws BadNotConnected when the monitor has no
        /// definitions loaded.
        /// </summary>
        private DRAVAVAN.Protocol.Protocol1x7xXmlDefinitions m_xml { get { if (m_monitor.CcwXml == null) throw new OpcException("No connection", StatusCodes.BadNotConnected); return m_monitor.CcwXml; } }
        /// <summary>
        /// flashed_sections to say which sections where flashed and which were not because of wrong checksum or other problems 
        /// (no need to stop current flash, just inform the client which decides what to do)
        /// </summary>
        private LinkedList<KeyValuePair<string, string>> m_flashed_sections_status;
        /// <summary>
        /// Percentage of the overall total. In FlashNormal every byte is counted once for the write
        /// and once for the verify. Example: a 1024-byte image with 256-byte sectors gives a max of
        /// 2048, so after all four writes Progress reads 50.
        /// </summary>
        public float Progress 
        { 
            get 
            {
                // Reset keeps this at least 1, so the division has a defined value before any
                // flash starts.
                int max = m_MaxUploadBytes;
                return (float)(m_CurrentUploadedBytes / (double)max * 100);
            } 
        }
        public float SubProgress
        {
            get
            {
                int max = m_MaxBlockUploadBytes;
                int curr = m_CurrentBlockUploadedBytes;
                // Guarded because m_MaxBlockUploadBytes starts at 0 and Reset does not clear it.
                return max == 0 ? 0 : (float)(curr / (double)max * 100);                
            }
        }
        /// <summary>
        /// Names of the sections in the order their outcome was recorded; entry i matches entry i
        /// of FlashedSectionsStatus. Returns an empty array, never null, before any run or when
        /// nothing was recorded.
        /// </summary>
        public string[] FlashedSections
        {
            get
            {
                if (m_flashed_sections_status == null || m_flashed_sections_status.Count == 0)
                    return new string[0];
                string[] res = new string[m_flashed_sections_status.Count];
                int i = 0;
                foreach (KeyValuePair<string,string> s in m_flashed_sections_status)
                {
                    res[i++] = s.Key;
                    // Stops once the array is full, so no index beyond the count taken above is
                    // written.
                    if (i >= res.Length)
                        break;
                }
                return res;
            }
        }
        /// <summary>
        /// Outcome texts matching FlashedSections: "ok", or "Error: " followed by the reason.
        /// </summary>
        public string[] FlashedSectionsStatus
        {
            get
            {
                if (m_flashed_sections_status == null || m_flashed_sections_status.Count == 0)
                    return new string[0];
                string[] res = new string[m_flashed_sections_status.Count];
                int i = 0;
                foreach (KeyValuePair<string, string> s in m_flashed_sections_status)
                {
                    res[i++] = s.Value;
                    if (i >= res.Length)
                        break;
                }
                return res;
            }
        }
        public ushort SubProgressCHTType
        {
            get
            {
                return m_currentUploadCHTType;
            } 
        }

        public string ErrorMessage
        {
            get { return m_ErrorMessage; }
            set { m_ErrorMessage = value; }
        }

        /// <summary>
        /// Reset runs here so the chunk list and counters exist before the first LoadBundleData
        /// call.
        /// </summary>
        public FirmwareFlashProgram(FenlaRoMonitor monitor)
        {
            m_monitor = monitor;
            Reset();
        }

        /// <summary>
        /// Appends one uploaded chunk. The offset must equal the end of all earlier chunks: after
        /// chunks of 100 and 50 bytes the next call must pass 150. Any other offset, including a
        /// repeated one, is rejected with BadInvalidArgument and the chunk is dropped. A null or
        /// empty chunk at the right offset is accepted but does not move the expected offset.
        /// </summary>
        private void LoadBundleData(int byteOffset, byte[] data)
        {            
            if (byteOffset != m_expectedNextOffset)
                throw new OpcException("Not expected offset", StatusCodes.BadInvalidArgument);
            if (data == null || data.Length == 0)
                return;            
            m_bundleData.AddLast(data);
            m_expectedNextOffset = byteOffset + data.Length;
        }

        /// <summary>
        /// Clears upload state for a new run. The assembled image, the IsBundle and FlashMse flags
        /// and the block counters are kept.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            m_expectedNextOffset = 0;
            m_bundleData = new LinkedList<byte[]>();
            m_ErrorMessage = "";
            m_CurrentUploadedBytes = 0;
            // 1 rather than 0 keeps the Progress division finite.
            m_MaxUploadBytes = 1;
            m_flashed_sections_status = null;
        }

        /// <summary>
        /// Concatenates the received chunks in order before the base start runs. Example: chunks of
        /// 3 and 2 bytes give a 5-byte image with the second chunk at offset 3.
        /// </summary>
        public override void Start()
        {
            if (m_bundleData.Count > 0)
            {
                int totalLength = 0;
                foreach (byte[] b in m_bundleData)
                    totalLength += b.Length;
                m_bundleContent = new byte[totalLength];
                int cur_offset = 0;
                foreach (byte[] b in m_bundleData)
                {
                    Array.Copy(b, 0, m_bundleContent, cur_offset, b.Length);
                    cur_offset += b.Length;
                }
                // Cleared so the same chunks are not joined again by a later Start; the image
                // itself stays in m_bundleContent.
                m_bundleData.Clear();
            }
            base.Start();
        }

        /// <summary>
        /// Writes the raw image to consecutive flash sectors from sector 0, then reads every sector
        /// back and compares it byte by byte. Any failed request, non-zero reply status or mismatch
        /// throws, and DoWork turns that into the error message. This path adds nothing to the
        /// section status list.
        /// </summary>
        private void FlashNormal() //here, we use regular firmware header
        {
            System.Diagnostics.Trace.WriteLine("Regular flash started");
            // The total is twice the image length because each byte is counted once when written
            // and once when verified; VolatileWrite is used because this field is not volatile.
            System.Threading.Thread.VolatileWrite(ref m_MaxUploadBytes, m_bundleContent.Length * 2);
            DateTime timeReceived;
            TransmissionMessage tmFlashUploadStr = m_xml.Messages["host_flash_write"]; 
            TransmissionMessage tmFlashVerifyStr = m_xml.Messages["host_flash_read"];             
            TransmissionMessage tmFlashVerifyAckStr = m_xml.Messages["device_flash_read"];            
            TransmissionMessage tmAckStr = m_xml.Messages["device_acknowledge"];                       
            short addr = (short)m_monitor.MonitorConfiguration.MonitorAddress;
            // Flash requests get three times the configured response timeout.
            int timeoutForFlash = m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds * 3;            
            int sectorSize = m_xml.FlashSectorSize;
            // At least 3 retries, whatever the configuration says.
            int retries = Math.Max(m_monitor.MonitorConfiguration.Retries, 3);
            m_CurrentUploadedBytes = 0;
            for (int attMaxFirmware = 0; attMaxFirmware < 1; attMaxFirmware++)
            {
                m_currentUploadCHTType = 0;
                m_MaxBlockUploadBytes = m_bundleContent.Length;
                m_CurrentBlockUploadedBytes = 0;
                byte[] rcvBytes;
                // Each write payload is a 4-byte sector index followed by one full sector of data.
                byte[] sectorDta = new byte[sectorSize + 4];
                for (int iByteOffset = 0; iByteOffset < m_bundleContent.Length; iByteOffset += sectorSize)
                {
                    // Sector index from the byte offset: with 256-byte sectors, offset 512 gives
                    // index 2.
                    Protocol1x7x.EncodeValue(ref sectorDta, 0, (uint)(iByteOffset / sectorSize));
                    Array.Copy(m_bundleContent, iByteOffset, sectorDta, 4, Math.Min(sectorSize, m_bundleContent.Length - iByteOffset));
                    // The last sector may be partial, and the reused buffer would still hold bytes
                    // from the previous sector. Example: a 600-byte image with 256-byte sectors
                    // copies 88 bytes to positions 4 to 91 on the last pass and zeroes positions
                    // 92 to 259.
                    if(m_bundleContent.Length - iByteOffset < sectorSize)
                    {
                        Array.Clear(sectorDta, 4 + (m_bundleContent.Length - iByteOffset), sectorDta.Length - (4 + (m_bundleContent.Length - iByteOffset)));
                    }
                    if (!m_transport.EncodeAndSendRequest(addr, (ushort)tmFlashUploadStr.Value, sectorDta, (ushort)tmAckStr.Value, out rcvBytes, timeoutForFlash, retries, out timeReceived))
                        throw new Exception("Couldn't write flash");
                    // A reply shorter than 4 bytes, or with a non-zero fourth byte, counts as a
                    // failed write.
                    if (rcvBytes == null || rcvBytes.Length < 4 || rcvBytes[3] != 0)
                        throw new Exception("Couldn't write flash");
                    // Counted in whole sectors, so on a partial last sector the count can pass the
                    // image length; the assignment after the loops pins it to the maximum.
                    m_CurrentUploadedBytes += sectorSize;
                    m_CurrentBlockUploadedBytes += sectorSize;
                }
                // Restarts the block counter for the verify pass, which uses the same block size.
                m_CurrentBlockUploadedBytes = 0;
                //verify
                byte[] addrData = new byte[4];
                for (int iByteOffset = 0; iByteOffset < m_bundleContent.Length; iByteOffset += sectorSize)
                {
                    // The read request carries only the 4-byte sector index.
                    Protocol1x7x.EncodeValue(ref addrData, 0, (uint)(iByteOffset / sectorSize));
                    if (!m_transport.EncodeAndSendRequest(addr, (ushort)tmFlashVerifyStr.Value, addrData, (ushort)tmFlashVerifyAckStr.Value, out rcvBytes, timeoutForFlash, retries, out timeReceived))
                        throw new Exception("Couldn't read flash");
                    // Only the image's own bytes are compared, so the padding of the last sector
                    // is ignored. Sector data is read from offset 4 of the reply.
                    for (int i = 0; i < sectorSize && i < m_bundleContent.Length - iByteOffset; i++)
                    {
                        if (m_bundleContent[iByteOffset + i] != rcvBytes[4 + i])
                        {
                            throw new Exception("Couldn't compare flash");
                        }
                    }
                    m_CurrentUploadedBytes += sectorSize;
                    m_CurrentBlockUploadedBytes += sectorSize;
                }
            }
            // Pins overall progress to exactly 100 percent after the last verify step.
            m_CurrentUploadedBytes = m_MaxUploadBytes;
        }
        /// <summary>
        /// Orders bundle files by absolute device address: sector number times sector size plus
        /// byte offset, computed as long. Example: with 4096-byte sectors, a file at sector 2
        /// offset 16 sorts at 8208, ahead of a file at sector 3 offset 0 at 12288.
        /// </summary>
        static private int CompareBundleFileBySector(BundleFile x, BundleFile y, int sectorSize)
        {
            long x_addr = (long)x.SectorNo * sectorSize + x.ByteOffsetDevice;
            long y_addr = (long)y.SectorNo * sectorSize + y.ByteOffsetDevice;
            return x_addr.CompareTo(y_addr);
        }
        /// <summary>
        /// Writes each bundle file to its device address in ascending address order, one block of
        /// one or more sectors per request, and pads unused bytes with 0xFF. When a file ends
        /// partway into a block and the next file starts in that block, the start of the next file
        /// is read into the same buffer. The next file's record is then moved forward so it resumes
        /// after that part. A failure in one file is recorded in the status list with its message,
        /// and the loop goes on to the next file; only a thread abort ends the loop.
        /// </summary>
        private void FlashFiles(ICollection<BundleFile> files)
        {
            System.Diagnostics.Trace.WriteLine("Bundle flash started");

            // An empty or null collection leaves progress and status untouched.
            if (files == null || files.Count <= 0)
                return;
            
            // Per-request timeout of at least 5 seconds.
            int wdto = Math.Max(m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds, 5000);
            short addr = (short)m_monitor.MonitorConfiguration.MonitorAddress;
            TransmissionMessage flashWriteMsg = m_xml.Messages["host_flash_write"];             
            TransmissionMessage flashWriteAck = m_xml.Messages["device_acknowledge"];             
            int retries = Math.Max(m_monitor.MonitorConfiguration.Retries, 3);
            // A block is one sector when no block size is defined.
            int blockSize = m_xml.FlashBlockSize > 0 ? m_xml.FlashBlockSize : m_xml.FlashSectorSize;
            // The extended write message replaces the plain one when the definitions contain it;
            // both use the same acknowledge.
            if (m_xml.Messages.ContainsKey("host_flash_write_ex"))
            {
                flashWriteMsg = m_xml.Messages["host_flash_write_ex"];
            }
            byte[] buffer = new byte[blockSize];
            // Example: a 16384-byte block with 4096-byte sectors gives 4 sectors per block, so
            // each request moves the sector index on by 4.
            int sectors_in_block = blockSize / m_xml.FlashSectorSize;
            // Payload: the 4-byte start sector index followed by one block.
            byte[] sectorDta = new byte[sectors_in_block * m_xml.FlashSectorSize + 4]; 

            // Sorting a copy leaves the caller's collection in its own order.
            List<BundleFile> sorted_files = new List<BundleFile>();
            foreach (BundleFile file in files)
                sorted_files.Add(file);
            sorted_files.Sort((x, y) => CompareBundleFileBySector(x, y, m_xml.FlashSectorSize));
            int totalLength = 0;
            foreach (BundleFile file in files)
            {
                totalLength += (int)file.ByteSize;
            }
            // The overall total is the sum of the file sizes; this path has no verify pass.
            System.Threading.Thread.VolatileWrite(ref m_MaxUploadBytes, totalLength);
            m_CurrentUploadedBytes = 0;
            for (int i = 0; i < sorted_files.Count; i++)
            {
                // Starts non-zero so the read loop runs at least once.
                int readed = 1;
                BundleFile cur = sorted_files[i];
                BundleFile next = (i + 1 < sorted_files.Count) ? sorted_files[i + 1] : null; //next in ascending order, not next in file path
                DateTime timeReceived;
                // Sector index of the block being written; it starts at the file's sector and
                // moves one block per request.
                int indexBytes = cur.SectorNo;
                byte[] rcvBytes;
                
                // Per-file sub-progress: the block size is this file's byte count.
                m_currentUploadCHTType = 0;
                m_MaxBlockUploadBytes = (int)(cur.ByteSize);
                m_CurrentBlockUploadedBytes = 0;
                try
                {
                    using (FileStream file_stream = File.OpenRead(cur.FilePath))
                    {
                        while (readed > 0)
                        {
                            // A non-zero FileOffset means an earlier file's block already carried
                            // this file's first bytes. They are skipped once, and then the offset
                            // is cleared.
                            if (cur.FileOffset > 0)
                            {
                                // An offset beyond the file size means nothing is left to write,
                                // so the loop ends with readed at 0.
                                if (cur.FileOffset > cur.ByteSize)
                                {
                                    readed = 0;
                                    break;
                                }
                                else
                                {
                                    // The stream is still at its start here, because the offset is
                                    // applied only before the first read, so Current acts as the
                                    // beginning.
                                    file_stream.Seek(cur.FileOffset, SeekOrigin.Current);
                                    cur.FileOffset = 0;
                                }
                            }
                            // Reads into the buffer after ByteOffsetDevice bytes, so the file's
                            // first byte lands at its offset inside the first sector. Later passes
                            // read a full block because the offset is then cleared.
                            readed = file_stream.Read(buffer, cur.ByteOffsetDevice, buffer.Length - cur.ByteOffsetDevice);
                            if (readed == 0)
                                break;
                            if (readed < 0)
                                throw new Exception("Couldn't read file " + Path.GetFileName(cur.FilePath));
                            // dataEnd is the index just past the file data in the buffer. Example:
                            // an offset of 16 and 100 bytes read give 116, so bytes 0 to 15 and
                            // 116 to the end are filled with 0xFF.
                            int dataEnd = cur.ByteOffsetDevice + readed;
                            if (cur.ByteOffsetDevice > 0)
                            {
                                for (int k = 0; k < cur.ByteOffsetDevice; k++)
                                    buffer[k] = 0xff;
                                // Cleared so only the first block of a file is shifted.
                                cur.ByteOffsetDevice = 0;
                            }
                            if (dataEnd < buffer.Length)
                            {
                                for (int i1 = dataEnd; i1 < buffer.Length; i1++)
                                    buffer[i1] = 0xff;
                            }
                            //now, if there's a next file and it is in the same sector(s), we need to read it in our buffer too
                            if (readed < buffer.Length && next != null)
                            {
                                // The next file shares this block when its start sector falls
                                // inside the sectors this block covers.
                                if (indexBytes >= next.SectorNo || (indexBytes + sectors_in_block > next.SectorNo))
                                {
                                    int first_sector_address = indexBytes * m_xml.FlashSectorSize;
                                    int next_sector_address = next.SectorNo * m_xml.FlashSectorSize + next.ByteOffsetDevice;
                                    // Bytes of the next file that fit before the block ends,
                                    // capped at its whole size. Example: 4096-byte sectors, 4 per
                                    // block, a block starting at sector 8 and a next file at
                                    // sector 10 offset 100. The block ends at 49152 and the file
                                    // starts at 41060, so up to 8092 bytes are taken.
                                    int readed_from_next = Math.Min((indexBytes + sectors_in_block) * m_xml.FlashSectorSize - next_sector_address, (int)next.ByteSize);
                                    using (FileStream next_data = File.OpenRead(next.FilePath))
                                    {
                                        // The bytes go at the next file's position relative to the
                                        // block start; a read that returns nothing counts as a
                                        // failure.
                                        if (next_data.Read(buffer, next_sector_address - first_sector_address, readed_from_next) <= 0)
                                            throw new Exception("Couldn't read file " + Path.GetFileName(cur.FilePath));
                                        next_data.Close();
                                    }
                                    // The next file now resumes at the first sector after this
                                    // block, at offset 0 inside it, and skips the bytes already
                                    // copied.
                                    next.ByteOffsetDevice = 0;
                                    next.SectorNo = indexBytes + sectors_in_block;
                                    next.FileOffset = readed_from_next;
                                    // Bytes taken from the next file are counted toward this
                                    // file's progress.
                                    readed += readed_from_next;
                                }
                            }
                            // The sector index goes in the first 4 bytes, then the whole block,
                            // padding included.
                            Protocol1x7x.EncodeValue(ref sectorDta, 0, (uint)indexBytes);
                            Array.Copy(buffer, 0, sectorDta, 4, buffer.Length);
                            if (!m_transport.EncodeAndSendRequest(addr, (ushort)flashWriteMsg.Value, sectorDta, (ushort)(flashWriteAck.Value), out rcvBytes, wdto, retries, out timeReceived))
                                throw new Exception("Couldn't write flash");
                            // A 4-byte reply that is not all zero is treated as a device error.
                            // The reported code combines its bytes at index 2 and 3: bytes 0x01
                            // and 0x02 give 258.
                            if (rcvBytes != null && rcvBytes.Length == 4 && BitConverter.ToInt32(rcvBytes, 0) != 0)
                                throw new Exception("Monitor returned error " + (((rcvBytes[2] << 8) | rcvBytes[3])).ToString());
                            m_CurrentUploadedBytes += readed;
                            m_CurrentBlockUploadedBytes += readed;
                            // Moves the target sector on by one block for the next read.
                            indexBytes += sectors_in_block;
                        }
                        //last file we uploaded OK
                        m_flashed_sections_status.AddLast(new KeyValuePair<string, string>(cur.Name + (cur.Fallback ? ".fallback" : ""), "ok"));
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // An abort ends the whole loop without recording a status for the current
                    // file.
                    System.Diagnostics.Trace.WriteLine("FlashFiles aborted");
                    break;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.TraceError("Exception in FlashFiles: " + e.Message);                
                    // Adds the failed file's full size to overall progress, on top of any bytes
                    // already counted for it.
                    m_CurrentUploadedBytes += (int)cur.ByteSize;
                    // Fallback files get a .fallback suffix so they stay distinct from a normal
                    // file of the same name.
                    m_flashed_sections_status.AddLast(new KeyValuePair<string, string>(cur.Name  + (cur.Fallback? ".fallback" : ""), "Error: " + e.Message));
                }
            }
        }
        /// <summary>
        /// True when the path resolves to a location under baseFolder. The separator is appended to
        /// the root so a sibling folder such as bundle1x is not matched as inside bundle1. The
        /// comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Streams the file in 5120-byte pieces into a running checksum that starts at zero, so the
        /// file is never loaded whole.
        /// </summary>
        private ushort GetFileChecksum(string path)
        {
            byte[] buffer = new byte[5120];
            int readed = 1;
            ushort crc = 0;
            using(FileStream fs = File.OpenRead(path))
            {
                while (readed > 0)
                {
                    readed = fs.Read(buffer, 0, buffer.Length);
                    if (readed > 0)
                        crc = Protocol1x7x.CalculateChecksum(crc, buffer, 0, readed);
                }
            }
            return crc;
        }
        /// <summary>
        /// Unpacks the image into a new temporary folder named from the current time and reads
        /// meta.xml. It builds a BundleFile for each named File element, reports files with a bad
        /// checksum in the status list, flashes the rest and can import the .mse file. Once
        /// meta.xml has been found, the folder and the memory stream are released in the finally
        /// block whatever the outcome.
        /// </summary>
        private void FlashTarBundle()
        {
            String bundlePath = Path.Combine(Path.GetTempPath(), "bundle" + DateTime.Now.ToString("yyyyMMddHHmmss"));
            String metaPath = Path.Combine(bundlePath, "meta.xml");            
            // A leftover folder with the same name is removed so files from an earlier run are not
            // mixed in.
            if (Directory.Exists(bundlePath) == true)
                Directory.Delete(bundlePath, true);
            Directory.CreateDirectory(bundlePath);
            MemoryStream ms = new MemoryStream(m_bundleContent, false);
            Ionic.Tar.Extract(ms, bundlePath);
            // The bundle must contain meta.xml at the root of the archive.
            if(File.Exists(metaPath) == false)
                throw new Exception("No meta file in bundle");
            try
            {
                XmlDocument document = new XmlDocument();
                // A null resolver stops external entities and DTDs from being fetched while the
                // file is parsed.
                document.XmlResolver = null;
                document.Load(metaPath);
                if (document["Bundle"] == null) throw new Exception("meta file not correct");
                // Each header attribute defaults to an empty string when absent.
                string bundleType = "", bundleVersion = "", bundleCCW = "", bundleAuthor = "", bundleDate = "";
                if (document["Bundle"].Attributes["cht"] != null) bundleType = document["Bundle"].Attributes["cht"].Value;
                if (document["Bundle"].Attributes["ccw"] != null) bundleCCW = document["Bundle"].Attributes["ccw"].Value;
                if (document["Bundle"].Attributes["version"] != null) bundleVersion = document["Bundle"].Attributes["version"].Value;
                if (document["Bundle"].Attributes["author"] != null) bundleAuthor = document["Bundle"].Attributes["author"].Value;
                if (document["Bundle"].Attributes["date"] != null) bundleDate = document["Bundle"].Attributes["date"].Value;
                // Each File element describes one file; elements without a name attribute are
                // skipped.
                XmlNodeList nodes = document.SelectNodes("/Bundle/File");
                List<BundleFile> files = new List<BundleFile>();
                BundleFile mse_file = null;
                foreach (XmlNode node in nodes)
                {
                    if (node.Attributes["name"] != null)
                    {
                        BundleFile file = new BundleFile();
                        file.Name = node.Attributes["name"].Value;
                        file.FilePath = Path.Combine(bundlePath, file.Name);
                        // A name that resolves outside the extraction folder, for example one with
                        // .. segments, fails the whole bundle.
                        if (!IsInsideFolder(bundlePath, file.FilePath))
                            throw new Exception("meta file not correct");
                        // Missing placement attributes default to sector 0 and offset 0; a
                        // non-numeric value throws and fails the bundle.
                        file.SectorNo = node.Attributes["sector_no"] != null ? int.Parse(node.Attributes["sector_no"].Value) : 0;
                        file.ByteOffsetDevice = node.Attributes["byte_offset"] != null ? int.Parse(node.Attributes["byte_offset"].Value) : 0;
                        file.Fallback = node.Attributes["type"] != null ? node.Attributes["type"].Value == "fallback" : false;
                        // The checksum attribute is parsed as hexadecimal: "1A2B" gives 6699.
                        file.Checksum = node.Attributes["checksum"] != null ? Convert.ToUInt16(node.Attributes["checksum"].Value, 16) : (ushort)0;
                        file.ByteSize = new FileInfo(file.FilePath).Length;                        
                        // A file whose computed checksum differs is skipped and reported, and the
                        // other files are still flashed.
                        if (node.Attributes["checksum"] != null && GetFileChecksum(file.FilePath) != file.Checksum)
                        {
                            m_flashed_sections_status.AddLast(new KeyValuePair<string, string>(file.Name + (file.Fallback ? ".fallback" : ""), "Error: wrong checksum"));
                            continue;
                        }
                        // A .mse file (extension compared case-insensitively) is held back instead
                        // of flashed; with several, the last one listed is kept.
                        if (Path.GetExtension(file.FilePath).ToLower() == ".mse")
                            mse_file = file;
                        else
                            files.Add(file);
                    }
                }
                // Fails only when nothing is left; a bundle holding just a .mse file passes this
                // check.
                if (files.Count <= 0 && mse_file == null)
                    throw new Exception("No valid files in bundle");
                FlashFiles(files);
                // The .mse import runs only after the other files are written, and only when
                // FlashMse is set.
                if (mse_file == null || m_flashMse == false)
                    return;
                string mseString = null;
                try
                {
                    mseString = System.IO.File.ReadAllText(mse_file.FilePath);
                }
                catch(Exception)
                {
                    throw new Exception("Couldn't read mse file");
                }                
                // The status list is passed to the import along with the same monitor address,
                // timeout and retries.
                Protocol1x7xFunctions.ImportMSE(m_transport, m_xml, (short)m_monitor.MonitorConfiguration.MonitorAddress, m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds, (byte)m_monitor.MonitorConfiguration.Retries, mseString, true, m_flashed_sections_status, null);               
            }
            finally
            {
                // Failures while deleting are swallowed so they cannot replace the flash result.
                try { Directory.Delete(bundlePath, true); }
                catch (Exception) { }
                ms.Close();
            }
            return;
        }
        /// <summary>
        /// Runs one flash. It checks that an image exists, detects a tar bundle when the flag is
        /// not set, unlocks the flash, flashes it, and then tries to lock the flash again. Errors
        /// from each step are joined into ErrorMessage with ". ", for example "Error during flash
        /// upload: X. Couldn't lock flash". It then reconnects to the monitor and throws if that
        /// takes longer than 5 seconds.
        /// </summary>
        protected override void DoWork()
        {
            ErrorMessage = "";
            // Without an image it returns before unlocking or reconnecting, setting only the error
            // message.
            if (m_bundleContent == null || m_bundleContent.Length == 0)
            {
                ErrorMessage = "No bundle file uploaded";
                return;
            }
            // A fresh status list for each run, which the getters see grow while flashing.
            m_flashed_sections_status = new LinkedList<KeyValuePair<string, string>>();
            // Detection can only turn the flag on; a listing failure is logged and the image is
            // flashed raw.
            if(m_isTarBundle == false)
            {
                try
                {
                    // Read-only stream over the image, with its buffer left publicly visible.
                    MemoryStream ms = new MemoryStream(m_bundleContent, 0, m_bundleContent.Length, false, true);
                    if (Ionic.Tar.List(ms).Count > 0)
                        m_isTarBundle = true;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.TraceError("Exception in Tar: " + e.Message);
                }
            }
            try
            {
                // Any result other than true counts as failure, before anything is written.
                if(Protocol1x7xFunctions.DoFlashUnlock(m_transport, m_xml, (short)m_monitor.MonitorConfiguration.MonitorAddress, m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds, m_monitor.MonitorConfiguration.Retries) != true)
                    throw new Exception("Couldn't unlock flash");
                if(m_isTarBundle)
                    FlashTarBundle();
                else
                    FlashNormal();
            }
            catch (System.Threading.ThreadAbortException)
            {                
                // The abort note is appended to any message already set.
                if (string.IsNullOrEmpty(ErrorMessage) == false)
                    ErrorMessage += ". ";
                ErrorMessage += "Operation aborted";
                System.Diagnostics.Trace.TraceWarning("FirmwareFlashProgram Operation aborted");
            }
            catch (Exception e)
            {
                if (string.IsNullOrEmpty(ErrorMessage) == false)
                    ErrorMessage += ". ";
                ErrorMessage += "Error during flash upload: " + e.Message;
                System.Diagnostics.Trace.TraceError("Exception in FirmwareFlashProgram: " + e.Message);
            }
            finally
            {
                try
                {
                    // Locking runs after success, failure or abort; a lock failure adds to the
                    // message without hiding earlier errors.
                    if (Protocol1x7xFunctions.DoFlashLock(m_transport, m_xml, (short)m_monitor.MonitorConfiguration.MonitorAddress, m_monitor.MonitorConfiguration.ResponseTimeoutInMilliseconds, m_monitor.MonitorConfiguration.Retries) != true)
                    {
                        System.Diagnostics.Trace.TraceWarning("Couldn't lock flash");
                        if (string.IsNullOrEmpty(ErrorMessage) == false)
                            ErrorMessage += ". ";
                        ErrorMessage += "Couldn't lock flash";
                    }
                }
                catch(Exception e)
                {
                    System.Diagnostics.Trace.TraceError("Exception in finally DoFlashLock: " + e.Message);
                    if (string.IsNullOrEmpty(ErrorMessage) == false)
                        ErrorMessage += ". ";
                    ErrorMessage += "Couldn't lock flash: " + e.Message;
                }
            }
            //restart communication after the flash
            m_monitor.MonitorConfiguration.ForceCCW = "";
            // The connection is dropped and reopened after every run that got past the image
            // check, failed runs included.
            m_monitor.DisconnectPhysicalConnection();
            m_monitor.BeginConnectPhysical();
            // Waits up to 5 seconds; on timeout it throws BadConnectionClosed and progress is not
            // raised to 100.
            if (!m_monitor.WaitForConnection(5000))
                throw new OpcException("Couldn't reconnect to monitor", StatusCodes.BadConnectionClosed);
            // Set last so Progress reads 100 only after reconnection succeeded.
            m_CurrentUploadedBytes = m_MaxUploadBytes;
        }

        /// <summary>
        /// The getters below are read callbacks for the variable nodes created in
        /// CreateNodeStructure; none uses the user arguments.
        /// </summary>
        private DataValue getProgress(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(this.Progress));
        }
        private DataValue getSubProgress(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(this.SubProgress));
        }
        private DataValue getSubProgressCHTType(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(this.SubProgressCHTType));
        }

        private DataValue getErrorMessage(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(this.ErrorMessage));
        }
        /// <summary>
        /// Success means an empty error message, so it also reads true before any run.
        /// </summary>
        private DataValue getSuccess(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(string.IsNullOrEmpty(this.ErrorMessage)));
        }

        private DataValue getFlashedSections(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(this.FlashedSections));
        }
        private DataValue getFlashedSectionsStatus(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(this.FlashedSectionsStatus));
        }


        /// <summary>
        /// Callback for the LoadBundleData method. It needs exactly two arguments, an Int32 offset
        /// and a byte array. Any conversion failure is reported as missing arguments, and it
        /// returns no output arguments.
        /// </summary>
        private Variant[] LoadBundleDataMethod(Variant[] args)
        {
            if (args == null || args.Length != 2)
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            int byteOffset;
            byte[] data;
            try
            {
                byteOffset = args[0].ToInt32(null);
                data = (byte[])args[1].ToType(typeof(byte[]), null);
            }
            catch
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }            
            LoadBundleData(byteOffset, data);
            return null;
        }


        /// <summary>
        /// The bundle header values are constant: empty strings here and below, and a date of 1
        /// January, year 1.
        /// </summary>
        private DataValue getHeaderType(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(""));
        }
        private DataValue getHeaderVersion(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(""));
        }
        private DataValue getHeaderCCW(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(""));
        }
        private DataValue getHeaderDate(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(new DateTime(1, 1, 1)));
        }
        private DataValue getHeaderUser(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(""));
        }
        private DataValue getBundleDescription(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(""));
        }

        private DataValue getIsBundle(Dictionary<string, object> user_args)
        {
            // Reads back the flag, which DoWork may also have set by detection.
            return new DataValue(new Variant(m_isTarBundle));
        }
        private void setIsBundle(Variant val, Dictionary<string, object> user_args)
        {
            // Only a Boolean variant is accepted; any other type is rejected with
            // BadInvalidArgument.
            if (val == null || val.VariantType != BuiltInType.Boolean)
                throw new OpcException("Wrong argument", StatusCodes.BadInvalidArgument);            
            m_isTarBundle = val.ToBoolean(null);
        }

        private DataValue getFlashMse(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(m_flashMse));
        }
        private void setFlashMse(Variant val, Dictionary<string, object> user_args)
        {
            if (val == null || val.VariantType != BuiltInType.Boolean)
                throw new OpcException("Wrong argument", StatusCodes.BadInvalidArgument);
            m_flashMse = val.ToBoolean(null);
        }
        /// <summary>
        /// Builds the address space: an object node for this program, the base program's nodes
        /// under it, progress and option variables on the object, and result variables under
        /// FinalResultData. It also adds a BundleHeader structure and the LoadBundleData method.
        /// Every created node id is collected in m_createdNodes.
        /// </summary>
        public override void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
        {
            NodeId thisNode = NodeStructureCreator.CreateObjectNode(datastore, parentNode, "FirmwareFlashProgram", new ObjectNodeExecuteable(this), ObjectTypeIds.BaseObjectType, null);
            m_createdNodes.Add(thisNode);
            // Must run before the TranslatePath lookup below, which finds FinalResultData under
            // this node.
            base.CreateNodeStructure(datastore, thisNode);
            NodeId dataNode = datastore.MasterDataStore.TranslatePath(thisNode, "FinalResultData");
            
            //create public data
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, thisNode, "Progress", DataTypeIds.Float, new VariableNodeExecuteable(getProgress, null), null, true, VariableTypeIds.PropertyType, -1));
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, thisNode, "SubProgress", DataTypeIds.Float, new VariableNodeExecuteable(getSubProgress, null), null, true, VariableTypeIds.PropertyType, -1));
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, thisNode, "SubProgressCHTType", DataTypeIds.UInt16, new VariableNodeExecuteable(getSubProgressCHTType, null), null, true, VariableTypeIds.PropertyType, -1));
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, dataNode, "ErrorMessage", DataTypeIds.String, new VariableNodeExecuteable(getErrorMessage, null), null, true, VariableTypeIds.PropertyType, -1));
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, dataNode, "Succeeded", DataTypeIds.Boolean, new VariableNodeExecuteable(getSuccess, null), null, true, VariableTypeIds.PropertyType, -1));
            // Value rank 0 here and on the next line, unlike -1 elsewhere: in OPC UA, 0 means one
            // or more dimensions, which matches the string arrays these getters return.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, dataNode, "FlashedSections", DataTypeIds.String, new VariableNodeExecuteable(getFlashedSections, null), null, true, VariableTypeIds.PropertyType, 0));
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, dataNode, "FlashedSectionsStatus", DataTypeIds.String, new VariableNodeExecuteable(getFlashedSectionsStatus, null), null, true, VariableTypeIds.PropertyType, 0));
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, thisNode, "FlashMse", DataTypeIds.Boolean, new VariableNodeExecuteable(getFlashMse, setFlashMse), null, true, VariableTypeIds.PropertyType, -1));            
            NodeId headerRoot = NodeStructureCreator.CreateVariableNode(datastore, thisNode, "BundleHeader", DataTypeIds.Structure, null, true, VariableTypeIds.BaseDataVariableType, -1);
            m_createdNodes.Add(headerRoot);
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, headerRoot, "Type", DataTypeIds.String, new VariableNodeExecuteable(getHeaderType, null), null, true, VariableTypeIds.PropertyType, -1));
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, headerRoot, "Version", DataTypeIds.String, new VariableNodeExecuteable(getHeaderVersion, null), null, true, VariableTypeIds.PropertyType, -1));
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, headerRoot, "CCW", DataTypeIds.String, new VariableNodeExecuteable(getHeaderCCW, null), null, true, VariableTypeIds.PropertyType, -1));
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, headerRoot, "Date", DataTypeIds.DateTime, new VariableNodeExecuteable(getHeaderDate, null), null, true, VariableTypeIds.PropertyType, -1));
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, headerRoot, "User", DataTypeIds.String, new VariableNodeExecuteable(getHeaderUser, null), null, true, VariableTypeIds.PropertyType, -1));
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, headerRoot, "Description", DataTypeIds.String, new VariableNodeExecuteable(getBundleDescription, null), null, true, VariableTypeIds.PropertyType, -1));
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, headerRoot, "IsBundle", DataTypeIds.Boolean, new VariableNodeExecuteable(getIsBundle, setIsBundle), null, true, VariableTypeIds.PropertyType, -1));
            
            // The data argument is declared as an array of Byte, and the byte offset lets a client
            // send the image in pieces.
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(datastore, thisNode, "LoadBundleData",
                                            new Argument[] { new Argument("byteOffset", DataTypeIds.Int32),
                                                             new Argument("data", DataTypeIds.Byte, true)},
                                            null,                                            
                                            new MethodNodeExecuteable(LoadBundleDataMethod),
                                            null));
        }
        /// <summary>
        /// Node removal is left wholly to the base program.
        /// </summary>
        public override void DeleteNodeStructurer(IDataStore datastore)
        {
            base.DeleteNodeStructurer(datastore);
        }
    }
}
