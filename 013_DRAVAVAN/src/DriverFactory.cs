using System;
using Opc;
using DRAVAVAN.ServerSettings;
using Opc.Driver.IxraFen;
using Opc.Driver.FenlaRo;

namespace DRAVAVAN
{
  public class DriverFactory
  {
    static public IDriverDataStore CreateConfigurationConsumer(MonitorConfiguration config, ushort namespaceIndex)
    {
      if(config.getCommunication() == CommunicationTypes.None ) 
        return null;

      switch( config.getProtocol() )
      {
        case CommunicationProtocols.IxraFen:
          return new IxraFenMonitor( config, namespaceIndex);
        case CommunicationProtocols.Simulator:
          return new IxraFenMonitor( config, namespaceIndex);
        case CommunicationProtocols.FenlaRo:
          return new FenlaRoMonitor( config, namespaceIndex, null );
        case CommunicationProtocols.None:
          return null;
        default:
          throw new NotSupportedException("Monitor type is not supported");
      }
    }
  }
}
