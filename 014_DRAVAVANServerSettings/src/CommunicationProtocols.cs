/*
 * Two enums describe a link: the protocol spoken and the physical or logical channel carrying it;
 * both use zero as Unspecified, so a default value reads as unset.
 */
namespace DRAVAVAN.ServerSettings
{
	public enum CommunicationProtocols
	{
		Unspecified = 0,
		Modbus_RTU = 1,
		FenlaRo = 2,
		Modbus_TCP = 3,
	}
	public enum CommunicationTypes
	{
		Unspecified = 0,
		Simulation = 1,
		RS232 = 2,
		RS485 = 3,
		TCP = 4,
		USB = 5,
		CAN = 6,
		HTTP = 7
	}
}
