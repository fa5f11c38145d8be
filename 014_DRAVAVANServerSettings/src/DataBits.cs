/*
 * Serial data-bit counts whose numeric values equal the bit count, so eight is 8.
 */
namespace DRAVAVAN.ServerSettings
{
	public enum DataBits
	{
		four = 4,
		five = 5,
		six = 6,
		seven = 7,
		eight = 8,
	}
}
