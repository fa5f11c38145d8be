/*
 * Contract for components attached to an OpcTcpServer and later detached.
 */
namespace Opc.Plugin
{
    public interface IPlugin
    {
        void Initialize(OpcTcpServer server);
        void Deinitialize();
    }
}
