/*
 * Callback receiving a new value plus a dictionary of user arguments.
 */
using System.Collections.Generic;
using Opc.Types;

namespace Opc
{
  public delegate void SetHandler(Variant value, Dictionary<string, object> user_args);
}
