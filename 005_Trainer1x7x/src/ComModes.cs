/*
 * Enumerates connection transports by name, from serial and USB to SPI, plus None.
 */
namespace Trainer1x7x
{
	public enum ComModes
	{
		None,
		COM,
		USB,
		TCP,
		PIPE,
		I2C,
		SPI
	}
}
