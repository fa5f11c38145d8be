// Stand-in for the SLP service agent (RFC 2608) of a monitor on the network: it announces one
// service URL (service:pchmonitor://...) with its attribute list in the given scopes, answering
// service requests with service replies and attribute requests with attribute replies, both
// through SlpProtocol's own codec. It serves 127.0.0.1 only, on the port of the SlpTargetPort
// setting.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Slp
{
	public class SlpAgent : IDisposable
	{
		public string Url;
		public string Attributes;
		public string Scopes = "DEFAULT";

		private Socket m_socket;
		private Thread m_thread;

		public int Port { get { return ((IPEndPoint)m_socket.LocalEndPoint).Port; } }

		/// <summary>
		/// Port 0 takes a free port
		/// </summary>
		public SlpAgent(int port, string url, string attributes)
		{
			Url = url;
			Attributes = attributes;
			m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			m_socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
			m_thread = new Thread(Serve);
			m_thread.IsBackground = true;
			m_thread.Start();
		}

		private static bool Contains(string list, string item)
		{
			foreach (string s in (list ?? "").Split(','))
			{
				if (string.Equals(s.Trim(), item, StringComparison.OrdinalIgnoreCase)) return true;
			}
			return false;
		}

		private bool InScope(string scopes)
		{
			foreach (string s in (string.IsNullOrEmpty(scopes) ? "DEFAULT" : scopes).Split(','))
			{
				if (Contains(Scopes, s.Trim())) return true;
			}
			return false;
		}

		private void Serve()
		{
			byte[] buffer = new byte[65535];
			while (true)
			{
				EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
				try
				{
					m_socket.ReceiveFrom(buffer, ref sender);
				}
				catch (Exception)
				{
					return;
				}
				if (SlpProtocol.GetMessageLength(buffer, 0) < 0) continue;
				byte[] answer = new byte[65535];
				int length = 0;
				bool multicast;
				if (SlpProtocol.GetMessageType(buffer, 0) == SlpMessageType.SrvRqst)
				{
					SlpServiceRequest request;
					SlpProtocol.DecodeServiceRequest(buffer, 0, out request);
					multicast = (request.Header.Flags & SlpHeaderFlag.RequestMulticast) != 0;
					// an agent already listed as having answered stays silent
					if (Contains(request.PreviousResponseList, "127.0.0.1")) continue;
					if (request.ServiceType == null || !Url.StartsWith(request.ServiceType + "://", StringComparison.OrdinalIgnoreCase)) continue;
					SlpServiceReply reply = new SlpServiceReply();
					reply.Header = new SlpHeader { XID = request.Header.XID, LanguageTag = request.Header.LanguageTag };
					if (InScope(request.ScopeList))
					{
						reply.UrlEntries = new SlpUrlEntry[] { new SlpUrlEntry { Lifetime = 0xFFFF, Url = Url } };
					}
					else if (multicast) continue;
					else reply.ErrorCode = SlpError.ScopeNotSupported;
					length = SlpProtocol.EncodeServiceReply(ref answer, 0, reply);
				}
				else if (SlpProtocol.GetMessageType(buffer, 0) == SlpMessageType.AttrRqst)
				{
					SlpAttributeRequest request;
					SlpProtocol.DecodeAttributeRequest(buffer, 0, out request);
					multicast = (request.Header.Flags & SlpHeaderFlag.RequestMulticast) != 0;
					bool mine = string.Equals(request.Url, Url, StringComparison.OrdinalIgnoreCase) || Url.StartsWith(request.Url + "://", StringComparison.OrdinalIgnoreCase);
					if (!mine || (multicast && !InScope(request.ScopeList))) continue;
					SlpAttributeReply reply = new SlpAttributeReply();
					reply.Header = new SlpHeader { XID = request.Header.XID, LanguageTag = request.Header.LanguageTag };
					if (InScope(request.ScopeList)) reply.AttributeList = Attributes;
					else reply.ErrorCode = SlpError.ScopeNotSupported;
					length = SlpProtocol.EncodeAttributeReply(ref answer, 0, reply);
				}
				else continue;
				m_socket.SendTo(answer, length, SocketFlags.None, sender);
			}
		}

		public void Dispose()
		{
			m_socket.Close();
			m_thread.Join(1000);
		}

		/// <summary>
		/// SlpAgent [port [url [attributes]]]: serves until Enter
		/// </summary>
		public static void Main(string[] args)
		{
			using (SlpAgent agent = new SlpAgent(args.Length > 0 ? int.Parse(args[0]) : SlpClient.SLP_PORT,
				args.Length > 1 ? args[1] : "service:pchmonitor://127.0.0.1",
				args.Length > 2 ? args[2] : "(type=1026),(serial=1),(name=Monitor)"))
			{
				Console.WriteLine("SLP agent on 127.0.0.1:" + agent.Port + " announcing " + agent.Url);
				Console.ReadLine();
			}
		}
	}
}
