using DRAVAVAN.ServerSettings;
using Opc;
using Opc.Types;

namespace DRAVAVAN
{
  /// <summary>
  /// Data store backed by a physical device connection and a transport.
  /// </summary>
  public interface IDriverDataStore : IDataStore
  {
    #region Members
    IOpcTransport Transport { get; set; }

    MonitorConfiguration MonitorConfiguration { get; }
    string CCW { get; }
    #endregion

    int ID { get; }

    #region Methods
    void BeginConnectPhysical();

    void DisconnectPhysicalConnection();

    bool ConnectProcedureIsRunning { get; }

    /// <summary>
    /// Blocks up to timeout waiting for the physical connection and reports whether it was made.
    /// </summary>
    bool WaitForConnection(int timeout);

    /// <summary>
    /// Gives back the offset in a statusword and the lenth of the statusword for a given nodeid.
    /// </summary>
    /// <param name="id">must be a variable node with the name of a statuswords. It can be either the variable for a single status word, or the array sibling. Node must be a children in the statusword node</param>
    /// <param name="offset">the offset in byte</param>
    /// <param name="length"></param>
    /// <param name="array_size"></param>
    /// <param name="bitmask"></param>
    /// <param name="datatype"></param>
    void GetDecodeArgument(NodeId id, out int offset, out int length, out int array_size, out uint bitmask, out string datatype);

    NodeId[] GetNodeIds(byte[] command);

    NodeId RootNodeId { get; }

    #endregion
  }
}
