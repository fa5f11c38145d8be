/*
 * Object node that holds a reference to an arbitrary instance.
 */
using Opc.Types;

namespace Opc
{
    public class ObjectNodeExecuteable : ObjectNode
    {
		public object Instance;
		public ObjectNodeExecuteable(object instance)
		{
			Instance = instance;
		}
	}
}
