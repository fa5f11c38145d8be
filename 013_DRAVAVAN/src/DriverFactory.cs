using System;
using Opc;
using DRAVAVAN.ServerSettings;
using Opc.Driver.IxraFen;
#if FENLARO
using Opc.Driver.FenlaRo;
#endif

namespace DRAVAVAN
{
  public class DriverFactory
  {
    static public IDriverDataStore CreateConfigurationConsumer(MonitorConfiguration config, ushort namespaceIndex)
    {
      if(config.getCommunication() == CommunicationTypes.Unspecified ) 
        return null;

      switch( config.getProtocol() )
      {
        case CommunicationProtocols.Modbus_RTU:
          return new IxraFenMonitor( config, namespaceIndex);
        case CommunicationProtocols.Modbus_TCP:
          return new IxraFenMonitor( config, namespaceIndex);
#if FENLARO
        case CommunicationProtocols.FenlaRo:
          return new FenlaRoMonitor( config, namespaceIndex, null );
#endif
        case CommunicationProtocols.Unspecified:
          return null;
        default:
          throw new NotSupportedException("Monitor type is not supported");
      }
    }
  }
}
