/*
 * Moves device settings between a connected device and MSE XML text, and reads its status and
 * firmware blocks. Each exchange looks up a request and response message by name in the loaded
 * definition set and sends them through the transport. Reads fetch one or more consecutive flash
 * sectors, join their payloads and decode them with the sector layout. Import parses an MSE
 * document and merges its values into each sector. It then re-encodes the sector with its type id
 * and checksum and writes it between a flash unlock and lock. Export reads every non-empty sector
 * and serializes its values. All members are static and share no state, so each call carries its
 * own transport, definitions, address, timeout and retry count.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Xml;
using System.ComponentModel;
using System.Globalization;

using Opc.Types;
using System.Threading;
using DRAVAVAN.ServerSettings;
using DRAVAVAN.Protocol;
using Argument = DRAVAVAN.Protocol.Argument;


namespace Opc.Driver.FenlaRo
{
    public class Protocol1x7xFunctions
    {
        /// <summary>
        /// Recursively copies the text values of an MSE node into the matching entries of
        /// value_container, and returns false if any leaf field has no entry there. A node that is
        /// not an Argument, such as a whole sector, gets a null lookup and is handled only through
        /// its children. Parse failures are thrown rather than returned.
        /// </summary>
        private static bool InsertMseValues(ArgumentContainer mse_container, ref ArgumentValueContainer value_container)
        {
            Argument arg = mse_container as Argument;
            bool result = true;
            ArgumentValue a = arg != null ? value_container[arg] : null;
            // A node is walked as a group when it has children or when it is a non-string array
            // leaf. A string with an array length is stored as one value and is parsed whole in
            // the leaf branch below.
            if (mse_container.Arguments.Count > 0 ||
                (a != null && a.Parent.ArrayLength > 0 && a.Parent.GetPrimitiveType() != typeof(string)))
            {
                //Is array
                if (a != null && a.Parent.ArrayLength > 0)
                {
                    // The array starts from an empty, fully sized primitive array. Elements are
                    // read from child nodes named after the field plus the index, such as "gain0",
                    // "gain1" for a field "gain".
                    Array arr = a.Parent.GetEmptyPrimitiveArray();
                    for (int i = 0; i < arr.Length; i++)
                    {
                        if (arg.Arguments.ContainsKey(arg.Name + i.ToString()))
                        {
                            string sub_val = arg.Arguments[arg.Name + i.ToString()].Value;
                            Object o = a.Parent.Parse(sub_val);
                            arr.SetValue(o, i);
                        }
                        else
                        {
                            // If a child is missing, the loop stops and later elements keep their
                            // empty-array defaults. The array is still stored and the result stays
                            // true, so a short array only produces this warning.
                            Trace.TraceWarning("Mse array not correct length. Field: " + mse_container.Name + ", Length is " + i +
                                ", should be " + arr.Length);
                            break;
                        }
                    }
                    a.Value = arr;
                }
                else
                foreach (Argument sub in mse_container)
                    result &= InsertMseValues(sub, ref value_container);
            }
            else if (arg != null)
            {
                // A leaf whose field is absent from the container is skipped and marks the result
                // false; ImportMSE reports this as "Fields ignored".
                if (a == null)
                {
                    Trace.TraceWarning("Couldn't find mse field: " + mse_container.Name);
                    result = false;
                }
                else
                {
                    string sub_val = arg.Value;
                    try
                    {
                        a.Value = a.Parent.Parse(sub_val);
                    }
                    catch (Exception ex)
                    {
                        // Wrapping the parse error lets ImportMSE record it as that sector's error
                        // status.
                        throw new OpcException("Couldn't parse value: " + sub_val, StatusCodes.BadInternalError, ex);
                    }
                }
            }
            else
                throw new Exception("Entry is invalid");
            return result;
        }

        /// <summary>
        /// sector_span decides how many flash sectors should be read
        /// </summary>
        /// <returns></returns>
        public static bool LoadFlashSectorFromDevice(Protocol1x7xTransportProtocol transport, Protocol1x7xXmlDefinitions ccw,
            short monitor_address, int timeout, int retries, FlashSector sector, int sector_span,
            out ArgumentValueContainer response_values)
        {
            // On any later failure response_values may still hold the last decoded response
            // message, so callers must go by the return value.
            response_values = null;
            if (ccw == null)
                return false;

            TransmissionMessage req_message = ccw.Messages["host_flash_read"];
            TransmissionMessage resp_message = ccw.Messages["device_flash_read"];

            byte[][] flash_response = new byte[sector_span][];
            DateTime[] t = new DateTime[sector_span];

            Trace.WriteLine("Flash read: " + sector.Sector_no);
            for (int i = 0; i < sector_span; i++)
            {
                // Device sectors are consecutive, starting at the definition's sector number; the
                // number is byte-swapped before it becomes the request payload.
                int sector_no = sector.Sector_no + i;
                Protocol1x7x.Swap32(ref sector_no);
                if (!transport.EncodeAndSendRequest(monitor_address, (ushort)req_message.Value,
                    BitConverter.GetBytes(sector_no), (ushort)resp_message.Value, out flash_response[i], timeout, retries, out t[i]))
                    return false;

                Protocol1x7xXmlDefinitions.DecodeData(resp_message, flash_response[i], 0, t[i], out response_values, true, true);

                // The reply must echo the requested sector number. A mismatch or a reply missing
                // either field fails the whole read.
                if (response_values.ArgumentValues.ContainsKey("data") && response_values.ArgumentValues.ContainsKey("sector_no")) {
                    if ((int)response_values["sector_no"].Value != sector.Sector_no + i)
                        return false;

                    // The raw reply is replaced by its decoded data field, so the slots hold only
                    // sector payloads for joining.
                    flash_response[i] = (byte[])response_values.ArgumentValues["data"].Value;
                }
                else
                    return false;
            }

            byte[] data;
            DateTime resp_time;
            if (sector_span == 1) {
                data = flash_response[0];
                resp_time = t[0];
            }
            else {
                // Payloads are joined in sector order. For example, replies of 256, 256 and 256
                // bytes give a 768-byte buffer with the third at offset 512.
                int l = 0;
                for (int i = 0; i < sector_span; i++)
                    l += flash_response[i].Length;

                byte[] array = new byte[l];
                int ofs = 0;
                for (int i = 0; i < sector_span; i++) {
                    Array.Copy(flash_response[i], 0, array, ofs, flash_response[i].Length);
                    ofs += flash_response[i].Length;
                }

                data = array;
                // The joined data takes the timestamp of the first reply.
                resp_time = t[0];
            }

            
            // The joined buffer is decoded with the sector's own layout, replacing the
            // message-level values from the loop.
            Protocol1x7xXmlDefinitions.DecodeData(sector, data, 0, resp_time, 
                out response_values, true, true);

            return true;
        }

        /// <summary>
        /// Loads flash sector information with given name from the currently connected device 
        /// and stores in value_container.
        /// sets err to BadCommunicationError if the sector couldn't be read
        /// </summary>
        public static bool LoadFlashSectorFromDevice(Protocol1x7xTransportProtocol transport, Protocol1x7xXmlDefinitions ccw,
            short monitor_address, int timeout, int retries, FlashSector sector,
            out ArgumentValueContainer flash_sector_values, out StatusCodes err)
        {
            err = 0;
            flash_sector_values = null;
            if (ccw == null)
            {
                err = StatusCodes.BadNotConnected;
                return false;
            }
            // The span is the sector's encoded size divided by the device sector size, rounded up.
            // For example, 600 bytes over 256-byte sectors gives ceil(2.34) = 3 reads.
            int span = (int)Math.Ceiling((double)sector.GetArgumentsSize() / ccw.FlashSectorSize );
            if (LoadFlashSectorFromDevice(transport, ccw,
                    monitor_address, timeout, retries, sector, span,
                    out flash_sector_values))
            {
                return true;
            }
            else
            {
                // Every failure of the inner read, including a sector-number mismatch, is reported
                // as a communication error.
                err = StatusCodes.BadCommunicationError;
                return false;
            }
        }

        /// <summary>
        /// Writes flash_data to the device sectors covered by the definition's sector span, one
        /// request per device sector. Returns false on a send failure or on a non-zero acknowledge.
        /// Flash is expected to be unlocked already; ImportMSE does this through DoFlashUnlock.
        /// </summary>
        public static bool FlashWrite(Protocol1x7xTransportProtocol transport, Protocol1x7xXmlDefinitions ccw,
            short monitor_address, int timeout, int retries, FlashSector sector, byte[] flash_data)
        {
            if (ccw == null || transport == null)
                return false;

            Trace.WriteLine("Flash write: " + sector.Sector_no);
            TransmissionMessage req_message = ccw.Messages["host_flash_write"];
            TransmissionMessage resp_message = ccw.Messages["device_acknowledge"];

            // The request buffer is sized from the message layout and reused for every sector, and
            // its value container is updated in place each pass.
            byte[] req_data = new byte[req_message.GetArgumentsSize()];
            ArgumentValueContainer container = req_message.GetValueContainer();

            for (int i = 0; i < sector.Sector_span; i++)
            {
                container["sector_no"].Value = sector.Sector_no + i;

                // The payload of each request is the request size less four bytes. Data that fits
                // in that room is assigned whole on each pass.
                if (flash_data.Length <= req_data.Length - 4)
                    container["data"].Value = flash_data;
                else
                {
                    // Larger data is cut into payload-sized chunks by sector index. With a
                    // 256-byte room and 600 bytes of data, pass 0 takes 0-255, pass 1 takes
                    // 256-511, and pass 2 takes 88 bytes with the rest zero. A fourth pass would
                    // start at 768, past the end, and stop the loop.
                    byte[] dta = new byte[req_data.Length - 4];
                    if (dta.Length * i >= flash_data.Length)
                        break;
                    Array.Copy(flash_data, dta.Length * i, dta, 0, Math.Min(dta.Length, flash_data.Length - dta.Length * i));
                    container["data"].Value = dta;
                }

                Protocol1x7xXmlDefinitions.EncodeData(container, ref req_data, 0, true);

                byte[] output;
                DateTime t;
                // Only a 4-byte reply is checked: a non-zero value fails the write. A null reply
                // or one of another length counts as success.
                if (!transport.EncodeAndSendRequest(monitor_address, (ushort)req_message.Value, req_data, (ushort)resp_message.Value,
                    out output, timeout, retries, out t))
                    return false;
                else if (output != null && output.Length == 4)
                    if (BitConverter.ToInt32(output, 0) != 0) {
                        return false;
                    }
            }

            return true;
        }

        /// <summary>
        /// Sends the unlock request with no payload. Success means only that the acknowledge
        /// message arrived; its contents are not examined.
        /// </summary>
        public static bool DoFlashUnlock(Protocol1x7xTransportProtocol transport, Protocol1x7xXmlDefinitions ccw,
            short monitor_address, int timeout, int retries)
        {
            if (ccw == null || transport == null)
                return false;

            TransmissionMessage req_message = ccw.Messages["host_flash_unlock"];
            TransmissionMessage resp_message = ccw.Messages["device_acknowledge"];

            byte[] output;
            DateTime t;
            bool b = transport.EncodeAndSendRequest(monitor_address, (ushort)req_message.Value, null, (ushort)resp_message.Value,
                out output, timeout, retries, out t);

            if( !b )
            Trace.TraceWarning("Couldn't unlock flash");

            return b;
        }

        /// <summary>
        /// The counterpart of DoFlashUnlock; ImportMSE calls it from a finally block so the lock is
        /// attempted after any import outcome.
        /// </summary>
        public static bool DoFlashLock(Protocol1x7xTransportProtocol transport, Protocol1x7xXmlDefinitions ccw,
            short monitor_address, int timeout, int retries)
        {
            if (ccw == null || transport == null)
                return false;

            TransmissionMessage req_message = ccw.Messages["host_flash_lock"];
            TransmissionMessage resp_message = ccw.Messages["device_acknowledge"];

            byte[] output;
            DateTime t;
            bool b = transport.EncodeAndSendRequest(monitor_address, (ushort)req_message.Value, null, (ushort)resp_message.Value,
                out output, timeout, retries, out t);

            if (!b)
                Trace.TraceWarning("Couldn't lock flash");

            return b;
        }


        /// <summary>
        /// Returns the raw status block as a byte string value and, when asked, its decoded fields.
        /// Any failed exchange is reported as BadTimeout, whatever the cause.
        /// </summary>
        public static DataValue get_StatusFromMonitor(Protocol1x7xTransportProtocol transport, Protocol1x7xXmlDefinitions ccw,
            short monitor_address, int timeout, int retries, bool decode_values, out ArgumentValueContainer response_values, bool raise_overflow_exception = true)
        {
            DataValue retVal = null;
            response_values = null;

            TransmissionMessage req_message = ccw.Messages["host_status"];
            TransmissionMessage resp_message = ccw.Messages["device_status"];

            Trace.WriteLine("Monitor status");
            byte[] response;
            DateTime t;
            if (transport.EncodeAndSendRequest(monitor_address, (ushort)req_message.Value, null, (ushort)resp_message.Value, out response, timeout, retries, out t))
            {
                // The byte-string swap runs in place before wrapping, so the returned bytes and
                // the decoded values both come from the swapped buffer.
                Protocol1x7xXmlDefinitions.SwapByteString(resp_message, ref response, 0);
                retVal = new DataValue(new Variant((ByteString)response));

                if (decode_values && response != null && response.Length > 0) {
                    Protocol1x7xXmlDefinitions.DecodeData(resp_message, response, 0, t, out response_values, false, raise_overflow_exception);
                }
            }
            else
                retVal = new DataValue(StatusCodes.BadTimeout);

            return retVal;
        }

        /// <summary>
        /// Same flow as get_StatusFromMonitor, using the firmware-info message pair.
        /// </summary>
        public static DataValue get_FirmwareFromMonitor(Protocol1x7xTransportProtocol transport, Protocol1x7xXmlDefinitions ccw,
            short monitor_address, int timeout, int retries, bool decode_values, out ArgumentValueContainer response_values, bool raise_overflow_exception = true)
        {
            DataValue retVal = null;
            response_values = null;

            TransmissionMessage req_message = ccw.Messages["host_firmware_info"];
            TransmissionMessage resp_message = ccw.Messages["device_firmware_info"];

            Trace.WriteLine("Monitor firmware");
            byte[] response;
            DateTime t;
            if (transport.EncodeAndSendRequest(monitor_address, (ushort)req_message.Value, null, (ushort)resp_message.Value, out response, timeout, retries, out t))
            {
                Protocol1x7xXmlDefinitions.SwapByteString(resp_message, ref response, 0);
                retVal = new DataValue(new Variant((ByteString)response));

                if (decode_values && response != null && response.Length > 0)
                {
                    Protocol1x7xXmlDefinitions.DecodeData(resp_message, response, 0, t, out response_values, false, raise_overflow_exception);
                }
            }
            else
                retVal = new DataValue(StatusCodes.BadTimeout);

            return retVal;
        }

        /// <summary>
        /// Writes the sectors described in MSE XML to the device and adds one name/status pair per
        /// MSE sector to statuslist. An error in one sector is recorded and the rest continue. Only
        /// a missing connection, unparsable content or a failed unlock throws.
        /// </summary>
        public static void ImportMSE(Protocol1x7xTransportProtocol transport, Protocol1x7xXmlDefinitions ccw,
        short monitor_address, int timeout, int retries, string mse_content, bool include_factory, ICollection<KeyValuePair<string, string>> statuslist,
        ProgressChangedEventHandler progress_change)
        {
            if (ccw == null || transport == null)
                throw new OpcException("Not connected", StatusCodes.BadNotConnected);

            Trace.TraceInformation("Importing MSE");

            Protocol1x7xXmlDefinitions mse_ccw = new Protocol1x7xXmlDefinitions();
            try
            {
                // Characters before the first '<' are dropped so the XML loader starts at markup.
                // Content with no '<' runs off the end; that exception is caught below and
                // reported as an invalid argument.
                while (mse_content[0] != '<')
                    mse_content = mse_content.Remove(0, 1);

                mse_ccw.Load(mse_content);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Couldn't parse mse content: " + ex.Message);
                throw new OpcException("Couldn't parse mse content", StatusCodes.BadInvalidArgument, ex);
            }

            // Unlocking happens before the try block, so a failed unlock throws without the
            // finally-block lock.
            if (!DoFlashUnlock(transport, ccw, monitor_address, timeout, retries))
                throw new OpcException("Couldn't unlock flash", StatusCodes.BadDeviceFailure);

            try
            {
                int count = mse_ccw.FlashSectors.Count;
                int counter = 0;
                if (progress_change != null)
                    progress_change(transport, new ProgressChangedEventArgs(0, null));

                foreach (FlashSector mse_sector in mse_ccw.FlashSectors.Values)
                {
                    // Sectors with no arguments count as done and nothing is written for them.
                    if (mse_sector.Arguments.Count <= 0)
                    {
                        statuslist.Add(new KeyValuePair<string, string>("mse." + mse_sector.Name, "ok"));
                    }
                    else if (!include_factory && string.Equals(mse_sector.Name, "factory_sector", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Trace.WriteLine("Skipping factory sector");
                        statuslist.Add(new KeyValuePair<string, string>("mse." + mse_sector.Name, "Info: Ignored"));
                    }
                    else
                    try
                    {
                        // An MSE sector name unknown to the connected device's definitions throws
                        // here and is recorded as that sector's error.
                        FlashSector flash_sector = ccw.FlashSectors[mse_sector.Name];
                        bool mse_incomplete = true;
                        // When the device layout counts more sub-arguments than the MSE sector,
                        // current device values are read first so fields absent from the MSE keep
                        // their device values. For example, 10 against 7 reads the device.
                        // Otherwise a fresh container for the sector is used and the MSE supplies
                        // every field.
                        if( flash_sector.CountAllSubArguments() > mse_sector.CountAllSubArguments())
                            mse_incomplete = false;

                        ArgumentValueContainer mse_response;
                        if (!mse_incomplete)
                        {
                            StatusCodes err;
                            if( !LoadFlashSectorFromDevice(transport, ccw, monitor_address, timeout, retries, flash_sector,
                                out mse_response, out err) ) {
                                Trace.TraceWarning("Couldn't read flash in mse import");
                                throw new OpcException("Couldn't read flash", StatusCodes.BadCommunicationError);
                            }
                        } else {
                            mse_response = flash_sector.GetValueContainer();
                        }
                        
                        bool ok = InsertMseValues(mse_sector, ref mse_response);
                        
                        // The buffer is sized from the device layout. After encoding, offset 0
                        // gets the sector type id and offset 2 gets a checksum over bytes 4 to the
                        // end. The checksum must follow EncodeData because it covers the encoded
                        // values.
                        byte[] data = new byte[flash_sector.GetArgumentsSize()];
                        Protocol1x7xXmlDefinitions.EncodeData(mse_response, ref data, 0, true);
                        Protocol1x7x.EncodeValue(ref data, 0, (ushort)flash_sector.TypeId);
                        ushort cs_calc = Protocol1x7x.CalculateChecksum(0, data, 4, data.Length - 4);
                        Protocol1x7x.EncodeValue(ref data, 2, cs_calc);

                        // This generic exception is caught below and recorded with its message.
                        if (!FlashWrite(transport, ccw, monitor_address, timeout, retries, flash_sector, data))
                            throw new Exception("Couldn't flash");

                        if (ok)
                            statuslist.Add(new KeyValuePair<string, string>("mse." + mse_sector.Name, "ok"));
                        else
                            statuslist.Add(new KeyValuePair<string, string>("mse." + mse_sector.Name, "Warning: Fields ignored"));

                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("mse." + mse_sector.Name + " Error: " + ex.Message);
                        statuslist.Add(new KeyValuePair<string, string>("mse." + mse_sector.Name, "Error: " + ex.Message ));
                    }

                    // Progress is truncated to a whole percent. For example, 3 of 8 sectors gives
                    // 37.
                    counter++;
                    if (progress_change != null)
                        progress_change(transport, new ProgressChangedEventArgs((int)((float)counter / (float)count * 100), null));
                }
            }
            finally
            {
                // The lock is attempted after the import loop, even if a statuslist or callback
                // call throws. Its result is ignored, so the final progress report still follows.
                DoFlashLock(transport, ccw, monitor_address, timeout, retries);
            }

            if (progress_change != null)
                progress_change(transport, new ProgressChangedEventArgs(100, null));

        }

        /// <summary>
        /// Opens the root "file" element, its "data" child and a "Flash" element, and leaves all
        /// three open for sectors to be added. FinishMseXml closes them. The UTF-8 encoding writes
        /// no byte-order mark.
        /// </summary>
        private static XmlWriter CreateMseXml(Stream stream, string version, string dravavan_type, string ccw)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            XmlWriter w = XmlWriter.Create(stream, settings);

            w.WriteStartElement("file");
            w.WriteAttributeString("version", version);
            // The creator attribute combines this assembly's name and version.
            w.WriteAttributeString("creator", typeof(Protocol1x7xFunctions).Assembly.GetName().Name + " v." +
                typeof(Protocol1x7xFunctions).Assembly.GetName().Version.ToString());
            w.WriteAttributeString("content", dravavan_type);

            w.WriteStartElement("data");
            w.WriteAttributeString("category", "devicesettings");
            // The type attribute drops the device type's prefix and keeps its number, which
            // readers parse as hex: "DRAVAVAN0401" gives "0401", and "VC-0901" drops "VC-".
            w.WriteAttributeString("type", dravavan_type.ToString().Substring(dravavan_type.StartsWith("DRAVAVAN") ? "DRAVAVAN".Length : 3));
            w.WriteAttributeString("ccw", ccw);

            w.WriteStartElement("Flash");
            return w;
        }

        /// <summary>
        /// Doubles use the round-trip "G17" format with the invariant culture. Floats are widened
        /// first, so 0.1f is written as its exact double value "0.10000000149011612".
        /// </summary>
        private static string ConvertToXmlValue(object val)
        {
            switch (val)
            {
                case double d: return d.ToString("G17", CultureInfo.InvariantCulture);
                case float f: return ((double)f).ToString("G17", CultureInfo.InvariantCulture);
            }

            try
            {
                // Text with characters XML cannot hold is written as an empty value with a warning
                // instead of failing the export.
                return XmlConvert.VerifyXmlChars(val.ToString());
            }
            catch (XmlException)
            {
                Trace.TraceWarning("Invalid xml text");
                return "";
            }
        }

        /// <summary>
        /// Writes one Argument element per value, nesting elements for composite values by
        /// recursion. Each element of a primitive array becomes an unnamed child Argument carrying
        /// only a value, in index order.
        /// </summary>
        private static void InsertArgumentsMseXml(XmlWriter w, ArgumentValueContainer input_values)
        {
            foreach (ArgumentValue arg in input_values)
            {
                w.WriteStartElement("Argument");
                w.WriteAttributeString("name", arg.Parent.Name);
                if (arg.Parent.GetPrimitiveType() == null)
                {
                    // Composite values are recursed only as single structures; arrays of them
                    // throw, and ExportMSE drops that sector.
                    if (arg.Parent.ArrayLength > 1)
                        throw new NotImplementedException("Not yet supporting arrays");
                    InsertArgumentsMseXml(w, (ArgumentValueContainer)arg.Value);
                }
                else {
                    Object o = arg.Value;
                    if (o.GetType().IsArray) {
                        Array arr = (Array)o;
                        for (int i = 0; i < arr.Length; i++) {
                            w.WriteStartElement("Argument");
                            Object o2 = arr.GetValue(i);
                            w.WriteAttributeString("value", ConvertToXmlValue(o2));
                            w.WriteEndElement();
                        }
                    }
                    else
                        w.WriteAttributeString("value", ConvertToXmlValue(o));
                }
                w.WriteEndElement();
            }
        }

        /// <summary>
        /// Wraps one sector's values in Sector and Data elements. A sector whose name ends with its
        /// own index is written as the base name plus an index attribute: "channel2" with index 2
        /// becomes name "channel", index "2".
        /// </summary>
        private static void InsertSectorMseXml(XmlWriter w, FlashSector ccw_sector, ArgumentValueContainer input_values)
        {
            w.WriteStartElement("Sector");
            string sector_name = ccw_sector.Name;
            bool special_sector = false;
            if (sector_name.EndsWith(ccw_sector.Index.ToString()))
            {
                string ind = ccw_sector.Index.ToString();
                sector_name = sector_name.Substring(0, sector_name.Length - ind.Length);
                special_sector = true;
            }
            w.WriteAttributeString("name", sector_name);
            if (special_sector)
                w.WriteAttributeString("index", ccw_sector.Index.ToString());

            w.WriteStartElement("Data");
            InsertArgumentsMseXml(w, input_values);
            w.WriteEndElement();
            w.WriteEndElement();
        }

        /// <summary>
        /// Closes the Flash, data and file elements opened by CreateMseXml, then closes the writer
        /// so everything is flushed into the stream before it is read.
        /// </summary>
        private static void FinishMseXml(XmlWriter w)
        {
            try
            {
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
                w.Close();
            }
            catch (Exception)
            {
                Trace.TraceError("Error in FenlaRo export mse");
                throw;
            }
        }

        /// <summary>
        /// Reads every non-empty flash sector from the device and returns the whole settings set as
        /// MSE XML text. Sectors that fail to read or serialize are left out with a trace line, and
        /// the document is still completed.
        /// </summary>
        public static void ExportMSE(Protocol1x7xTransportProtocol transport, Protocol1x7xXmlDefinitions ccw,
        short monitor_address, int timeout, int retries, out string mse_content, 
        ProgressChangedEventHandler progress_change)
        {
            mse_content = null;
            if( ccw == null || transport == null )
                throw new OpcException( "Not connected", StatusCodes.BadNotConnected );

            Trace.TraceInformation("Exporting MSE");

            int count = ccw.FlashSectors.Count;
            int counter = 0;
            if(progress_change != null)
                progress_change(transport, new ProgressChangedEventArgs(0, null));

            string dravavan_type;
            try
            {
                // The definition's CCW string is parsed as hexadecimal, so "0401" becomes 1025,
                // and is passed to the transport to fetch the device type. Any failure here is
                // reported as a communication error.
                int ccw_id = Convert.ToInt32(ccw.CCW, 16);
                dravavan_type = transport.FetchType(ccw_id, monitor_address, timeout, retries);
            }
            catch (Exception)
            {
                Trace.TraceWarning("Couldn't read monitor type in mse export");
                throw new OpcException("Couldn't read flash", StatusCodes.BadCommunicationError);
            }

            MemoryStream mse_stream = new MemoryStream();
            XmlWriter mse_w = CreateMseXml(mse_stream, ccw.Version, dravavan_type, ccw.CCW);

            foreach (FlashSector sector in ccw.FlashSectors.Values)
            {
                // Skipped sectors do not advance the counter. With 10 sectors of which 2 are
                // empty, progress reaches 80 before the final 100.
                if (sector.Arguments.Count <= 0)
                    continue;
                try
                {
                    ArgumentValueContainer flash_values;
                    StatusCodes err;
                    if( !LoadFlashSectorFromDevice(transport, ccw,
                        monitor_address, timeout, retries, sector,
                        out flash_values, out err) ) {
                        Trace.TraceWarning("Couldn't read flash in mse export");
                        throw new OpcException("Couldn't read flash", StatusCodes.BadCommunicationError);
                    }

                    // Each sector is first written to its own fragment and then copied into the
                    // main document. A sector that fails partway leaves no half-written element
                    // behind.
                    XmlWriterSettings sector_settings = new XmlWriterSettings();
                    sector_settings.ConformanceLevel = ConformanceLevel.Fragment;
                    StringBuilder sector_xml = new StringBuilder();
                    using (XmlWriter sector_w = XmlWriter.Create(sector_xml, sector_settings))
                        InsertSectorMseXml(sector_w, sector, flash_values);
                    using (XmlReader sector_r = XmlReader.Create(new StringReader(sector_xml.ToString())))
                        mse_w.WriteNode(sector_r, true);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("mse." + sector.Name + " Error: " + ex.Message);
                }

                counter++;
                if (progress_change != null)
                    progress_change(transport, new ProgressChangedEventArgs((int)((float)counter / (float)count * 100), null));
            }

            FinishMseXml( mse_w );
            // The stream holds UTF-8 without a byte-order mark, so decoding yields the XML text
            // with no leading marker.
            mse_content = Encoding.UTF8.GetString(mse_stream.ToArray());

            if(progress_change != null)
                progress_change(transport, new ProgressChangedEventArgs(100, null));
        }
    }
}
