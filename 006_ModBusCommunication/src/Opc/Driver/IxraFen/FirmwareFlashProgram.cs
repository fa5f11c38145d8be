/*
 * Receives a firmware bundle in ordered chunks through an OPC UA method, joins them into one array
 * when the program starts, and on the background worker decodes that array and writes each part to
 * the connected controller over Modbus in 128-byte blocks. LoadBundleData appends chunks to a
 * linked list and checks their offsets, Start concatenates the list, and DoWork hands the result
 * to FlashBundle. FlashBundle calls itself for nested bundles and skips babyboard parts whose
 * board the device does not report. It wraps the transfer in entering and leaving update mode,
 * followed by a reconnect of the monitor. Progress, sub-progress, the current CHT type and an
 * accumulated error string live in volatile fields, which the variable nodes built in
 * CreateNodeStructure read while the worker runs. The expected order is Reset, then LoadBundleData
 * from offset 0 upward, then Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Opc.Utilities;
using Opc.Types;
using ModBusCommunication;
using ModBusCommunication.BundleFile;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;
using System.Data;

namespace Opc.Driver.IxraFen
{
    /// <summary>
    /// Program/method for uploading firmware bundle, implementing the OPC-UA program state machine
    /// </summary>
    public class FirmwareFlashProgram : OpcServerProgram, INodeStructureCreateable
    {
        /// <summary>
        /// Bundle data buffer
        /// </summary>
        private LinkedList<byte[]> m_bundleData = null;

        /// <summary>
        /// Bundle content (entire bundle)
        /// </summary>
        private byte[] m_bundleContent = null;

        /// <summary>
        /// Next expected data offset during bundle transfer
        /// </summary>
        private int m_expectedNextOffset = 0;

        /// <summary>
        /// Decoded header of the bundle file
        /// </summary>
        private ModBusCommunication.BundleFile.BundleHeader m_bundleHeader;

        /// <summary>
        /// Volatile error message
        /// </summary>
        private volatile string m_ErrorMessage = null;

        /// <summary>
        /// Number of bytes to be uploaded
        /// </summary>
        private int m_MaxUploadBytes = 0;

        /// <summary>
        /// Number of bytes to be uploaded (of current section)
        /// </summary>
        private volatile int m_MaxBlockUploadBytes = 0;

        /// <summary>
        /// Number of bytes already uploaded
        /// </summary>
        private volatile int m_CurrentUploadedBytes = 0;

        /// <summary>
        /// Number of bytes already uploaded of current section
        /// </summary>
        private volatile int m_CurrentBlockUploadedBytes = 0;

        /// <summary>
        /// Monitor reference
        /// </summary>
        private IxraFenMonitor m_monitor = null;

        /// <summary>
        /// Current CHT type which is being flashed
        /// </summary>
        private volatile ushort m_currentUploadCHTType = 0;

        /// <summary>
        /// True, when also the MSE shall be flashed
        /// </summary>
        private bool m_flashMse = false;

        /// <summary>
        /// Modbus transport instance
        /// </summary>
        private DRAVAVANModbusTransport m_bus
        {
            // Every access reads the monitor's current transport, so a transport replaced by a
            // reconnect is picked up. Without a transport each access throws OpcException with
            // BadNotConnected, and the callers' catch blocks turn that into error text or a false
            // result.
            get
            {
                if (m_monitor.ModbusTransport == null)
                    throw new OpcException("No connection", Opc.Types.StatusCodes.BadNotConnected);
                return m_monitor.ModbusTransport;
            }
        }

        /// <summary>
        /// Progress in bytes
        /// </summary>
        public float Progress
        {
            get
            {
                // Reset sets the total to 1 and DoWork sets it to the bundle length, so the
                // divisor is never zero. Example: 5000 of 20000 bytes gives 25.0.
                int total = m_MaxUploadBytes;
                int current = m_CurrentUploadedBytes;

                return (float)(((double)current / (double)total) * 100.0);
            }
        }

        /// <summary>
        /// Sub Progress (current block)
        /// </summary>
        public float SubProgress
        {
            get
            {
                // Each volatile field is read once into a local, so numerator and denominator come
                // from one read each. Before any part has started the block size is 0, and the
                // result is 0 instead of a division by zero.
                int totalBlock = m_MaxBlockUploadBytes;
                int currentBlock = m_CurrentBlockUploadedBytes;

                if (totalBlock == 0)
                    return 0.0f;
                else
                    return (float)(((double)currentBlock / (double)totalBlock) * 100.0);
            }
        }

        /// <summary>
        /// Sub progress CHT type
        /// </summary>
        public ushort SubProgressCHTType
        {
            get
            {
                return m_currentUploadCHTType;
            }
        }

        /// <summary>
        /// Error message
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return m_ErrorMessage;
            }
            set
            {
                m_ErrorMessage = value;
            }
        }

        /// <summary>
        /// Retry count passed to every Modbus call in this class except the MSE import. The
        /// constructor raises it to at least 3, and FlashBundle raises it to 10 for devices
        /// reporting an UpdateVersion below 2; that change stays in the field.
        /// </summary>
        private int m_flashRetries = 3;

        /// <summary>
        /// Creates a new firmware flash program
        /// </summary>
        /// <param name="monitor">Monitor motoring the DRAVAVAN</param>
        public FirmwareFlashProgram(IxraFenMonitor monitor, int retries)
            : base()
        {
            m_monitor = monitor;
            // Values below 3 are raised, so retries 1 gives 3 while 5 stays 5.
            m_flashRetries = Math.Max(retries, 3);

            // Reset creates the chunk list and the header date sentinel that LoadBundleData and
            // DecodeHeader depend on; without it the list would be null.
            this.Reset();
        }

        /// <summary>
        /// Load bundle data
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="data"></param>
        private void LoadBundleData(int byteOffset, byte[] data)
        {
            // Chunks must arrive in strict order with no gap or overlap. The first call needs
            // offset 0 and each later call needs the previous offset plus the previous length, for
            // example 0 with 512 bytes and then 512. A repeated chunk is rejected with
            // BadInvalidArgument.
            if (byteOffset != m_expectedNextOffset)
            {
                throw new OpcException("Not expected offset", StatusCodes.BadInvalidArgument);
            }

            // A null or empty chunk is accepted but stores nothing and leaves the expected offset
            // unchanged.
            if (data == null || data.Length == 0)
                return;

            m_bundleData.AddLast(data);
            m_expectedNextOffset = byteOffset + data.Length;
        }

        /// <summary>
        /// Reset program settings
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            
            // m_bundleContent is not cleared here, so a previously assembled bundle stays in place
            // until a later Start with new chunks replaces it.
            m_expectedNextOffset = 0;
            m_bundleHeader = new ModBusCommunication.BundleFile.BundleHeader();
            // Year 1 is the sentinel DecodeHeader compares against to know that no header has been
            // decoded yet.
            m_bundleHeader.date = new DateTime(1, 1, 1);
            m_bundleData = new LinkedList<byte[]>();
            m_ErrorMessage = "";
            m_CurrentUploadedBytes = 0;
            // Set to 1 rather than 0 so Progress reads 0 and does not divide by zero before a run.
            m_MaxUploadBytes = 1;
        }

        /// <summary>
        /// Start main program
        /// </summary>
        public override void Start()
        {
            // The array is rebuilt only when new chunks are waiting. Otherwise the earlier
            // m_bundleContent stays, so starting again without an upload flashes the last
            // assembled bundle, or DoWork reports that none was given.
            if (m_bundleData.Count > 0)
            {
                int totalSize = 0;
                foreach (byte[] bunch in m_bundleData)
                {
                    totalSize += bunch.Length;
                }

                // Example: chunks of 512, 512 and 100 bytes give a 1124-byte array, filled at
                // offsets 0, 512 and 1024.
                m_bundleContent = new byte[totalSize];

                int offset = 0;

                foreach (byte[] bunch in m_bundleData)
                {
                    Array.Copy(bunch, 0, m_bundleContent, offset, bunch.Length);
                    offset += bunch.Length;
                }

                // After the list is cleared, getBundleDescription reads from the assembled array.
                // DecodeHeader returns early on an empty list and keeps the header it decoded from
                // the first chunk.
                m_bundleData.Clear();
            }

            base.Start();
        }

        /// <summary>
        /// Decode header
        /// </summary>
        private void DecodeHeader()
        {
            // The header is decoded lazily and once. The call is skipped when the date is no
            // longer the year-1 sentinel, or when there is no first chunk or it is shorter than 50
            // bytes; until then the header getters show default values. Only the first chunk is
            // decoded, so it must hold the whole header.
            if (m_bundleHeader.date != new DateTime(1, 1, 1) || m_bundleData == null || m_bundleData.Count == 0 || m_bundleData.First.Value == null || m_bundleData.First.Value.Length < 50)
                return;

            if (m_bundleData.Count > 0)
                BundleFileDecode.DecodeHeader(m_bundleData.First.Value, 0, out m_bundleHeader);
            else
                BundleFileDecode.DecodeHeader(m_bundleContent, 0, out m_bundleHeader);
        }

        /// <summary>
        /// Send a flashing block
        /// </summary>
        /// <param name="which">Part which is being flashed</param>
        /// <param name="data">Buffer containing data</param>
        /// <param name="offset">Current read offset</param>
        /// <param name="flash_version">Type of transfer</param>
        /// <param name="tmp_buffer">Block buffer</param>
        /// <param name="tMax">End position of the section</param>
        /// <param name="actSegment">Segment number</param>
        /// <param name="subIndex">Sub index of the section</param>
        /// <returns>Operation success</returns>
        private bool sendOneBlock(UploadPart which, byte[] data, ref int offset, byte flash_version, byte[] tmp_buffer, int tMax, int actSegment, ushort subIndex)
        {
            bool ret = true;

            // When fewer than 128 bytes remain before tMax, only the rest is copied and the block
            // is padded. Example: offset 1000 and tMax 1060 copy 60 bytes, leave 68 bytes of 0xFF
            // and move offset to 1060. With exactly 128 bytes left the full-block branch is taken.
            if (tMax - 128 < offset)
            {
                // ConvertAll returns a new array, so the 0xFF padding goes into a local array for
                // this call only and the caller's tmpBuffer keeps its contents.
                tmp_buffer = Array.ConvertAll<byte, byte>(tmp_buffer, (b) => 0xFF);
                Array.Copy(data, offset, tmp_buffer, 0, tMax - offset);
                offset += tMax - offset;
            }
            else
            {
                Array.Copy(data, offset, tmp_buffer, 0, 128);
                // The offset is a ref parameter, so the caller's loop sees the advance and ends
                // once it reaches tMax.
                offset += 128;
            }

            try
            {
                // Version 1 passes true as the first FlashFWBlock argument, while versions 2 and 3
                // pass false. Any other version sends nothing and returns false, which stops the
                // caller's section loop.
                switch (flash_version)
                {
                    case 1:
                        m_bus.FlashFWBlock(true, (byte)which.ulshDescr, (byte)subIndex, (UInt16)actSegment, which.ulCHTtype, which.ulVers, tmp_buffer, m_flashRetries);
                        break;

                    case 2:
                        m_bus.FlashFWBlock(false, (byte)which.ulshDescr, (byte)subIndex, (UInt16)actSegment, which.ulCHTtype, which.ulVers, tmp_buffer, m_flashRetries);
                        break;
                    case 3:
                        m_bus.FlashFWBlock(false, (byte)which.ulshDescr, (byte)subIndex, (UInt16)actSegment, which.ulCHTtype, which.ulVers, tmp_buffer, m_flashRetries);
                        break;

                    default:
                        ret = false;
                        break;
                }
            }
            catch (Exception)
            {
                // Any exception from the transport, including BadNotConnected from m_bus, becomes
                // a false return, so the section loop stops instead of throwing.
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Finish a block
        /// </summary>
        /// <param name="flash_version">Flashing mode version</param>
        /// <param name="which">Part which is being flashed</param>
        /// <param name="subIndex">Sub index of the section</param>
        /// <param name="actSegment">Segment number</param>
        /// <returns>Operation success</returns>
        private bool EndBlock(byte flash_version, UploadPart which, ushort subIndex, ushort actSegment)
        {
            // Closes a section with null data and the number of blocks sent as the segment. Unlike
            // sendOneBlock it catches nothing, so a transport exception reaches FlashBundle's
            // handlers. It always returns false, and do_UpLoadCodeData does not use the value.
            if (flash_version == 1)
                m_bus.FlashFWBlock(true, (byte)which.ulshDescr, (byte)subIndex, actSegment, which.ulCHTtype, which.ulVers, null, m_flashRetries);
            else if (flash_version == 2 || flash_version == 3)
                m_bus.FlashFWBlock(false, (byte)which.ulshDescr, (byte)subIndex, actSegment, which.ulCHTtype, which.ulVers, null, m_flashRetries);

            return false;
        }

        /// <summary>
        /// Do a block upload
        /// </summary>
        /// <param name="which">Part which is being flashed</param>
        /// <param name="data">Data buffer for write operation</param>
        /// <param name="offset">Offset within data array</param>
        /// <param name="flash_version">Flashing mode version</param>
        /// <returns>Operation succeeded?</returns>
        private bool do_UpLoadCodeData(UploadPart which, byte[] data, int offset, byte flash_version)
        {
            int dataEndPosition;                    /* Endadresse des zu schreibenden Datenbereichs im Datenarray */
            int dataStartPosition;
            byte[] tmpBuffer = new byte[128];
            int actSegment;
            UInt16 actIndex;
            bool ret = true;

            /*
            * write section "code"
            */
            actSegment = 0;
            // Section starts are relative to the part's DataOffset. Example: DataOffset 4096,
            // ulCoStart 64 and ulCoLength 300 cover bytes 4160 to 4460 in blocks of 128, 128 and
            // 44 as segments 0 to 2, and EndBlock then gets segment count 3.
            dataStartPosition = which.ulCoStart + offset;
            actIndex = which.ulsubI;
            dataEndPosition = offset + which.ulCoStart + which.ulCoLength;

            while (dataStartPosition < dataEndPosition && ret)
            {
                ret = sendOneBlock(which, data, ref dataStartPosition, flash_version, tmpBuffer, dataEndPosition, actSegment, actIndex);

                // Both counters advance by a full 128 even for a padded final block.
                m_CurrentUploadedBytes += 128;
                m_CurrentBlockUploadedBytes += 128;
                actSegment++;
            }

            // EndBlock runs even when a block failed, closing the section with the number of
            // blocks attempted.
            EndBlock(flash_version, which, actIndex, (ushort)actSegment);

            if (which.ulDaLength > 0 && ret)
            {
                actSegment = 0;
                dataStartPosition = which.ulDaStart + offset;
                // The data section uses sub index ulsubI plus 16, and the configuration section
                // below uses plus 32; ulsubI 2 gives 2, 18 and 34. Each of these sections is
                // skipped when its length is 0 or an earlier section failed.
                actIndex = (ushort)(which.ulsubI + 16);
                dataEndPosition = offset + which.ulDaStart + which.ulDaLength;

                while (dataStartPosition < dataEndPosition && ret)
                {
                    ret = sendOneBlock(which, data, ref dataStartPosition, flash_version, tmpBuffer, dataEndPosition, actSegment, actIndex);

                    m_CurrentUploadedBytes += 128;
                    m_CurrentBlockUploadedBytes += 128;
                    actSegment++;
                }

                EndBlock(flash_version, which, actIndex, (ushort)actSegment);
            }

            /*
            * write section "configuration"
            */
            if (which.ulCfLength > 0 && ret)
            {
                actSegment = 0;
                dataStartPosition = which.ulCfStart + offset;
                actIndex = (ushort)(which.ulsubI + 32);
                dataEndPosition = offset + which.ulCfStart + which.ulCfLength;

                while (dataStartPosition < dataEndPosition && ret)
                {
                    ret = sendOneBlock(which, data, ref dataStartPosition, flash_version, tmpBuffer, dataEndPosition, actSegment, actIndex);

                    m_CurrentUploadedBytes += 128;
                    m_CurrentBlockUploadedBytes += 128;
                    actSegment++;
                }

                EndBlock(flash_version, which, actIndex, (ushort)actSegment);
            }

            // False as soon as any block failed in any section; all sections after the failing one
            // are skipped.
            return ret;
        }

        /// <summary>
        /// Check, if the current bundle has data for this baby
        /// </summary>
        /// <param name="babyboard_type">Babyboard type</param>
        /// <param name="parts">All parts in this bundle</param>
        /// <returns></returns>
        private bool HasBabyboard(UInt16 babyboard_type, ModBusCommunication.BundleFile.UploadPart[] parts)
        {
            // Linear scan comparing ulBordTyp with the requested type; null or empty part arrays
            // give false.
            if (parts == null || parts.Length == 0)
                return false;

            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].ulBordTyp == babyboard_type)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Reset update mode in controller
        /// </summary>
        private void ResetUpdateMode(ref PCHID id)
        {
            try
            {
                // The second argument is true for devices with UpdateVersion below 2. A failure is
                // not thrown but appended to ErrorMessage, and id.IsInUpdate then stays true.
                m_bus.ChangeUpdateMode(false, id.UpdateVersion < 2, id.dravavanType, m_flashRetries);
                id.IsInUpdate = false;
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ErrorMessage))
                    ErrorMessage += ". ";
                Trace.WriteLine("Error during reset update mode: " + ex.Message);
                ErrorMessage += "Error during reset update mode: " + ex.Message;
            }
        }

        /// <summary>
        /// Enter update mode in controller
        /// </summary>
        /// <returns>Update mode started</returns>
        private bool EnterUpdateMode(ref PCHID id)
        {
            // Returns true without any bus traffic when id already records update mode. Because id
            // is passed by ref, the flag set below is seen by FlashBundle.
            if (id.IsInUpdate)
                return true;

            bool ret = m_bus.ChangeUpdateMode(true, id.UpdateVersion < 2, id.dravavanType, m_flashRetries);
            if (ret)
                id.IsInUpdate = true;

            return ret;
        }

        /// <summary>
        /// Flash a bundle
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        private void FlashBundle(byte[] buffer, int offset, int length)
        {
            // Works only on the slice buffer[offset, offset + length), so it can call itself for
            // nested bundles inside the same buffer. Failures before the part loop are appended to
            // ErrorMessage, joined by ". ", and end the call without throwing.
            BundleHeader header;
            UploadPart[] parts = null;
            string info;
            /*
             * First decode data
             */
            try
            {
                BundleFileDecode.Decode(buffer, offset, length, out header, out parts, out info);
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ErrorMessage))
                    ErrorMessage += ". ";
                Trace.WriteLine("Couldn't read bundle file: "+ex.Message);
                ErrorMessage += "Couldn't read bundle file: " + ex.Message;
                return;
            }

            // Decoding that succeeds but yields no parts is reported as an unreadable bundle.
            if (parts == null || parts.Length == 0)
            {
                if (!string.IsNullOrEmpty(ErrorMessage))
                    ErrorMessage += ". ";
                Trace.WriteLine("Couldn't read bundle file");
                ErrorMessage += "Couldn't read bundle file";
                return;
            }

            // Every part is checked against the slice before any device traffic, so a part
            // pointing outside the bundle aborts before update mode is entered.
            for (int i = 0; i < parts.Length; i++)
            {
                if (!IsPartInBundle(parts[i], offset, length))
                {
                    if (!string.IsNullOrEmpty(ErrorMessage))
                        ErrorMessage += ". ";
                    Trace.WriteLine("Couldn't read bundle file: part exceeds bundle, CHTType: " + parts[i].ulCHTtype.ToString("X4"));
                    ErrorMessage += "Couldn't read bundle file: part exceeds bundle, CHTType: " + parts[i].ulCHTtype.ToString("X4");
                    return;
                }
            }
            
            /*
             * Next get current baby board info
             */
            byte[] babies_info = null;
            PCHID id;
            try
            {
                // The device id is read fresh for every call, nested ones included. Babyboard info
                // is 6 registers read only when the device reports a nonzero address.
                id = m_bus.GetDeviceIdDecoded(m_flashRetries);
                if (id.BabyBoardConfigAddress != 0)
                    babies_info = m_bus.ReadRegistersBLOB(id.BabyBoardConfigAddress, 6, m_flashRetries);

                if (babies_info != null && babies_info.Length > 0)
                {
                    // Each byte is masked to its low six bits before being compared with bundle
                    // board types by Array.IndexOf; for example 0x45 becomes 0x05.
                    for (int i = 0; i < babies_info.Length; i++)
                        babies_info[i] &= 0x3F;
                }
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ErrorMessage))
                    ErrorMessage += ". ";
                Trace.WriteLine("Couldn't read monitor info: " + ex.Message);
                ErrorMessage += "Couldn't read monitor info: " + ex.Message;
                return;
            }

            // For older update versions a configured count of 3 or fewer becomes 10; the field
            // keeps this value for later calls and nested bundles.
            if (id.UpdateVersion < 2)
                if (m_flashRetries <= 3)
                    m_flashRetries = 10;

            /*
             * Enter update mode
             */
            bool sendToController = false;
            // Update mode is needed only when at least one part is neither an MSE file (6) nor a
            // nested bundle (7). A bundle holding only those never enters update mode here and
            // never triggers the reconnect in the finally block.
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].ulshDescr != 6 && parts[i].ulshDescr != 7)
                {
                    sendToController = true;
                    break;
                }
            }

            int mseIndex = -1; //Save index of MSE for later flashing
            try
            {
                if (sendToController && !EnterUpdateMode(ref id))
                {
                    if (!string.IsNullOrEmpty(ErrorMessage))
                        ErrorMessage += ". ";
                    Trace.WriteLine("Couldn't put into update mode");
                    ErrorMessage += "Couldn't put into update mode";
                    return;
                }

                if (id.UpdateVersion >= 2 && sendToController)
                {
                    // For UpdateVersion 2 and above, an opening FlashFWBlock call with null data
                    // and fixed values precedes the parts. It is paired with the closing call
                    // after the loop, which carries the header's type and version.
                    m_bus.FlashFWBlock(false, 0, (byte)2, 0x2468, (ushort)0xFFFF, (ushort)0xFFFF, null, m_flashRetries);
                }
                /*
                 * Now read each part
                 */
                for (int i = 0; i < parts.Length; i++)
                {
                    // Set before the part is handled, so SubProgressCHTType also shows skipped and
                    // nested parts briefly.
                    m_currentUploadCHTType = parts[i].ulCHTtype;

                    //Check if babyboard is concerned
                    if (parts[i].ulBordTyp != 0)
                    {
                        // The board type's position in the device's list becomes the part's
                        // ulsubI, so sub indices follow the slot. Example: babies_info {3, 5, 0,
                        // ...} with board type 5 gives idx 1. A board that is absent, or no list
                        // at all, counts the part's size as uploaded and skips the part.
                        int idx = babies_info == null ? -1 : Array.IndexOf(babies_info, (byte)parts[i].ulBordTyp);
                        if (idx < 0) //Not connected
                        {
                            m_CurrentUploadedBytes += (int)parts[i].ulSize;
                            continue; //Next part
                        }

                        parts[i].ulsubI = (ushort)idx;
                    }
                    /*
                    * MSE file
                    */
                    if (parts[i].ulshDescr == 6)
                    {
                        // The MSE part is only remembered here. It is imported after the loop,
                        // once update mode has been left and the connection restored.
                        mseIndex = i;
                    }
                    /*
                    * Nested bundle
                    */
                    else if (parts[i].ulshDescr == 7)
                    {
                        // The nested bundle is decoded from its own slice and handles update mode
                        // and reconnection itself. Its errors are appended to the same
                        // ErrorMessage, which blocks this call's reset and MSE import later.
                        FlashBundle(buffer, (int)parts[i].DataOffset, (int)parts[i].ulSize);

                        //Nested bundle may have left update mode, enter it again for the remaining parts
                        if (sendToController)
                        {
                            // Rereading the id replaces the local copy, so IsInUpdate reflects the
                            // device after the nested call rather than the flag this call set
                            // earlier.
                            id = m_bus.GetDeviceIdDecoded(m_flashRetries);
                            if (!id.IsInUpdate)
                            {
                                if (!EnterUpdateMode(ref id))
                                    throw new Exception("Couldn't put into update mode");
                                if (id.UpdateVersion >= 2)
                                    m_bus.FlashFWBlock(false, 0, (byte)2, 0x2468, (ushort)0xFFFF, (ushort)0xFFFF, null, m_flashRetries);
                            }
                        }
                    }
                    /*
                    * Code / Daten / Konfiguration
                    */
                    else
                    {
                        // Sub-progress restarts for each part and uses the part's whole ulSize as
                        // its denominator.
                        m_CurrentBlockUploadedBytes = 0;
                        m_MaxBlockUploadBytes = (int)parts[i].ulSize;

                        try
                        {
                            // The device's UpdateVersion serves as flash_version and selects the
                            // call variant in sendOneBlock. A part that fails is recorded and the
                            // loop carries on with the next part.
                            if (!do_UpLoadCodeData(parts[i], buffer, (int)(parts[i].DataOffset), id.UpdateVersion))
                            {
                                Trace.WriteLine("Couldn't do block upload, CHTType: " + parts[i].ulCHTtype.ToString("X4"));
                                ErrorMessage += "Couldn't do block upload, CHTType: " + parts[i].ulCHTtype.ToString("X4");
                            }
                        }
                        catch (ThreadAbortException ex)
                        {
                            // An abort stops the part loop and cancels the MSE import.
                            mseIndex = -1;

                            if (!string.IsNullOrEmpty(ErrorMessage))
                                ErrorMessage += ". ";
                            Trace.WriteLine("Operation aborted");
                            ErrorMessage += "Operation aborted";
                            break;
                        }
                        catch (Exception ex)
                        {
                            // Any other error in one part is recorded, and the remaining parts are
                            // still flashed.
                            if (!string.IsNullOrEmpty(ErrorMessage))
                                ErrorMessage += ". ";
                            Trace.WriteLine("Error during block upload, CHTType: " + parts[i].ulCHTtype.ToString("X4")+". Error: "+ex.Message);
                            ErrorMessage += "Error during block upload, CHTType: " + parts[i].ulCHTtype.ToString("X4")+". Error: "+ex.Message;
                        }
                    }
                }

                if (id.UpdateVersion >= 2 && sendToController)
                {
                    // Closing call for the opening one made before the parts. It is skipped when
                    // an exception escaped the loop, because control then jumps to the handlers
                    // below.
                    m_bus.FlashFWBlock(false, 0, (byte)1, 0x3579, header.bundleType, header.bundleVersion, null, m_flashRetries);
                }

            }
            catch (ThreadAbortException ex)
            {
                // Clearing mseIndex keeps the MSE import at the end from running after an abort or
                // error.
                mseIndex = -1;

                if (!string.IsNullOrEmpty(ErrorMessage))
                    ErrorMessage += ". ";
                Trace.WriteLine("Operation aborted");
                ErrorMessage += "Operation aborted";
            }
            catch (Exception ex)
            {
                mseIndex = -1;

                if (!string.IsNullOrEmpty(ErrorMessage))
                    ErrorMessage += ". ";
                Trace.WriteLine("Error during flash upload: "+ex.Message);
                ErrorMessage += "Error during flash upload: "+ex.Message;
            }
            finally
            {
                //Exit update mode and reset chip
                if (sendToController && string.IsNullOrEmpty(ErrorMessage))
                {
                    ResetUpdateMode(ref id);

                    m_monitor.MonitorConfiguration.ForceCCW = "";
                    m_monitor.DisconnectPhysicalConnection();
                    m_monitor.BeginConnectPhysical();

                    if (!m_monitor.WaitForConnection(15000))
                    {
                        if (!string.IsNullOrEmpty(ErrorMessage))
                            ErrorMessage += ". ";
                        Trace.WriteLine("Couldn't reconnect to monitor");
                        ErrorMessage += "Couldn't reconnect to monitor";
                    }
                }
            }

            //Import MSE file at the end
            //MSE file has to be imported since it shall be used in compare method!
            if (mseIndex >= 0 && string.IsNullOrEmpty(ErrorMessage) && m_flashMse)
            {
                // Runs only with an MSE part found, no error recorded so far and FlashMse switched
                // on; a nested bundle imports its own MSE inside its own call.
                ImportMse(parts[mseIndex], buffer);
            }
        }

        /// <summary>
        /// Check that a range lies within the bundle area
        /// </summary>
        private static bool IsRangeInside(long start, long count, int offset, int length)
        {
            // Empty or negative ranges count as inside. Otherwise both ends must lie within
            // [offset, offset + length), and long arithmetic keeps large sizes from overflowing.
            // With offset 0 and length 1000, start 900 with count 100 fits and count 101 does not.
            return count <= 0 || (start >= offset && start + count <= (long)offset + length);
        }

        /// <summary>
        /// Check that a part and its sections lie within the bundle area
        /// </summary>
        private static bool IsPartInBundle(UploadPart part, int offset, int length)
        {
            long start = (long)part.DataOffset;
            if (!IsRangeInside(start, (long)part.ulSize, offset, length))
                return false;

            if (part.ulshDescr == 7)
                return (long)part.ulSize < length;
            if (part.ulshDescr == 6)
                return true;

            // Section starts are added to DataOffset here just as do_UpLoadCodeData does, so the
            // checked ranges are the ones later sent.
            return IsRangeInside(start + (long)part.ulCoStart, (long)part.ulCoLength, offset, length)
                && IsRangeInside(start + (long)part.ulDaStart, (long)part.ulDaLength, offset, length)
                && IsRangeInside(start + (long)part.ulCfStart, (long)part.ulCfLength, offset, length);
        }

        /// <summary>
        /// Import mse file into chip
        /// </summary>
        /// <param name="mse_part">Part containing the mse file</param>
        /// <param name="buffer">Bundle buffer</param>
        private void ImportMse(UploadPart mse_part, byte[] buffer)
        {
            m_CurrentBlockUploadedBytes = 0;
            // Sub-progress uses the MSE part's size, so the import shows in SubProgress like a
            // flashed part.
            m_MaxBlockUploadBytes = (int)mse_part.ulSize;

            m_currentUploadCHTType = mse_part.ulCHTtype;

            try
            {
                // The part's bytes are read as UTF-8 text, starting at DataOffset for ulSize
                // bytes.
                string mse_content = Encoding.UTF8.GetString(buffer, (int)mse_part.DataOffset, mse_part.ulSize);
                LinkedList<KeyValuePair<string, string>> exceptions = new LinkedList<KeyValuePair<string, string>>();
                bool ret;

                // Uses the monitor's CCW and configured retry count, not m_flashRetries.
                m_bus.Functions.ImportMSE(m_monitor.ModbusCCW, mse_content, m_monitor.MonitorConfiguration.Retries, 
                    ((object sender, ProgressChangedEventArgs args) => {
                        // The import reports percent; this converts it to bytes, so 40 percent of
                        // a 2500-byte part gives 1000.
                        m_CurrentBlockUploadedBytes = args.ProgressPercentage * (int)mse_part.ulSize / 100;
                    }),
                    exceptions, out ret);

                // Every entry the import collects is appended to ErrorMessage, so Succeeded
                // becomes false even when the import itself returned.
                foreach (KeyValuePair<string,string> kvp in exceptions)
                {
                    if (!string.IsNullOrEmpty(ErrorMessage))
                        ErrorMessage += ". ";
                    Trace.WriteLine(kvp.Key + ": " + kvp.Value);
                    ErrorMessage += kvp.Key + ": " + kvp.Value;
                }

                // ret is only logged and adds nothing to ErrorMessage.
                if (!ret)
                {
                    Trace.TraceWarning("Unauthorized MSE loaded");
                }
                else
                {
                    Trace.TraceInformation("Authorized MSE loaded");
                }
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ErrorMessage))
                    ErrorMessage += ". ";
                Trace.WriteLine("Error during mse upload: " + ex.Message);
                ErrorMessage += "Error during mse upload: " + ex.Message;
            }
            finally
            {
                m_MaxBlockUploadBytes = (int)mse_part.ulSize;
                // Runs whether the import succeeded or failed, so overall progress always counts
                // the whole MSE part.
                m_CurrentUploadedBytes += (int)mse_part.ulSize;
            }
        }

        /// <summary>
        /// Background work
        /// </summary>
        protected override void DoWork()
        {
            try
            {
                // Counters and the error text are cleared so that a repeated run starts from zero;
                // the previous total stays until the bundle check passes.
                m_CurrentUploadedBytes = 0;
                m_CurrentBlockUploadedBytes = 0;
                m_MaxBlockUploadBytes = 0;
                m_currentUploadCHTType = 0;
                ErrorMessage = "";

                Trace.TraceInformation("Starting FW flash");

                /*
                 * First decode data
                 */
                if (m_bundleContent == null || m_bundleContent.Length == 0)
                {
                    Trace.WriteLine("No bundle file uploaded (None given)");
                    ErrorMessage = "No bundle file uploaded (None given)";
                    return;
                }

                // m_MaxUploadBytes is not volatile, so a volatile write publishes the total to
                // threads reading Progress.
                Thread.VolatileWrite(ref m_MaxUploadBytes, m_bundleContent.Length);
                FlashBundle(m_bundleContent, 0, m_bundleContent.Length);
                // Forces Progress to 100 at the end, whether parts were skipped or failed.
                m_CurrentUploadedBytes = m_MaxUploadBytes;

                if (string.IsNullOrEmpty(ErrorMessage))
                    Trace.TraceInformation("FW flash complete");
            }
            catch (Exception ex)
            {
                // Catches anything FlashBundle lets escape, such as errors from its reconnection
                // calls, so the worker ends with a message instead of an exception.
                if (!string.IsNullOrEmpty(ErrorMessage))
                    ErrorMessage += ". ";
                Trace.TraceError("Unhandled exception in fw flash: " + ex.Message);
                ErrorMessage += "Unhandled exception in fw flash: " + ex.Message;
            }
        }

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

        private DataValue getSuccess(Dictionary<string, object> user_args)
        {
            // Succeeded is true whenever ErrorMessage is empty, which is also the case after Reset
            // before any run.
            return new DataValue(new Variant(string.IsNullOrEmpty(this.ErrorMessage)));
        }

        /*
         * OPC UA Method (program/fw flash)
         */
        /// <summary>
        /// Method: Load bundle data
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private Variant[] LoadBundleDataMethod(Variant[] args)
        {
            // Exactly two arguments are needed, an offset and a byte array. Failed conversions
            // below are reported with the same BadArgumentsMissing status.
            if (args == null || args.Length != 2)
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);

            int offset;
            byte[] data;

            try
            {
                offset = args[0].ToInt32(null);
                data = (byte[])args[1].ToType(typeof(byte[]), null);
            }
            catch
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }

            // An out-of-order offset throws OpcException from LoadBundleData and so reaches the
            // OPC UA caller.
            LoadBundleData(offset, data);

            return null;
        }

        private DataValue getHeaderType(Dictionary<string, object> user_args)
        {
            // Each header getter triggers the lazy decode and formats the number as four hex
            // digits, so 0x1A reads "001A".
            DecodeHeader();
            return new DataValue(new Variant(m_bundleHeader.bundleType.ToString("X4")));
        }

        private DataValue getHeaderVersion(Dictionary<string, object> user_args)
        {
            DecodeHeader();
            return new DataValue(new Variant(m_bundleHeader.bundleVersion.ToString("X4")));
        }

        private DataValue getHeaderCCW(Dictionary<string, object> user_args)
        {
            DecodeHeader();
            return new DataValue(new Variant(m_bundleHeader.ccw.ToString("X4")));
        }

        private DataValue getHeaderDate(Dictionary<string, object> user_args)
        {
            DecodeHeader();
            return new DataValue(new Variant(m_bundleHeader.date));
        }

        private DataValue getHeaderUser(Dictionary<string, object> user_args)
        {
            DecodeHeader();
            return new DataValue(new Variant(m_bundleHeader.user));
        }

        private DataValue getBundleDescription(Dictionary<string, object> user_args)
        {
            string description = "";

            // Pending chunks are read first. Once Start has consumed them the assembled array is
            // used, which after a Reset may still be an earlier bundle or null.
            if (m_bundleData.Count > 0)
                BundleFileDecode.DecodeBundleDescription(m_bundleData.First.Value, out description);
            else
                BundleFileDecode.DecodeBundleDescription(m_bundleContent, out description);

            return new DataValue(new Variant(description));
        }

        private DataValue getFlashMse(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(m_flashMse));
        }

        private void setFlashMse(Variant val, Dictionary<string, object> user_args)
        {
            // Only a Boolean variant is accepted; anything else is rejected with
            // BadInvalidArgument.
            if (val == null || val.VariantType != BuiltInType.Boolean)
                throw new OpcException("Wrong argument", StatusCodes.BadInvalidArgument);

            m_flashMse = val.ToBoolean(null);
        }

        public override void CreateNodeStructure(IDataStore datastore, Opc.Types.NodeId parentNode)
        {
            NodeId props;
            NodeId program = NodeStructureCreator.CreateObjectNode(datastore, parentNode, "FirmwareFlashProgram",
                            new ObjectNodeExecuteable(this), ObjectTypeIds.BaseObjectType, null);
            
            // Every node created here is added to m_createdNodes, the program object node first.
            m_createdNodes.Add(program);
            base.CreateNodeStructure(datastore, program);

            /*
             * Custom variables
             */
            props = datastore.MasterDataStore.TranslatePath(program, "FinalResultData");

            m_createdNodes.Add(
                NodeStructureCreator.CreateVariableNode(datastore, program, "Progress",
                                                        DataTypeIds.Float, new VariableNodeExecuteable(getProgress, null), null,
                                                        true, VariableTypeIds.PropertyType, -1, null)
            );

            m_createdNodes.Add(
                NodeStructureCreator.CreateVariableNode(datastore, program, "SubProgress",
                                                        DataTypeIds.Float, new VariableNodeExecuteable(getSubProgress, null), null,
                                                        true, VariableTypeIds.PropertyType, -1, null)
            );

            m_createdNodes.Add(
                NodeStructureCreator.CreateVariableNode(datastore, program, "SubProgressCHTType",
                                                        DataTypeIds.UInt16, new VariableNodeExecuteable(getSubProgressCHTType, null), null,
                                                        true, VariableTypeIds.PropertyType, -1, null)
            );

            m_createdNodes.Add(
                NodeStructureCreator.CreateVariableNode(datastore, props, "ErrorMessage",
                                                        DataTypeIds.String, new VariableNodeExecuteable(getErrorMessage, null), null,
                                                        true, VariableTypeIds.PropertyType, -1, null)
            );

            m_createdNodes.Add(
                NodeStructureCreator.CreateVariableNode(datastore, props, "Succeeded",
                                                        DataTypeIds.Boolean, new VariableNodeExecuteable(getSuccess, null), null,
                                                        true, VariableTypeIds.PropertyType, -1, null)
            );

            // The only writable variable here; its set handler feeds the m_flashMse flag that
            // FlashBundle checks before importing an MSE file.
            m_createdNodes.Add(
                NodeStructureCreator.CreateVariableNode(datastore, program, "FlashMse",
                                                        DataTypeIds.Boolean, new VariableNodeExecuteable(getFlashMse, new SetHandler(setFlashMse)), null,
                                                        true, VariableTypeIds.PropertyType, -1, null)
            );

            // The BundleHeader structure node has no read handler of its own; its children below
            // decode the header lazily when read.
            NodeId header = NodeStructureCreator.CreateVariableNode(datastore, program, "BundleHeader",
                                                        DataTypeIds.Structure, null,
                                                        true, VariableTypeIds.BaseDataVariableType, -1, null);
            m_createdNodes.Add(header);

            m_createdNodes.Add(
                NodeStructureCreator.CreateVariableNode(datastore, header, "Type",
                                                        DataTypeIds.String, new VariableNodeExecuteable(getHeaderType, null), null,
                                                        true, VariableTypeIds.PropertyType, -1, null)
            );

            m_createdNodes.Add(
                NodeStructureCreator.CreateVariableNode(datastore, header, "Version",
                                                        DataTypeIds.String, new VariableNodeExecuteable(getHeaderVersion, null), null,
                                                        true, VariableTypeIds.PropertyType, -1, null)
            );

            m_createdNodes.Add(
                NodeStructureCreator.CreateVariableNode(datastore, header, "CCW",
                                                        DataTypeIds.String, new VariableNodeExecuteable(getHeaderCCW, null), null,
                                                        true, VariableTypeIds.PropertyType, -1, null)
            );

            m_createdNodes.Add(
                NodeStructureCreator.CreateVariableNode(datastore, header, "Date",
                                                        DataTypeIds.DateTime, new VariableNodeExecuteable(getHeaderDate, null), null,
                                                        true, VariableTypeIds.PropertyType, -1, null)
            );

            m_createdNodes.Add(
                NodeStructureCreator.CreateVariableNode(datastore, header, "User",
                                                        DataTypeIds.String, new VariableNodeExecuteable(getHeaderUser, null), null,
                                                        true, VariableTypeIds.PropertyType, -1, null)
            );

            m_createdNodes.Add(
                NodeStructureCreator.CreateVariableNode(datastore, header, "Description",
                                                        DataTypeIds.String, new VariableNodeExecuteable(getBundleDescription, null), null,
                                                        true, VariableTypeIds.PropertyType, -1, null)
            );
            
            // Exposes LoadBundleDataMethod with an Int32 offset and a byte array argument, the
            // array flag being set on the Byte type.
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(datastore, program, "LoadBundleData", 
                                    new Argument[] {
                                        new Argument("byteOffset", DataTypeIds.Int32),
                                        new Argument("data", DataTypeIds.Byte, true)
                                    },
                                    null, new MethodNodeExecuteable(LoadBundleDataMethod), null));
        }

        public override void DeleteNodeStructurer(IDataStore datastore)
        {
            // Only delegates to the base class.
            base.DeleteNodeStructurer(datastore);            
        }
    }
}
