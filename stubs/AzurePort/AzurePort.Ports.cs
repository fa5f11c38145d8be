// Stand-in for the Azure Service Bus relay's list of the ports (monitor gateways) listening on
// it: asked over HTTP of the relay stand-in (stubs/AzureRelay) at the sb:// url's host and port.
using System;
using System.IO;
using System.Net;

namespace DRAVAVAN.ServerSettings
{
    public partial class AzurePort
    {
        /// <summary>
        /// The names of the ports that listened on the relay of url (sb://host:port/) since since
        /// </summary>
        public static string[] GetPorts(string url, DateTime since)
        {
            Uri relay = new Uri(url);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + relay.Host + ":" + relay.Port + "/ports?since=" + Uri.EscapeDataString(since.ToUniversalTime().ToString("o")));
            request.Proxy = null;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd().Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }
}
