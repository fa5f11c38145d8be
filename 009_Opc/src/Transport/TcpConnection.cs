/*
 * Wraps a Socket so sessions and listeners can hold it internally.
 */
using System.Net.Sockets;

namespace Opc.Transport
{
class TcpConnection
{
    internal Socket Socket;

    internal TcpConnection(Socket socket)
    {
        Socket = socket;
    }
}

}
