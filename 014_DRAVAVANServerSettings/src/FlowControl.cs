/*
 * Serial handshake modes: none, pairs of hardware control lines, or XonXoff software flow control.
 */
namespace DRAVAVAN.ServerSettings
{
	public enum FlowControl
	{
		none = 0,
		CtsRts = 1,
		CtsDtr = 2,
		DsrRts = 3,
		DsrDtr = 4,
		XonXoff = 5,	
	}
}
