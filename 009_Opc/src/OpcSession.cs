/*
 * Holds OPC session and listener state as plain public fields with no behavior; each keeps its
 * socket wrapper in an internal TcpConnection field.
 */
using System.Net.Sockets;
using Opc.Transport;

namespace Opc
{
public class OpcSession
{
    internal TcpConnection m_Connection;

    public uint RecieveBufferSize;
    public uint TransmitBufferSize;
    public uint ChannelId;
    public uint TokenId;
    public Opc.Types.MessageSecurityMode SecurityMode;
    public string SecurityPolicyUri;
    public uint SequenceNumber;

    public int Port;
    public string TargetUrl;

    /// <summary>
    /// Sets nothing, so all fields start at their type defaults.
    /// </summary>
    public OpcSession()
    {}
}

public class OpcListener
{
    internal TcpConnection m_Connection;

    public int Port;

    public OpcListener()
    {
    }
}


}
