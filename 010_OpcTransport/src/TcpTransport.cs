/*
 * Wraps blocking IPv4 TCP sockets in static helpers that listen, accept, connect, send, receive,
 * drain and close, passing the socket around in a TcpConnection holder. Most helpers catch
 * exceptions, log them through Trace, and return null or false rather than throwing;
 * CloseConnection and FlushRead do not catch. A server calls CreateListenConnection and then
 * ConnectToClient once per peer, a client calls ConnectToServer, and both then use Write and Read
 * and end with CloseConnection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Opc.Transport
{
	internal class TcpTransport
	{
		/// <summary>
		/// Backlog passed to Listen: how many pending connections the OS may queue before
		/// ConnectToClient accepts them.
		/// </summary>
		private const Int32 MAX_WAITING_CONNECTIONS = 200;

		public static TcpConnection CreateListenConnection(Int32 port)
		{
			try
			{
				var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);

				// create endpoint to accept any incoming connection.
				var endpoint = new IPEndPoint(IPAddress.Any, port);

				// bind to specified port.
				socket.Bind(endpoint);

				// wait for incoming connections.
				socket.Listen(MAX_WAITING_CONNECTIONS);

				// return the channel.
				return new TcpConnection(socket);
			}
			catch (SocketException e)
			{
				Trace.TraceWarning("Socket listen error: " + e.Message);
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Socket unexpected listen error: " + e.Message);
			}

			// error.
			return null;
		}

		public static TcpConnection ConnectToClient(TcpConnection listenConnection)
		{
			try
			{
				// Accept blocks until a peer connects and returns a new socket, so the listening
				// connection stays usable for further accepts.
				return new TcpConnection(listenConnection.Socket.Accept());
			}
			catch (SocketException e)
			{
				Trace.TraceWarning("Socket accept error: " + e.Message);
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Socket unexpected accept error: " + e.Message);
			}

			// error.
			return null;
		}

		public static TcpConnection ConnectToServer(String url, Int32 port)
		{
			try
			{
				var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
				try
				{
					socket.Connect(url, port);
				}
				catch
				{
					// The outer catch only logs and returns null, so the unconnected socket must
					// be closed here or it would be left open.
					socket.Close();
					throw;
				}

				return new TcpConnection(socket);
			}
			catch (SocketException e)
			{
				Trace.TraceWarning("Socket connect error: " + e.Message);
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Socket unexpected connect error: " + e.Message);
			}

			// error.
			return null;
		}

		public static void CloseConnection(TcpConnection connection)
		{
			if (connection == null || connection.Socket == null)
			{
				return;
			}

			connection.Socket.Close();
		}

		/// <summary>
		/// Drains only bytes already buffered, at most 10 per Receive, and returns true if any were
		/// discarded; it does not wait for data still in transit.
		/// </summary>
		public static Boolean FlushRead(TcpConnection connection)
		{
			var buffer = new Byte[10];

			if (connection.Socket.Available > 0)
			{
				// discard data.
				while (connection.Socket.Available > 0)
				{
					connection.Socket.Receive(buffer, 0, Math.Min(buffer.Length, connection.Socket.Available), SocketFlags.None);
				}

				return true;
			}

			return false;
		}

		public static Boolean Write(TcpConnection connection, Byte[] data, Int32 offset, Int32 length)
		{
			if (length == 0)
			{
				return true;
			}

			try
			{
				var bytesSent = connection.Socket.Send(data, offset, length, SocketFlags.None);
				// A short send counts as failure; the remaining bytes are not retried.
				return bytesSent == length;
			}
			catch (SocketException e)
			{
				Trace.TraceWarning("Socket send error: " + e.Message);
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Socket unexpected send error: " + e.Message);
			}

			// error.
			return false;
		}

		/// <summary>
		/// Performs a single Receive of up to min(maxread, 1500) bytes and appends them to stream.
		/// For example, maxread 4000 reads at most 1500. Returns true even when zero bytes arrive.
		/// </summary>
		public static Boolean Read(TcpConnection connection, Stream stream, Int32 maxread, Int32 timeout)
		{
			int length;
			var buffer = new Byte[1500];

			// ReceiveTimeout is in milliseconds, and it is only assigned when it differs. An
			// expired wait raises a SocketException that ends in the warning branch and returns
			// false.
			if (connection.Socket.ReceiveTimeout != timeout)
			{
				connection.Socket.ReceiveTimeout = timeout;
			}

			try
			{
				length = connection.Socket.Receive(buffer, 0, Math.Min(maxread, buffer.Length), SocketFlags.None);

				if (length > 0)
				{
					stream.Write(buffer, 0, length);
				}

				return true;
			}
			catch (SocketException e)
			{
				// Resets and aborts are traced as ordinary connection ends rather than warnings,
				// but the method still returns false.
				if (e.SocketErrorCode == SocketError.ConnectionReset)
				{
					Trace.WriteLine("Remote socket close");
				}
				else if (e.SocketErrorCode == SocketError.ConnectionAborted)
				{
					Trace.WriteLine("Local socket close");
				}
				else
				{
					Trace.TraceWarning("Socket receive error: " + e.Message);
				}
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Socket unexpected receive error: " + e.Message);
			}

			// error.
			return false;
		}

		/// <summary>
		/// Receives directly into data at offset and returns true only if at least one byte
		/// arrived, so a peer's orderly close gives false with length 0. On any exception, length
		/// also stays 0.
		/// </summary>
		public static Boolean Read(TcpConnection connection, ref Byte[] data, Int32 offset, Int32 maxread, out Int32 length, Int32 timeout)
		{
			length = 0;

			try
			{
				if (connection.Socket.ReceiveTimeout != timeout)
				{
					connection.Socket.ReceiveTimeout = timeout;
				}

				length = connection.Socket.Receive(data, offset, maxread, SocketFlags.None);

				return length > 0;
			}
			catch (SocketException e)
			{
				if (e.SocketErrorCode == SocketError.ConnectionReset)
				{
					Trace.WriteLine("Remote socket close");
				}
				else if (e.SocketErrorCode == SocketError.ConnectionAborted)
				{
					Trace.WriteLine("Local socket close");
				}
				else
				{
					Trace.TraceWarning("Socket receive error: " + e.Message);
				}
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Socket unexpected receive error: " + e.Message);
			}

			//error
			return false;
		}
	}

	internal class TcpConnection
	{
		/// <summary>
		/// CloseConnection closes this socket but leaves the field set.
		/// </summary>
		internal Socket Socket;

		internal TcpConnection(Socket socket)
		{
			Socket = socket;
		}
	}
}
