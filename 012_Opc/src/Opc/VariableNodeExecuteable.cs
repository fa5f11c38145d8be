/*
 * Variable node whose get and set handlers the in-memory store prefers over its stored value.
 */
namespace Opc
{
    public class VariableNodeExecuteable : Types.VariableNode
    {
		public GetHandler GetMethod;
		public SetHandler SetMethod;

		public VariableNodeExecuteable(GetHandler get_method, SetHandler set_method = null)
		{
			GetMethod = get_method;
			SetMethod = set_method;
		}
    }
}
