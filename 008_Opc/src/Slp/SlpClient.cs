#region Using Directives
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
#endregion

namespace Slp
{
	/// <summary>
	/// A user agent of SLP (RFC 2608) on UDP: it sends service and attribute requests and matches
	/// the replies to them by XID
	/// </summary>
	public class SlpClient : IDisposable
	{
		public const string SLP_MULTICAST_ADDRESS = "239.255.255.253";
		public const int SLP_PORT = 427;

		/// <summary>
		/// Where searches go: the SLP multicast group and port unless the application's settings
		/// (SlpTargetAddress, SlpTargetPort) name others
		/// </summary>
		public static string TargetAddress = ConfigurationManager.AppSettings["SlpTargetAddress"] ?? SLP_MULTICAST_ADDRESS;
		public static int TargetPort = int.Parse(ConfigurationManager.AppSettings["SlpTargetPort"] ?? SLP_PORT.ToString());

		public delegate void DeviceFoundHandler(SlpClient sender, string ip, SlpMessageType msg_type, object msg);
		public event DeviceFoundHandler DeviceFound;

		public object Tag { get; set; }

		private static int m_lastXid = Environment.TickCount;
		private Socket m_socket;
		private Thread m_receiveThread;
		private List<UInt16> m_serviceXids = new List<UInt16>();
		private Dictionary<UInt16, SlpAttributeReply> m_attributeReplies = new Dictionary<UInt16, SlpAttributeReply>();

		/// <summary>
		/// Binds to local_ip, on the SLP port itself or on any free one; joins the SLP multicast
		/// group on that interface when asked to and when searches go to the group
		/// </summary>
		public SlpClient(string local_ip, bool bind_slp_port, bool enable_broadcast, bool join_multicast)
		{
			IPAddress local = IPAddress.Parse(local_ip);
			m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			m_socket.EnableBroadcast = enable_broadcast;
			m_socket.Bind(new IPEndPoint(local, bind_slp_port ? TargetPort : 0));
			IPAddress target = IPAddress.Parse(TargetAddress);
			if (join_multicast && IsMulticast(target))
			{
				m_socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(target, local));
				m_socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, local.GetAddressBytes());
			}
			m_receiveThread = new Thread(ReceiveLoop);
			m_receiveThread.IsBackground = true;
			m_receiveThread.Start();
		}

		private static bool IsMulticast(IPAddress address)
		{
			byte first = address.GetAddressBytes()[0];
			return first >= 224 && first <= 239;
		}

		private static SlpHeader NewHeader(IPAddress target)
		{
			SlpHeader header = new SlpHeader();
			header.XID = (UInt16)Interlocked.Increment(ref m_lastXid);
			header.LanguageTag = "en";
			if (IsMulticast(target) || target.Equals(IPAddress.Broadcast))
			{
				header.Flags = SlpHeaderFlag.RequestMulticast;
			}
			return header;
		}

		/// <summary>
		/// The local address the system would send from to reach ip (no packet is sent)
		/// </summary>
		public static string GetAppropriateLocalIp(string ip)
		{
			try
			{
				using (Socket probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
				{
					probe.Connect(IPAddress.Parse(string.IsNullOrEmpty(ip) ? TargetAddress : ip), TargetPort);
					return ((IPEndPoint)probe.LocalEndPoint).Address.ToString();
				}
			}
			catch (SocketException)
			{
				return IPAddress.Any.ToString();
			}
		}

		/// <summary>
		/// Gateway address to the local address behind it, one entry per gateway; a target that is
		/// no multicast group has one route, to itself
		/// </summary>
		public static ICollection<KeyValuePair<string, string>> GetUniqueGatewayIps()
		{
			Dictionary<string, string> gateways = new Dictionary<string, string>();
			if (!IsMulticast(IPAddress.Parse(TargetAddress)))
			{
				gateways.Add(TargetAddress, GetAppropriateLocalIp(TargetAddress));
				return gateways;
			}
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (nic.OperationalStatus != OperationalStatus.Up) continue;
				IPInterfaceProperties properties = nic.GetIPProperties();
				foreach (GatewayIPAddressInformation gateway in properties.GatewayAddresses)
				{
					foreach (UnicastIPAddressInformation unicast in properties.UnicastAddresses)
					{
						if (gateway.Address.AddressFamily == AddressFamily.InterNetwork && unicast.Address.AddressFamily == AddressFamily.InterNetwork
							&& !gateways.ContainsKey(gateway.Address.ToString()))
						{
							gateways.Add(gateway.Address.ToString(), unicast.Address.ToString());
						}
					}
				}
			}
			return gateways;
		}

		/// <summary>
		/// Sends a service request to the search target; each reply to it raises DeviceFound
		/// </summary>
		public void SendFindServices(string service, string previous_response_list, string scopes)
		{
			IPAddress target = IPAddress.Parse(TargetAddress);
			SlpServiceRequest request = new SlpServiceRequest();
			request.Header = NewHeader(target);
			request.PreviousResponseList = previous_response_list;
			request.ServiceType = service;
			request.ScopeList = scopes;
			lock (m_serviceXids)
			{
				m_serviceXids.Add(request.Header.XID);
			}
			byte[] message = new byte[1400];
			int length = SlpProtocol.EncodeServiceRequest(ref message, 0, request);
			m_socket.SendTo(message, length, SocketFlags.None, new IPEndPoint(target, TargetPort));
		}

		/// <summary>
		/// Asks the agent at ip (the search target when empty) for the attributes of url; after
		/// timeout milliseconds without an answer the reply holds no attributes
		/// </summary>
		public SlpAttributeReply FindAttributes(string url, string ip, string scopes, int timeout)
		{
			IPAddress target = IPAddress.Parse(string.IsNullOrEmpty(ip) ? TargetAddress : ip);
			SlpAttributeRequest request = new SlpAttributeRequest();
			request.Header = NewHeader(target);
			request.Url = url;
			request.ScopeList = scopes;
			byte[] message = new byte[1400];
			int length = SlpProtocol.EncodeAttributeRequest(ref message, 0, request);
			lock (m_attributeReplies)
			{
				m_attributeReplies[request.Header.XID] = null;
				m_socket.SendTo(message, length, SocketFlags.None, new IPEndPoint(target, TargetPort));
				DateTime end = DateTime.Now.AddMilliseconds(timeout);
				while (m_attributeReplies[request.Header.XID] == null && DateTime.Now < end)
				{
					Monitor.Wait(m_attributeReplies, end - DateTime.Now);
				}
				SlpAttributeReply reply = m_attributeReplies[request.Header.XID];
				m_attributeReplies.Remove(request.Header.XID);
				return reply ?? new SlpAttributeReply();
			}
		}

		private void ReceiveLoop()
		{
			byte[] buffer = new byte[65535];
			while (true)
			{
				EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
				int length;
				try
				{
					length = m_socket.ReceiveFrom(buffer, ref sender);
				}
				catch (Exception)
				{
					// closed by Dispose
					return;
				}
				if (SlpProtocol.GetMessageLength(buffer, 0) < 0 || length < 14) continue;
				string ip = ((IPEndPoint)sender).Address.ToString();
				try
				{
					switch (SlpProtocol.GetMessageType(buffer, 0))
					{
						case SlpMessageType.SrvRply:
							SlpServiceReply serviceReply;
							SlpProtocol.DecodeServiceReply(buffer, 0, out serviceReply);
							bool asked;
							lock (m_serviceXids) { asked = m_serviceXids.Contains(serviceReply.Header.XID); }
							if (asked && DeviceFound != null) DeviceFound(this, ip, SlpMessageType.SrvRply, serviceReply);
							break;
						case SlpMessageType.AttrRply:
							SlpAttributeReply attributeReply;
							SlpProtocol.DecodeAttributeReply(buffer, 0, out attributeReply);
							lock (m_attributeReplies)
							{
								if (m_attributeReplies.ContainsKey(attributeReply.Header.XID))
								{
									m_attributeReplies[attributeReply.Header.XID] = attributeReply;
									Monitor.PulseAll(m_attributeReplies);
								}
							}
							break;
						case SlpMessageType.SAAdvert:
							SlpServiceAgentAdvertisement advertisement;
							SlpProtocol.DecodeServiceAgentAdvertisement(buffer, 0, out advertisement);
							if (DeviceFound != null) DeviceFound(this, ip, SlpMessageType.SAAdvert, advertisement);
							break;
					}
				}
				catch (Exception ex)
				{
					System.Diagnostics.Trace.WriteLine("Slp message from " + ip + " not understood: " + ex.Message);
				}
			}
		}

		public void Dispose()
		{
			m_socket.Close();
			m_receiveThread.Join(1000);
		}
	}
}
