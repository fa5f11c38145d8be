/*
 * Synchronous wrapper over System.Net.Sockets for IPv4 TCP, covering listen, accept, connect,
 * close, write and read on the Socket held by a TcpConnection. Every method catches socket and
 * unexpected exceptions, logs them through Trace and reports failure as null or false. Callers
 * therefore test return values and never see socket exceptions.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Opc.Transport
{

class TcpTransport
{
    /// <summary>
    /// Backlog passed to Socket.Listen: the number of pending connections that can queue before
    /// they are accepted.
    /// </summary>
    const int MAX_WAITING_CONNECTIONS = 200;

    public static TcpConnection CreateListenConnection(int port)
    {
        try
        {
            Socket socket = new Socket(AddressFamily.InterNetwork,SocketType.Stream, ProtocolType.IP);
            IPEndPoint endpoint = new IPEndPoint(IPAddress.Any,Convert.ToInt32(port));
            socket.Bind(endpoint);
            socket.Listen(MAX_WAITING_CONNECTIONS);
            
            return new TcpConnection(socket);
        }
        catch (SocketException e)
        {
            System.Diagnostics.Trace.TraceWarning("Socket listen error: " + e.Message);
        }
        catch (ObjectDisposedException) {}
        catch (Exception e)
        {
            System.Diagnostics.Trace.TraceWarning("Socket unexpected listen error: " + e.Message);
        }
        
        return null;
    }


    public static TcpConnection ConnectToClient(TcpConnection listenConnection)
    {
        try
        {
            // Blocks until a client connects. Once the listening socket is closed, Accept throws
            // ObjectDisposedException, which is swallowed, and the method returns null.
            return new TcpConnection(listenConnection.Socket.Accept());
        }
        catch (SocketException e)
        {
            System.Diagnostics.Trace.TraceWarning("Socket accept error: " + e.Message);
        }
        catch (ObjectDisposedException) {}
        catch (Exception e)
        {
            System.Diagnostics.Trace.TraceWarning("Socket unexpected accept error: " + e.Message);
        }
        
        return null;
    }

    public static TcpConnection ConnectToServer(string url,int port)
    {
        try
        {
            Socket socket = new Socket(AddressFamily.InterNetwork,SocketType.Stream, ProtocolType.IP);
            
            try
            {
                // Connecting by host string resolves the name first. On failure the socket is
                // closed before the exception reaches the logging handlers.
                socket.Connect(url,port);
            }
            catch
            {
                socket.Close();
                throw;
            }
            
            return new TcpConnection(socket);
        }
        catch (SocketException e)
        {
            System.Diagnostics.Trace.TraceWarning("Socket connect error: " + e.Message);
        }
        catch (ObjectDisposedException) {}
        catch (Exception e)
        {
            System.Diagnostics.Trace.TraceWarning("Socket unexpected connect error: " + e.Message);
        }
        
        return null;
    }


    /// <summary>
    /// Shuts down both directions only while the socket is connected, then always closes it.
    /// </summary>
    public static void CloseConnection(TcpConnection connection)
    {
        if (connection == null || connection.Socket == null)
            return;
        
        try
        {
            if (connection.Socket.Connected)
                connection.Socket.Shutdown(SocketShutdown.Both);
        }
        catch (Exception e)
        {
            System.Diagnostics.Trace.TraceWarning("Error in tcp shutdown: " + e.Message);
            // not interested if this goes wrong
        }
        
        connection.Socket.Close();
    }

    /// <summary>
    /// Reads exactly the bytes already available with one Receive, so it never blocks waiting for
    /// more.
    /// </summary>
    public static bool FlushRead(TcpConnection connection)
    {
        try
        {
            if (connection.Socket.Available <= 0)
                return false;
            
            byte[] tmp = new byte[connection.Socket.Available];
            connection.Socket.Receive(tmp,0,tmp.Length,SocketFlags.None);

            return true;
        }
        catch(Exception)
        {}

        return false;
    }

    /// <summary>
    /// A zero-length write succeeds without touching the socket; otherwise, success requires Send
    /// to report every byte.
    /// </summary>
    public static bool Write(TcpConnection connection,byte[] data, int offset, int length)
    {
        if (length == 0)
            return true;

        try
        {
            return connection.Socket.Send(data,offset,length,SocketFlags.None) == length;
        }
        catch (SocketException e)
        {
            System.Diagnostics.Trace.TraceWarning("Socket send error: " + e.Message);
        }
        catch (ObjectDisposedException) {}
        catch (Exception e)
        {
            System.Diagnostics.Trace.TraceWarning("Socket unexpected send error: " + e.Message);
        }
        
        return false;
    }

    /// <summary>
    /// Reads at most 1500 bytes per call into a temporary array and appends them at the stream's
    /// position, so callers loop to fill larger frames.
    /// </summary>
    public static bool Read(TcpConnection connection,Stream stream,int maxread,int timeout)
    {
        byte[] data = new byte[1500];
        int length;

        bool return_value = Read(connection,ref data,0,Math.Min(maxread,data.Length),out length,timeout);

        if (return_value && length > 0)
            stream.Write(data,0,length);

        return return_value;
    }

    /// <summary>
    /// Applies timeout as Socket.ReceiveTimeout in milliseconds, setting it only when it changed. A
    /// Receive that returns 0 means the peer closed and counts as failure. A timeout arrives as a
    /// SocketException and also returns false.
    /// </summary>
    public static bool Read(TcpConnection connection,ref byte[] data,int offset,int maxread,out int length,int timeout)
    {
        length = 0;

        try
        {
            if (connection.Socket.ReceiveTimeout != timeout)
                connection.Socket.ReceiveTimeout = timeout;
            
            length = connection.Socket.Receive(data,offset,maxread,SocketFlags.None);

            return (length > 0);
        }
        catch (SocketException e)
        {
            if (e.SocketErrorCode == SocketError.ConnectionReset)
                System.Diagnostics.Trace.WriteLine("Remote socket close");
            else if (e.SocketErrorCode == SocketError.ConnectionAborted)
                System.Diagnostics.Trace.WriteLine("Local socket close");
            else
                System.Diagnostics.Trace.TraceWarning("Socket receive error: " + e.Message);
        }
        catch (ObjectDisposedException) {}
        catch (Exception e)
        {
            System.Diagnostics.Trace.TraceWarning("Socket unexpected receive error: " + e.Message);
        }
        
        return false;
    }
}

}
