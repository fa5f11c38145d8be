/*
 * Serial parity modes, with values matching the numbering of System.IO.Ports.Parity.
 */
namespace DRAVAVAN.ServerSettings
{
	public enum Parity 
	{ 
		none = 0,
		odd = 1,
		even = 2,
		mark = 3,
		space = 4
	}
}
