/*
 * Method node carrying the handler the in-memory store calls.
 */
namespace Opc
{
	public class MethodNodeExecuteable : Types.MethodNode
	{
		public MethodHandler Method;

		public MethodNodeExecuteable(MethodHandler method)
		{
			Method = method;
		}
	}
}
