/*
 * Implements the framed TCP layer of an Opc session. It runs a Hello/Acknowledge handshake:
 * ConnectToServer does the client side, and CreateListener with ConnectToClient does the server
 * side. After that, frames are sent through the TransmitMessage overloads and read with
 * ReceiveMessage or ReceiveFullMessage. Every frame starts with an 8-byte header, a 4-byte type
 * word followed by a 4-byte total length, and ReceiveCompleteChunk uses that length to know how
 * much to pull off the socket. The OpcSession carries the shared state: the connection, ChannelId,
 * TokenId, negotiated buffer sizes and the SequenceNumber counter that every encoded message
 * increments. All socket work goes through TcpTransport.
 */
using System;
using System.IO;
using Opc.Transport;   
using Opc;
using Opc.Serializing;
using Opc.Types;


namespace Opc
{

public class OpcBaseProtocol
{
    #region Base protocol handling functions
    /// <summary>
    /// Passed to TcpTransport.Read, which assigns it to Socket.ReceiveTimeout, so it is in
    /// milliseconds. It bounds the handshake reply and, once a chunk header has arrived, the rest
    /// of that chunk, whatever timeout the caller gave.
    /// </summary>
    const ushort INTERNAL_READ_TIMEOUT = 3000;

    /// <summary>
    /// Client half of the handshake. It connects to the host of TargetUrl on newSession.Port,
    /// writes a Hello built in buffer, then waits up to INTERNAL_READ_TIMEOUT for an Acknowledge
    /// whose buffer sizes it stores in the session. buffer must hold both the Hello, including the
    /// encoded URL, and the whole reply. Any failure after the connection exists closes it and
    /// returns false.
    /// </summary>
    public static bool ConnectToServer(ref OpcSession newSession,byte[] buffer)
    {
        // DnsSafeHost gives only the host part of the URL; the port always comes from the session,
        // never from the URL.
        TcpConnection connection = TcpTransport.ConnectToServer(new  Uri(newSession.TargetUrl).DnsSafeHost,newSession.Port);
        if (connection == null)
            return false;
        
        newSession.m_Connection = connection;
                
        // send open message
        int offset = 0;
        // Leaves offset just past the Hello, so offset is also the number of bytes to write.
        ConstructHelloMessage(ref buffer,ref offset,newSession);
        if (!TcpTransport.Write(newSession.m_Connection,buffer,0,offset))
        {
            Disconnect(newSession);
            return false;
        }

        // wait for reply
        offset = 0;
        int length;
        // The reply is written from index 0 of buffer, overwriting the Hello, and is decoded from
        // offset 0.
        if (!ReceiveCompleteChunk(newSession,ref buffer,offset,out length,INTERNAL_READ_TIMEOUT))
        {
            Disconnect(newSession);
            return false;
        }

        if (!DeconstructAcknowledgeMessage(buffer,ref offset,ref newSession))
        {
            Disconnect(newSession);
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Binds a listening socket on all IPv4 interfaces at port. Returns null when bind or listen
    /// fails, so callers must check before handing the listener to ConnectToClient.
    /// </summary>
    public static OpcListener CreateListener(int port)
    {
        OpcListener listener = new OpcListener();
        listener.Port = port;
        
        listener.m_Connection = TcpTransport.CreateListenConnection(port);

        if (listener.m_Connection != null)
            return listener;

        return null;
    }

    /// <summary>
    /// Closes only the listening socket; sessions already accepted from it keep their own
    /// connections.
    /// </summary>
    public static void DestroyListener(OpcListener listener)
    {
        if (listener == null || listener.m_Connection == null)
            return;
        
        TcpTransport.CloseConnection(listener.m_Connection);
    }
    

    /// <summary>
    /// Server half of the handshake. It blocks in accept, expects a Hello within
    /// INTERNAL_READ_TIMEOUT and answers with an Acknowledge. A client that sends nothing, sends
    /// something other than an exact Hello, or cannot be written to is closed, and the loop accepts
    /// the next client. The method therefore returns true only with a negotiated session, and false
    /// only when accept itself fails, for instance after DestroyListener closed the socket.
    /// </summary>
    public static bool ConnectToClient(OpcListener listener, ref OpcSession newSession,byte[] buffer)
    {
        bool ret = false;
        while (!ret)
        {
            TcpConnection connection = TcpTransport.ConnectToClient(listener.m_Connection);

            if (connection == null)
                return false;

            System.Diagnostics.Trace.WriteLine("Client enter");
                            
            // The same session object is reused across retries; each rejected connection was
            // closed before its fields are overwritten here.
            newSession.m_Connection = connection;
            // Records the listening port, not the client's remote port.
            newSession.Port = listener.Port ;

            // wait for hello message
            int offset = 0;
            int length;
            if (!ReceiveCompleteChunk(newSession,ref buffer,offset,out length,INTERNAL_READ_TIMEOUT))
            {
                System.Diagnostics.Trace.TraceWarning("Client didn't send Opc hello");
                Disconnect(newSession);
                continue;
            }

            if (!DeconstructHelloMessage(buffer,ref offset,ref newSession))
            {
                System.Diagnostics.Trace.TraceWarning("Client didn't send correct hello");
                Disconnect(newSession);
                continue;
            }
                
            // send reply message
            offset = 0;
            // The Hello decode advanced offset, so it is reset; the Acknowledge is built from the
            // start of buffer and offset ends as its length.
            ConstructAcknowledgeMessage(ref buffer,ref offset,newSession);
            if (!TcpTransport.Write(newSession.m_Connection,buffer,0,offset))
            {
                System.Diagnostics.Trace.TraceWarning("Couldn't greet back client");
                Disconnect(newSession);
                continue;
            }

            System.Diagnostics.Trace.WriteLine("Hello negotiated");
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Closes the session's TCP connection but leaves the session object itself in place.
    /// CloseConnection returns early on a null connection, so this is harmless for a session that
    /// never connected.
    /// </summary>
    public static void Disconnect(OpcSession session)
    {
        if (session == null)
            return;
        
        System.Diagnostics.Trace.WriteLine("Disconnecting tcp");
                
        TcpTransport.CloseConnection(session.m_Connection);
    }
    
    /// <summary>
    /// Reads one frame into buffer starting at offset, in two phases. It first reads until at least
    /// the 8 header bytes are present, then reads until the total length stored in header bytes 4
    /// to 7 is reached, and returns the bytes read in length. The header wait uses the caller's
    /// timeout and the rest uses INTERNAL_READ_TIMEOUT. Example: a 28-byte Acknowledge arriving as
    /// 8 then 20 bytes takes one pass of each loop and ends with length 28.
    /// </summary>
    static bool ReceiveCompleteChunk(OpcSession session,ref byte[] buffer,int offset,out int length,int timeout)
    {
        length = 0;
        int nextRead = 0;
        int readOffset = offset;

        // read until the header is complete
        while (length < 8)
        {
            // Each call asks for up to 8 bytes. If an earlier read returned fewer, this loop can
            // end with more than 8 bytes, and the second loop counts them against the total.
            if (!TcpTransport.Read(session.m_Connection,ref buffer,readOffset,8,out nextRead,timeout))
            {
                // A zero timeout leaves the socket receive without a time limit, so a failure
                // there is logged as a remote close rather than a timeout.
                if (timeout <= 0)
                    System.Diagnostics.Trace.WriteLine("Tcp remote close");
                else
                    System.Diagnostics.Trace.WriteLine("Tcp timeout");

                return false;
            }
            readOffset += nextRead;
            length += nextRead;
        }

        // The total length is the Int32 at bytes 4 to 7 and includes the header itself, the same
        // way the transmit side and the Hello builder write it.
        int readLength = offset + 4;
        int protocolLength = Serialize.DecodeInt32(buffer,ref readLength);

        // in case of fragments we need to pull them all off
        while (length < protocolLength)
        {
            // Each read is capped both by the bytes still missing and by the room left in buffer
            // after readOffset.
            if (!TcpTransport.Read(session.m_Connection,ref buffer,readOffset,Math.Min(protocolLength - length,buffer.Length-readOffset),out nextRead,INTERNAL_READ_TIMEOUT))
            {
                System.Diagnostics.Trace.WriteLine("Tcp incomplete message");
                return false;
            }
            readOffset += nextRead;
            length += nextRead;
        }

        
        return true;
    }

    /// <summary>
    /// Stream variant used by ReceiveFullMessage. It truncates the stream, appends the header, then
    /// appends the rest of the frame, and leaves Position at the end of the frame so the caller can
    /// use Position as the byte count. A frame whose declared length exceeds DEFAULT_MAX_MESSAGE is
    /// rejected before its body is read.
    /// </summary>
    static bool ReceiveCompleteChunk(OpcSession session,Stream stream,int timeout)
    {
        stream.SetLength(0);
        while(stream.Position < 8)
        {
            // Asks only for the bytes still missing from the header, so the header phase never
            // reads past byte 8.
            if (!TcpTransport.Read(session.m_Connection,stream,8 - (int)stream.Position,timeout))
            {
                if (timeout <= 0)
                    System.Diagnostics.Trace.WriteLine("Tcp remote close");
                else
                    System.Diagnostics.Trace.WriteLine("Tcp timeout");
                return false;
            }
        }

        long origpos = stream.Position;
        // Seeks back to byte 4 to read the length, then restores Position because the body loop
        // measures its progress by it.
        stream.Position = 4;
        int protocolLength = Serialize.DecodeInt32(stream);
        stream.Position = origpos;

        if (protocolLength > DEFAULT_MAX_MESSAGE)
        {
            System.Diagnostics.Trace.TraceWarning("Tcp message length exceeds maximum");
            return false;
        }

        // Position counts every byte of the frame, header included, so the loop stops exactly at
        // protocolLength.
        while (stream.Position < protocolLength)
        {
            if (!TcpTransport.Read(session.m_Connection,stream,protocolLength - (int)stream.Position,INTERNAL_READ_TIMEOUT))
            {
                System.Diagnostics.Trace.WriteLine("Tcp incomplete message");
                return false;
            }
        }

        return true;
    }

    #endregion

    #region Constants

    /// <summary>
    /// Largest message size in bytes. It is sent in both the Hello and the Acknowledge, and it is
    /// the limit for one stream-read chunk and for a reassembled multi-chunk message.
    /// </summary>
    const uint DEFAULT_MAX_MESSAGE = 4194240;

    /// <summary>
    /// Kinds stored in Message.Type. BrokenMessage marks a chunk that is only part of a message:
    /// TransmitMessage sends it as an Intermediate chunk, and both receive methods report such a
    /// chunk with it.
    /// </summary>
    public enum MessageType
    {
        Message = 0,
        Open = 1,
        Close = 2,
        Error = 3,
        Abort = 4,
        BrokenMessage = 5
    }    
        
    /// <summary>
    /// Header type word. The low three bytes hold three ASCII letters, with the first letter in the
    /// lowest byte, and the top byte holds the chunk type; the two masks select each part. Message,
    /// Open and Close carry no chunk type and get Final, Intermediate or Abort added when sent,
    /// while Hello, Acknowledge and Error already include Final.
    /// </summary>
    [FlagsAttribute]
    private enum ProtocolMessageValues : uint
    {
        ChunkTypeMask   = 0xFF000000,
        MessageTypeMask = 0x00FFFFFF,
        // Chunk Types.
        Intermediate    = 0x43000000, // Only a portion of the message.
        Final           = 0x46000000, // The final portion of the message.
        Abort           = 0x41000000, // Abort
        // Message types.
        Acknowledge     = Final + (uint)'A' + ((uint)'C' << 8) + ((uint)'K' << 16), // OpcSession + Securitychannel Accepted
        Hello           = Final + (uint)'H' + ((uint)'E' << 8) + ((uint)'L' << 16), // OpcSession request
        Message         = (int)'M' + ((int)'S' << 8) + ((int)'G' << 16), // Communication message
        Error           = Final + (uint)'E' + ((uint)'R' << 8) + ((uint)'R' << 16),  // Error response
        Open            = (int)'O' + ((int)'P' << 8) + ((int)'N' << 16),  // open server
        Close           = (int)'C' + ((int)'L' << 8) + ((int)'O' << 16)  // close server
    }




    #endregion

    #region message structures


    /// <summary>
    /// One frame as this layer sees it. For received frames, SerializedData is the receive buffer
    /// and Offset/Length select the body after the header. For outgoing frames, they select the
    /// encoded body to append after the header. Error and Abort frames use ErrorCode and
    /// ErrorMessage instead of a body.
    /// </summary>
    public struct Message : ICloneable
    {
        public MessageType Type;

        public byte[] SerializedData;
        // length of the message = length elements of byte array. aka adding offset wont change length
        public int Offset;
        /// <summary>
        /// Counts body bytes only; the header size comes from GetMessageHeaderLength or from the
        /// decode position.
        /// </summary>
        public int Length;
        
        //all message types.
        public uint RequestId;
        public uint SequenceNumber;

        // error and abort messages.
        public uint ErrorCode;
        public string ErrorMessage;

        public uint RequestHandle;

        /// <summary>
        /// Copies the whole SerializedData array, not just the Offset..Offset+Length range, so the
        /// clone stays valid when a shared receive buffer is reused. The remaining fields are value
        /// types or a string.
        /// </summary>
        public object Clone()
        {
            Message m = new Message();
            m.Type = this.Type;
            m.ErrorCode = this.ErrorCode;
            m.ErrorMessage = this.ErrorMessage;
            m.Length = this.Length;
            m.Offset = this.Offset;
            m.RequestId = this.RequestId;
            m.SequenceNumber = this.SequenceNumber;
            m.RequestHandle = this.RequestHandle;
            if (this.SerializedData != null)
            {
                m.SerializedData = new byte[this.SerializedData.Length];
                Array.Copy(this.SerializedData,m.SerializedData,this.SerializedData.Length);
            }
            return m;
        }
    }

    #endregion
    
    #region TCP utility functions

    /// <summary>
    /// returns byte count before beginning of actual message
    /// </summary>
    /// <param name="session"></param>
    /// <param name="message"></param>
    /// <returns>header length</returns>
    public static int GetMessageHeaderLength(OpcSession session, Message message)
    {
        // A fixed 16 plus the reason's character count; for example, an Error with a 10-character
        // reason gets 26, and a null reason gets 16.
        if (message.Type == MessageType.Abort || message.Type == MessageType.Error)
            return 16 + ((message.ErrorMessage != null)?message.ErrorMessage.Length:0);
        
        // Open adds the policy URI's character count to 32, so a 20-character URI gives 52.
        if (message.Type == MessageType.Open)
            return 32 + ((session.SecurityPolicyUri != null)?session.SecurityPolicyUri.Length:0);

        // Every other type uses the 8-byte frame header plus four 4-byte words: channel id, token
        // id, sequence number and request id.
        return 24;
    }

    /// <summary>
    /// Discards whatever bytes are already queued on the socket, without waiting for more. Returns
    /// false when nothing was pending or the read failed.
    /// </summary>
    public static bool ClearWaitingMessage(OpcSession session)
    {
        System.Diagnostics.Trace.WriteLine("Clear waiting tcp message");
        return TcpTransport.FlushRead(session.m_Connection);
    }
    
        
    /// <summary>
    /// Encodes into a fresh MemoryStream that is disposed after the send.
    /// </summary>
    public static bool TransmitMessage(OpcSession session, IOpcObject opc_msg, uint requestId)
    {
        using (MemoryStream stream = new MemoryStream())
            return TransmitMessage(session,opc_msg,requestId,stream);
    }

    /// <summary>
    /// Writes the object's binary encoding NodeId followed by its body into stream, then sends the
    /// result as a single Final chunk. stream must start at Position 0, because the body is taken
    /// from offset 0 of GetBuffer with Length equal to Position. The sequence number is consumed
    /// before encoding, so it advances even if encoding throws. Encoding errors surface as
    /// InvalidDataException, while send errors return false.
    /// </summary>
    public static bool TransmitMessage(OpcSession session, IOpcObject opc_msg, uint requestId,MemoryStream stream)
    {
        // calculate encoding length
        Message message = new Message();

        try
        {
            message.Type = MessageType.Message;
            message.RequestId = requestId;
            message.SequenceNumber = session.SequenceNumber++;

            NodeId encodingId = new NodeId(opc_msg.BinaryEncodingId);

            Serialize.EncodeNodeId(encodingId,stream);
            Serialize.Encode(opc_msg.BinaryEncodingId,opc_msg,stream);

            message.Length = (int)stream.Position;
            // GetBuffer exposes the internal array, which can be longer than the data, so Length
            // bounds what is sent.
            message.SerializedData = stream.GetBuffer();
            message.Offset = 0;
        }
        catch (Exception e)
        {
            throw new InvalidDataException("Couldn't encode message", e);
        }

        return TransmitMessage(session,message);
    }


    /// <summary>
    /// Encodes opc_response directly into buffer at offset, then uses the part of buffer after the
    /// body as scratch space for the header. buffer therefore needs room for body plus header, and
    /// sending copies both into one new array.
    /// </summary>
    public static bool TransmitMessage(OpcSession session,IOpcResponse opc_response,uint requestId,byte[] buffer,int offset)
    {
        Message message = new Message();
        try
        {
            message.Type = MessageType.Message;
            message.SerializedData = buffer;
            message.Offset = offset;
            message.RequestId = requestId;
            message.SequenceNumber = session.SequenceNumber++;

            int encodeOffset = offset;

            NodeId encodingId = new NodeId(opc_response.BinaryEncodingId);

            Serialize.EncodeNodeId(encodingId,message.SerializedData,ref encodeOffset);
            Serialize.Encode(opc_response.BinaryEncodingId,opc_response,message.SerializedData,ref encodeOffset);

            message.Length = encodeOffset - offset;
        }
        catch (Exception e)
        {
            throw new InvalidDataException("Couldn't encode message", e);
        }

        // The header is assembled just past the body so it cannot overwrite it.
        return TransmitMessage(session,message,buffer,offset + message.Length);
    }

    
    /// <summary>
    /// Allocates a buffer sized by GetMessageHeaderLength for the header only; the body stays in
    /// message.SerializedData.
    /// </summary>
    public static bool TransmitMessage(OpcSession session,Message message)
    {
        byte[] tmp = new byte[GetMessageHeaderLength(session,message)]; 
        return TransmitMessage(session,message,tmp,0);
    }
    /// <summary>
    /// Writes the header for message.Type at buffer[offset], patches the total length into bytes 4
    /// to 7, then copies header and body into one array and sends it with a single Write. The total
    /// is header bytes plus message.Length, so a 100-byte body behind a 24-byte header gives 124.
    /// Open supports only MessageSecurityMode.None; any other mode returns false without sending
    /// anything.
    /// </summary>
    public static bool TransmitMessage(OpcSession session,Message message,byte[] buffer,int offset)
    {
        int encodeOffset = offset;
        
        // depending on messagetype fill in some fields
        if (message.Type == MessageType.Message)
            Serialize.EncodeUInt32((uint)ProtocolMessageValues.Message+(uint)ProtocolMessageValues.Final,buffer,ref encodeOffset);
        if (message.Type == MessageType.Abort)
            Serialize.EncodeUInt32((uint)ProtocolMessageValues.Message+(uint)ProtocolMessageValues.Abort,buffer,ref encodeOffset);
        if (message.Type == MessageType.BrokenMessage)
            Serialize.EncodeUInt32((uint)ProtocolMessageValues.Message+(uint)ProtocolMessageValues.Intermediate,buffer,ref encodeOffset);
        if (message.Type == MessageType.Open)
            Serialize.EncodeUInt32((uint)ProtocolMessageValues.Open+(uint)ProtocolMessageValues.Final,buffer,ref encodeOffset);
        if (message.Type == MessageType.Close)
            Serialize.EncodeUInt32((uint)ProtocolMessageValues.Close+(uint)ProtocolMessageValues.Final,buffer,ref encodeOffset);
        if (message.Type == MessageType.Error)
            Serialize.EncodeUInt32((uint)ProtocolMessageValues.Error,buffer,ref encodeOffset);
        
        // encode length
        Serialize.EncodeInt32(0,buffer,ref encodeOffset);
        
        // Error and Abort frames have no body, so Length is zeroed and the total and the copy
        // cover the header alone. message is a struct passed by value, so the caller's Length is
        // unchanged.
        if (message.Type == MessageType.Abort || message.Type == MessageType.Error)
        {
            Serialize.EncodeUInt32(message.ErrorCode,buffer,ref encodeOffset); // error code
            Serialize.EncodeString(message.ErrorMessage,buffer,ref encodeOffset);     // message
            message.Length = 0;
        }

        else if (message.Type == MessageType.Open)
        {
            // Open headers carry the channel id, the policy URI, and two null byte strings in the
            // certificate and thumbprint slots, followed by sequence number and request id, with
            // no token id.
            Serialize.EncodeUInt32(session.ChannelId,buffer,ref encodeOffset);        // channel id

            Serialize.EncodeString(session.SecurityPolicyUri,buffer,ref encodeOffset);    // security policy uri

            if (session.SecurityMode == MessageSecurityMode.None)
            {
                Serialize.EncodeByteString((byte[])null,buffer,ref encodeOffset); //  sender certificate
                Serialize.EncodeByteString((byte[])null,buffer,ref encodeOffset); //  thumprint
            }
            else
            {
                return false;
            }

            Serialize.EncodeUInt32(message.SequenceNumber,buffer,ref encodeOffset); 
            Serialize.EncodeUInt32(message.RequestId,buffer,ref encodeOffset); 
        }
        else
        {
            Serialize.EncodeUInt32(session.ChannelId,buffer,ref encodeOffset);        // channel id
            Serialize.EncodeUInt32(session.TokenId,buffer,ref encodeOffset);          // token id
            Serialize.EncodeUInt32(message.SequenceNumber,buffer,ref encodeOffset); 
            Serialize.EncodeUInt32(message.RequestId,buffer,ref encodeOffset); 
        }

        // The length placeholder sits four bytes after the type word and is overwritten once the
        // header size is known.
        int lengthOffset =  4 + offset;
        Serialize.EncodeInt32(encodeOffset-offset+message.Length,buffer,ref lengthOffset);
        byte[] tmp = new byte[encodeOffset-offset+message.Length];

        Array.Copy(buffer,offset,tmp,0,encodeOffset-offset);

        if (message.Length > 0)
            Array.Copy(message.SerializedData,message.Offset,tmp,encodeOffset-offset,message.Length);

        if (!TcpTransport.Write(session.m_Connection,tmp,0,tmp.Length))
            return false;

        return true;
    }

    /// <summary>
    /// Sends an Error frame that consists of header, code and reason only.
    /// </summary>
    public static bool TransmitError(OpcSession session,uint code,string message)
    {
        Message m = new Message();
        m.Type = MessageType.Error;
        m.ErrorCode = code;
        m.ErrorMessage = message;
        return TransmitMessage(session,m);
    }

    /// <summary>
    /// Sends a frame with the Message letters and the Abort chunk byte, carrying code and reason
    /// with no body.
    /// </summary>
    public static bool TransmitAbort(OpcSession session,uint code,string message)
    {
        Message m = new Message();
        m.Type = MessageType.Abort;
        m.ErrorCode = code;
        m.ErrorMessage = message;
        return TransmitMessage(session,m);
    }

    /// <summary>
    /// Reads one chunk into buffer at offset and decodes its header into message, without
    /// reassembly, so an intermediate chunk comes back as BrokenMessage holding only its own body.
    /// On success, SerializedData is buffer itself, so the body is valid only until buffer is
    /// reused. Open chunks also set session.SecurityPolicyUri.
    /// </summary>
    public static bool ReceiveMessage(OpcSession session,ref Message message,byte[] buffer,int offset,int timeout)
    {
        int read_len;
        if (!ReceiveCompleteChunk(session,ref buffer,offset,out read_len,timeout))
            return false;
        int index = offset;
        
        ProtocolMessageValues messageType = (ProtocolMessageValues)Serialize.DecodeUInt32(buffer,ref index);
        Serialize.DecodeUInt32(buffer,ref index); // message length
        
        // This word is the channel id in ordinary frames but the error code in Error and Abort
        // frames.
        uint channelId = Serialize.DecodeUInt32(buffer,ref index);
        
        // Error is recognised by its full type word, Abort by its chunk byte alone. These frames
        // return with only Type, ErrorCode and ErrorMessage set; other fields keep what the caller
        // passed in by ref.
        if (messageType == ProtocolMessageValues.Error ||
            (messageType & ProtocolMessageValues.ChunkTypeMask) == ProtocolMessageValues.Abort)
        {
            message.Type = (messageType == ProtocolMessageValues.Error)?MessageType.Error:MessageType.Abort;
            message.ErrorCode = channelId;
            message.ErrorMessage = Serialize.DecodeString(buffer,ref index); // reason
            return true;
        }
        // This is a bit test: it holds when every bit of the Open letters is set in the type word.
        if ((messageType & ProtocolMessageValues.Open) == ProtocolMessageValues.Open)
        {
            session.SecurityPolicyUri = Serialize.DecodeString(buffer,ref index);
            Serialize.DecodeByteString(buffer,ref index);
            Serialize.DecodeByteString(buffer,ref index);
        }
        else
            Serialize.DecodeUInt32(buffer, ref index); // TokenId
        
        message.SequenceNumber = Serialize.DecodeUInt32(buffer,ref index);
        message.RequestId = Serialize.DecodeUInt32(buffer,ref index);

        // Checked in this order, so an intermediate chunk is reported as BrokenMessage before its
        // letters are tested.
        if ((messageType &  ProtocolMessageValues.Intermediate)  == ProtocolMessageValues.Intermediate)
            message.Type = MessageType.BrokenMessage;
        else if ((messageType & ProtocolMessageValues.Message) == ProtocolMessageValues.Message)
            message.Type = MessageType.Message;
        else if ((messageType & ProtocolMessageValues.Open) == ProtocolMessageValues.Open)
            message.Type = MessageType.Open;
        else if ((messageType & ProtocolMessageValues.Close) == ProtocolMessageValues.Close)            
            message.Type = MessageType.Close;
        else
        {
            System.Diagnostics.Trace.TraceWarning("Unknown opc message type");
            return false;
        }
        
        message.ErrorCode = 0;

        message.SerializedData = buffer;
        message.Offset = index;
        // Body length is the chunk length minus the header bytes consumed. A 124-byte chunk with a
        // 24-byte header gives Length 100 and Offset offset + 24.
        message.Length = read_len-(index-offset);
        
        return true;
    }


    /// <summary>
    /// Reads chunks into stream until a non-intermediate one arrives, appending each intermediate
    /// body to intermediate_storage and finally the last body. A single-chunk message is returned
    /// straight from stream's buffer, and a multi-chunk message from intermediate_storage's buffer
    /// starting at 0. intermediate_storage must be empty at Position 0 on entry, because its
    /// Position drives both the size check and the reassembly decision. The header fields in
    /// message come from the last chunk read.
    /// </summary>
    public static bool ReceiveFullMessage(OpcSession session,ref Message message,MemoryStream stream,int timeout,MemoryStream intermediate_storage)
    {
        int read_len;

        for(;;)
        {
            if (!ReceiveCompleteChunk(session,stream,timeout))
                return false;

            // ReceiveCompleteChunk leaves Position at the end of the frame, so Position is the
            // frame length; seeking to 0 lets the header be decoded.
            read_len = (int)stream.Position;
            stream.Position = 0;
        
            ProtocolMessageValues messageType = (ProtocolMessageValues)Serialize.DecodeUInt32(stream);
            Serialize.DecodeUInt32(stream); // message length
        
            uint channelId = Serialize.DecodeUInt32(stream);
        
            if (messageType == ProtocolMessageValues.Error ||
                (messageType & ProtocolMessageValues.ChunkTypeMask) == ProtocolMessageValues.Abort)
            {
                message.Type = (messageType == ProtocolMessageValues.Error) ? MessageType.Error : MessageType.Abort;
                message.ErrorCode = channelId;
                message.ErrorMessage = Serialize.DecodeString(stream); // reason
                return true;
            }
            if ((messageType & ProtocolMessageValues.Open) == ProtocolMessageValues.Open)
            {
                session.SecurityPolicyUri = Serialize.DecodeString(stream);
                Serialize.DecodeByteString(stream);
                Serialize.DecodeByteString(stream);
            }
            else
                Serialize.DecodeUInt32(stream); // TokenId
        
            message.SequenceNumber = Serialize.DecodeUInt32(stream);
            message.RequestId = Serialize.DecodeUInt32(stream);

            if ((messageType & ProtocolMessageValues.Intermediate) == ProtocolMessageValues.Intermediate)
                message.Type = MessageType.BrokenMessage;
            else if ((messageType & ProtocolMessageValues.Message) == ProtocolMessageValues.Message)
                message.Type = MessageType.Message;
            else if ((messageType & ProtocolMessageValues.Open) == ProtocolMessageValues.Open)
                message.Type = MessageType.Open;
            else if ((messageType & ProtocolMessageValues.Close) == ProtocolMessageValues.Close)
                message.Type = MessageType.Close;
            else
            {
                System.Diagnostics.Trace.TraceWarning("Unknown opc message type");
                return false;
            }
        
            message.ErrorCode = 0;

            // Any chunk other than an intermediate one ends the loop with its header already
            // decoded.
            if (message.Type != MessageType.BrokenMessage)
                break;
            
            // write non-header part to intermediate storage
            
            if (intermediate_storage.Position + (read_len - stream.Position) > DEFAULT_MAX_MESSAGE)
            {
                System.Diagnostics.Trace.TraceWarning("Opc message exceeds maximum size");
                return false;
            }
            // After the header decode, Position is where this chunk's body starts, so only the
            // bytes from there to read_len are appended.
            intermediate_storage.Write(stream.GetBuffer(),(int)stream.Position,(int)(read_len - stream.Position));
        }

        // Non-empty storage means intermediate chunks came first. For example, two 1000-byte
        // intermediate chunks and a 500-byte final chunk, each with a 24-byte header, leave 976 +
        // 976 + 476 = 2428 bytes.
        if (intermediate_storage.Position > 0)
        {
            // write the last part
            if (intermediate_storage.Position + (read_len - stream.Position) > DEFAULT_MAX_MESSAGE)
            {
                System.Diagnostics.Trace.TraceWarning("Opc message exceeds maximum size");
                return false;
            }
            intermediate_storage.Write(stream.GetBuffer(),(int)stream.Position,(int)(read_len - stream.Position));
            message.SerializedData = intermediate_storage.GetBuffer();
            message.Offset = 0;
            message.Length = (int)intermediate_storage.Position;
            return true;
        }

        
        // Single-chunk case: the body is the tail of stream's buffer after the header, valid only
        // until stream is reused.
        message.SerializedData = stream.GetBuffer();
        message.Offset = (int)stream.Position;
        message.Length = read_len-(int)stream.Position;

        return true;
    }


    #endregion

    #region Private Methods

    /// <summary>
    /// Builds the Hello at buffer[offset] in this order: type word, length placeholder, a zero
    /// word, receive and transmit buffer sizes, DEFAULT_MAX_MESSAGE, another zero word, and
    /// TargetUrl. It then patches the length and advances offset past the message.
    /// </summary>
    static void ConstructHelloMessage(ref byte[] buffer,ref int offset,OpcSession clientConfig)
    {
        int encodeOffset = offset;

        Serialize.EncodeUInt32((uint)ProtocolMessageValues.Hello,buffer,ref encodeOffset);
        Serialize.EncodeInt32(0,buffer,ref encodeOffset);
        Serialize.EncodeInt32(0,buffer,ref encodeOffset);
        Serialize.EncodeUInt32(clientConfig.RecieveBufferSize,buffer,ref encodeOffset);
        Serialize.EncodeUInt32(clientConfig.TransmitBufferSize,buffer,ref encodeOffset);
        Serialize.EncodeUInt32(DEFAULT_MAX_MESSAGE,buffer,ref encodeOffset);
        Serialize.EncodeUInt32(0u,buffer,ref encodeOffset);
        Serialize.EncodeString(clientConfig.TargetUrl,buffer,ref encodeOffset);

        // The length covers the whole message: the 8-byte header, 20 bytes of fixed fields and the
        // encoded URL.
        int lengthOffset = offset + 4;
        Serialize.EncodeInt32(encodeOffset-offset,buffer,ref lengthOffset);
        offset = encodeOffset;
    }

    /// <summary>
    /// Builds the Acknowledge at buffer[offset], advancing offset directly. Its length is the
    /// constant 28: the 8-byte header plus five 4-byte fields. It echoes the session's buffer
    /// sizes, which DeconstructHelloMessage took from the client's Hello.
    /// </summary>
    static void ConstructAcknowledgeMessage(ref byte[] buffer,ref int offset,OpcSession session)
    {
        Serialize.EncodeUInt32((uint)ProtocolMessageValues.Acknowledge,buffer,ref offset);
        Serialize.EncodeInt32(28,buffer,ref offset);
        Serialize.EncodeInt32(0,buffer,ref offset);
        Serialize.EncodeUInt32(session.RecieveBufferSize,buffer,ref offset);
        Serialize.EncodeUInt32(session.TransmitBufferSize,buffer,ref offset);
        Serialize.EncodeUInt32(DEFAULT_MAX_MESSAGE,buffer,ref offset);
        Serialize.EncodeInt32(5000,buffer,ref offset);
    }


    /// <summary>
    /// Requires the exact Acknowledge type word, then skips the length and the zero word. The
    /// server's sizes are stored crosswise: its first size becomes TransmitBufferSize and its
    /// second RecieveBufferSize. The final two words are read and ignored.
    /// </summary>
    static bool DeconstructAcknowledgeMessage(byte[] buffer,ref int offset,ref OpcSession session)
    {
        uint received = Serialize.DecodeUInt32(buffer,ref offset);

        if (received !=  (uint)ProtocolMessageValues.Acknowledge)
            return false;
        
        Serialize.DecodeUInt32(buffer,ref offset);
        Serialize.DecodeUInt32(buffer,ref offset);
        session.TransmitBufferSize = Serialize.DecodeUInt32(buffer,ref offset);
        session.RecieveBufferSize = Serialize.DecodeUInt32(buffer,ref offset);
        Serialize.DecodeUInt32(buffer,ref offset);
        Serialize.DecodeUInt32(buffer,ref offset);
        return true;
    }


    /// <summary>
    /// Requires the exact Hello type word, then skips the length and a zero word. It stores the
    /// client's two buffer sizes in the order sent, skips the maximum size and a zero word, and
    /// keeps TargetUrl.
    /// </summary>
    static bool DeconstructHelloMessage(byte[] buffer,ref int offset,ref OpcSession session)
    {
        uint received = Serialize.DecodeUInt32(buffer,ref offset);

        if (received !=  (uint)ProtocolMessageValues.Hello)
            return false;
        
        Serialize.DecodeUInt32(buffer,ref offset);
        Serialize.DecodeUInt32(buffer,ref offset);
        session.RecieveBufferSize = Serialize.DecodeUInt32(buffer,ref offset);
        session.TransmitBufferSize = Serialize.DecodeUInt32(buffer,ref offset);
        Serialize.DecodeUInt32(buffer,ref offset);
        Serialize.DecodeUInt32(buffer,ref offset);
        session.TargetUrl = Serialize.DecodeString(buffer,ref offset);

            
        return true;
    }


    #endregion
}




}
