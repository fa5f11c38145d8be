/*
 * Stop-bit options whose values are ordinals rather than counts, so one is 0.
 */
namespace DRAVAVAN.ServerSettings
{
	public enum StopBits 
	{ 
		one = 0, 
		onePointFive = 1, 
		two = 2 
	}
}
